// Stand-in for the native PDF-to-XML engine TblAHPDFXXML11.dll, which is not to be had here: the C
// library of that name beside this program starts it with the arguments of `execute`. It reads the PDF
// with PdfPig and Tabula and writes the intermediate XML package (catalog, styles, document, images)
// that BraviNix reads, one sheet per page from fromPage to toPage. Exit code 0 on success, 1 for a file
// that can't be read, 2 for a wrong or missing password, 3 for any other failure.
using System.Globalization;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Exceptions;

namespace TblAHPDFXXML11Engine
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 15)
            {
                Console.Error.WriteLine("usage: TblAHPDFXXML11Engine pdf tempFolder prefix option password changeWhite r g b setMinV minV setMinH minH fromPage toPage");
                return 3;
            }
            int Int(int i) => int.Parse(args[i], CultureInfo.InvariantCulture);
            var options = new EngineOptions
            {
                Option = Int(3),
                ChangeWhite = Int(5) != 0,
                WhiteTo = (Int(6), Int(7), Int(8)),
            };

            PdfDocument document;
            try
            {
                document = PdfDocument.Open(args[0], new ParsingOptions { ClipPaths = true, Password = args[4] });
            }
            catch (PdfDocumentEncryptedException)
            {
                return 2;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }

            try
            {
                using (document)
                {
                    var package = new Package(args[1], args[2]);
                    int last = Math.Min(Int(14), document.NumberOfPages);
                    for (int pageNo = Math.Max(1, Int(13)); pageNo <= last; pageNo++)
                    {
                        new SheetBuilder(document, pageNo, options, package).Build();
                    }
                    package.Save(document.Information.Title, document.Information.Author);
                }
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                return 3;
            }
        }
    }

    /// <summary>The option bits and colours of the engine call that this stand-in acts on.</summary>
    class EngineOptions
    {
        public const int NotConvertShape = 64;
        public const int VerticalTextBox = 256;

        public int Option;
        public bool ChangeWhite;
        public (int R, int G, int B) WhiteTo;

        public bool Has(int bit) => (Option & bit) != 0;
    }
}
