/*
 * Stand-in for the licence library TblSupport11.dll, which is not to be had here.
 * LoadLicense always refuses: it returns 1 (LicenseInvalid), sets the flag and the
 * platform to 0 and writes no text. No licence file, date or setting changes that.
 */
int LoadLicense(const char *path, int *flag, void *date, int *platform, const char *productType,
                int majorVersion, int minorVersion, int usablePeriod, char *serialNumber,
                char *companyName, char *sectionName, char *userName, char *maintenanceLimit)
{
    *flag = 0;
    *platform = 0;
    return 1;
}
