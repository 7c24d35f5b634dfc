/*
 * Runs the command-line program as a separate process through RunCmd and checks its exit code and
 * exact console text. Help, parameter checks, the output-name rule and folder mode are decided
 * before the licence is consulted. That lets them be checked here, although every run in this
 * class that reaches the licence stops with error 8010 and exit code -1.
 */
using static PdfToCells.Tests.TestFiles;

namespace PdfToCells.Tests
{
    /// <summary>The program TblAHPDFtoCellsCmd.exe, run under mono as a user runs it.</summary>
    public class CommandLineTests
    {
        /// <summary>
        /// Prefix the program writes before each FATAL line.
        /// </summary>
        private const string Cmd = "TblAHPDFtoCellsCmd :";

        [Fact]
        public void HelpIsShownWithoutArgumentsAndForHelpSwitches()
        {
            // No arguments and each spelling of the help switch, including mixed-case -HELP and
            // the slash form /?, must print usage and exit 0.
            foreach (var args in new[] { new string[0], new[] { "-h" }, new[] { "/?" }, new[] { "-HELP" } })
            {
                var (code, output) = RunCmd(args);
                Assert.Equal(0, code);
                Assert.StartsWith("Usage: TblAHPDFtoCellsCmd [-Parameter]", output);
                Assert.Contains(" -v                     : Shows the version and license information.", output);
            }
        }

        [Fact]
        public void VersionAsksTheLicenceWhichRefuses()
        {
            // With -v present the run goes to the licence and fails with 8010 and its message,
            // each on its own prefixed line, instead of printing help.
            var (code, output) = RunCmd("-v", "-h");
            Assert.Equal(-1, code);
            Assert.Equal(Cmd + "FATAL:Error Code :8010\n" + Cmd + "FATAL:ライセンスが見つからないか不正です。\n", output);
        }

        /// <summary>
        /// Each row either lacks a required switch, gives a bad value, or pairs clashing switches;
        /// -page rejects an open end, non-numbers, page 0, a bound past Int32 and a three-part
        /// range, while -chwtxt needs r, g and b each followed by a number.
        /// </summary>
        [Theory]
        [InlineData("-o|x.xlsx|-p|@XLSX", "FATAL:パラメータエラー :-d PDFファイル が未指定です。")]
        [InlineData("-d|x.pdf|-p|@XLSX", "FATAL:パラメータエラー :-o Excelファイル が未指定です。")]
        [InlineData("-d|x.pdf|-o|x.xlsx", "FATAL:パラメータエラー :-p 出力先フォーマット が未指定です。")]
        [InlineData("-d|x.pdf|-o|x.xlsx|-p|@xlsx", "FATAL:パラメータエラー :-p :パラメータの値に誤りがあります。")]
        [InlineData("-d|x.pdf|-o", "FATAL:パラメータエラー :-o :パラメータの値が設定されていません。")]
        [InlineData("-page|2-", "FATAL:パラメータエラー :-page :パラメータの値に誤りがあります。")]
        [InlineData("-page|1,abc", "FATAL:パラメータエラー :-page :パラメータの値に誤りがあります。")]
        [InlineData("-page|0", "FATAL:パラメータエラー :-page :パラメータの値に誤りがあります。")]
        [InlineData("-page|1-99999999999", "FATAL:パラメータエラー :-page :パラメータの値に誤りがあります。")]
        [InlineData("-page|1-2-3", "FATAL:パラメータエラー :-page :パラメータの値に誤りがあります。")]
        [InlineData("-chwtxt|r1|x2|b3", "FATAL:パラメータエラー :-chwtxt:red green blueの値を正しく指定してください。 :パラメータの値に誤りがあります。")]
        [InlineData("-chwtxt|r1|gx|b3", "FATAL:パラメータエラー :-chwtxt:g :パラメータの値に誤りがあります。")]
        [InlineData("-chwtxt|r1|g2", "FATAL:パラメータエラー :-chwtxt :パラメータの値が設定されていません。")]
        [InlineData("-minvline|abc", "FATAL:パラメータエラー :-minvline :パラメータの値に誤りがあります。")]
        [InlineData("-minhline|1mm", "FATAL:パラメータエラー :-minhline :パラメータの値に誤りがあります。")]
        [InlineData("-d|x.pdf|-zz", "FATAL:パラメータエラー :-zz :パラメータの値に誤りがあります。")]
        [InlineData("-d|x.pdf|stray", "FATAL:パラメータエラー :stray :パラメータの値に誤りがあります。")]
        [InlineData("-cptxt|-cptxtadd", "FATAL:パラメータエラー :cptxt/cptxtadd、noindent/noalignの指定が重複または矛盾した場合に発行します。")]
        public void ParameterErrorsStopTheRun(string args, string message)
        {
            // Pipes separate arguments in the inline data, so "-page|2-" becomes two arguments;
            // each case must print exactly one FATAL line.
            var (code, output) = RunCmd(args.Split('|'));
            Assert.Equal(-1, code);
            Assert.Equal(Cmd + message + "\n", output);
        }

