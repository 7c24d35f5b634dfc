/*
 * Stand-in for the native PDF-to-XML engine TblAHPDFXXML11.dll, which is not to be had here.
 * execute() starts the managed stand-in program TblAHPDFXXML11Engine.exe that lies beside this
 * library (`mono TblAHPDFXXML11Engine.exe` with the arguments, numbers written with a '.' decimal
 * point) and returns its exit code: 0 when the intermediate XML package was written.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <spawn.h>
#include <stdio.h>
#include <string.h>
#include <sys/wait.h>

extern char **environ;

static void number(char *buf, size_t size, double value)
{
    snprintf(buf, size, "%.6f", value);
    for (char *p = buf; *p; p++)
    {
        if (*p == ',')
        {
            *p = '.';
        }
    }
}

int execute(const char *inputPath, const char *tempFolder, const char *prefix, int option, const char *password,
            int changeWhiteChar, int red, int green, int blue, int setMinVline, double minVline,
            int setMinHline, double minHline, int fromPage, int toPage)
{
    Dl_info info;
    char exe[4096];
    if (!dladdr((void *)execute, &info) || info.dli_fname == NULL || strlen(info.dli_fname) > sizeof exe - 64)
    {
        return -1;
    }
    strcpy(exe, info.dli_fname);
    char *slash = strrchr(exe, '/');
    strcpy(slash ? slash + 1 : exe, "TblAHPDFXXML11Engine.exe");

    char ints[9][24];
    int values[] = { option, changeWhiteChar, red, green, blue, setMinVline, setMinHline, fromPage, toPage };
    for (int i = 0; i < 9; i++)
    {
        snprintf(ints[i], sizeof ints[i], "%d", values[i]);
    }
    char minV[64], minH[64];
    number(minV, sizeof minV, minVline);
    number(minH, sizeof minH, minHline);

    char *argv[] = { "mono", exe, (char *)inputPath, (char *)tempFolder, (char *)prefix, ints[0],
                     (char *)(password ? password : ""), ints[1], ints[2], ints[3], ints[4],
                     ints[5], minV, ints[6], minH, ints[7], ints[8], NULL };
    pid_t pid;
    if (posix_spawnp(&pid, "mono", NULL, NULL, argv, environ) != 0)
    {
        return -1;
    }
    int status;
    if (waitpid(pid, &status, 0) < 0)
    {
        return -1;
    }
    return WIFEXITED(status) ? WEXITSTATUS(status) : -1;
}
