using System.Diagnostics;
using System.Text;
using MiroRex;
using SharpDocument = PdfSharp.Pdf.PdfDocument;

namespace PdfToCells.Tests
{
    /// <summary>
    /// Temporary folders, PDFs made by the tests, the program's runs and the option object that
    /// PdfToCellsObj.DoConvert builds after its licence check.
    /// </summary>
    static class TestFiles
    {
        public static string Bin => AppDomain.CurrentDomain.BaseDirectory;

        public static string NewDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "pdftocells-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>Writes an empty PDF whose page i (1-based) is 100*i points wide, so pages can be told apart.</summary>
        public static string BlankPdf(string dir, int pages, Action<SharpDocument>? secure = null)
        {
            string path = Path.Combine(dir, "in.pdf");
            using (var doc = new SharpDocument())
            {
                for (int i = 1; i <= pages; i++)
                {
                    var page = doc.AddPage();
                    page.Width = PdfSharp.Drawing.XUnit.FromPoint(100 * i);
                    page.Height = PdfSharp.Drawing.XUnit.FromPoint(800);
                }
                secure?.Invoke(doc);
                doc.Save(path);
            }
            return path;
        }

        /// <summary>Runs the command-line program under mono; returns its exit code and output.</summary>
        public static (int Code, string Output) RunCmd(params string[] args)
        {
            var psi = new ProcessStartInfo("mono")
            {
                Arguments = "TblAHPDFtoCellsCmd.exe " + string.Join(" ", args.Select(a => "\"" + a + "\"")),
                WorkingDirectory = Bin,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                StandardOutputEncoding = Encoding.UTF8,
            };
            psi.EnvironmentVariables["LANG"] = "C.UTF-8";
            using (var p = Process.Start(psi)!)
            {
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return ((sbyte)p.ExitCode, output);
            }
        }

        /// <summary>The options as DoConvert sets them after CheckLicense, with its own temp folder.</summary>
        public static TblOption Option(string pdfPath, string xlsxPath = "", string password = "")
        {
            var opt = new TblOption
            {
                IsTextBox = true,
                PdfPath = pdfPath,
                XlsxPath = xlsxPath,
                Password = password,
                XmlPath = "",
                RotateList = new List<OptRotate>(),
                TrimmingList = new List<OptTrimming>(),
                PagesList = new List<OptPages>(),
                WarningErrorList = new List<ErrorCode>(),
                IsConvFontW = true,
                Red = 255, Green = 255, Blue = 255,
                MinVlineValue = 3.0f, MinHlineValue = 3.0f,
                TempFolder = NewDir(),
            };
            return opt;
        }

        public static int ErrorOf(Action action)
        {
            var ex = Assert.Throws<PtCException>(action);
            return ex.GetErrorCode();
        }
    }
}