        [Fact]
        public void ConversionRunsTheInputChecksThenStopsAtTheLicence()
        {
            string dir = NewDir();
            string pdf = BlankPdf(dir, 1);
            string xlsx = Path.Combine(dir, "out.xlsx");
            // Every switch gets a valid value, so the input and output lines print first and the
            // run reaches the licence.
            var (code, output) = RunCmd("-d", pdf, "-o", xlsx, "-p", "@XLSX", "-ow", "-nfw", "-noimg", "-noalign", "-noindent",
                "-chwtxt", "r0", "g0", "b0", "-cptxt", "-minvline", "4.5", "-minhline", "3", "-rightindent", "-noadjustlineh", "-page", "1", "-pwd", "pw");
            Assert.Equal(-1, code);
            Assert.Equal("----------\nInput            : " + pdf + "\nOutput           : " + xlsx + "\n"
                + Cmd + "FATAL:Error Code :8010\n" + Cmd + "FATAL:ライセンスが見つからないか不正です。\n", output);

            (code, output) = RunCmd("-d", Path.Combine(dir, "missing.pdf"), "-o", xlsx, "-p", "@XLSX");
            Assert.Equal(-1, code);
            Assert.Contains(Cmd + "FATAL:Error Code :8020\n", output);
        }

        [Fact]
        public void ExistingOutputIsKeptAndANumberedNameIsUsed()
        {
            string dir = NewDir();
            string pdf = BlankPdf(dir, 1);
            string xlsx = Path.Combine(dir, "out.xlsx");
            // An empty file is enough to count as existing output.
            File.WriteAllText(xlsx, "");
            // Without -ow the name gains (1), then (2) once that exists, so the first free number
            // is used; with -ow the given name is printed unchanged.
            Assert.Contains("Output           : " + Path.Combine(dir, "out(1).xlsx") + "\n", RunCmd("-d", pdf, "-o", xlsx, "-p", "@XLSX").Output);
            File.WriteAllText(Path.Combine(dir, "out(1).xlsx"), "");
            Assert.Contains("Output           : " + Path.Combine(dir, "out(2).xlsx") + "\n", RunCmd("-d", pdf, "-o", xlsx, "-p", "@XLSX").Output);
            Assert.Contains("Output           : " + xlsx + "\n", RunCmd("-d", pdf, "-o", xlsx, "-p", "@XLSX", "-ow").Output);
        }

        [Fact]
        public void FolderModeConvertsEveryFileIntoTheOutputFolder()
        {
            string dir = NewDir();
            string input = Path.Combine(dir, "in");
            string output = Path.Combine(dir, "out");
            Directory.CreateDirectory(input);
            Directory.CreateDirectory(output);
            File.Copy(BlankPdf(dir, 1), Path.Combine(input, "a.pdf"));
            File.Copy(BlankPdf(dir, 1), Path.Combine(input, "b.pdf"));

            // Each PDF in the input folder gets an Output line naming a same-named .xlsx in the
            // output folder, and each conversion hits the licence, so two 8010 lines appear;
            // sorting removes any dependence on listing order.
            var run = RunCmd("-f", "-d", input, "-o", output, "-p", "@XLSX");
            Assert.Equal(-1, run.Code);
            var outputs = run.Output.Split('\n').Where(l => l.StartsWith("Output")).OrderBy(l => l).ToArray();
            Assert.Equal(new[] { "Output           : " + Path.Combine(output, "a.xlsx"), "Output           : " + Path.Combine(output, "b.xlsx") }, outputs);
            Assert.Equal(2, run.Output.Split('\n').Count(l => l == Cmd + "FATAL:Error Code :8010"));

            // A missing output folder and a missing input folder each stop with a single message
            // before any file is listed.
            run = RunCmd("-f", "-d", input, "-o", Path.Combine(dir, "none"), "-p", "@XLSX");
            Assert.Equal((-1, Cmd + "FATAL:出力先フォルダーが不正です。\n"), run);
            run = RunCmd("-f", "-d", Path.Combine(dir, "none"), "-o", output, "-p", "@XLSX");
            Assert.Equal((-1, Cmd + "FATAL:入力フォルダーが不正です。\n"), run);
            // A folder with no PDFs gives exit 0 and no output at all.
            Assert.Equal((0, ""), RunCmd("-f", "-d", output, "-o", output, "-p", "@XLSX"));
        }
    }
}
