/*
 * Converts generated PDFs through Chain.Convert and opens the written workbook to check what
 * reached it. The checks cover cell values, merges, borders, number formats, fonts and colours,
 * pictures, sheet orientation and text boxes. Each instance gets its own folder, so the fixed
 * out.xlsx name never collides between tests. The small helpers each read one feature of a sheet
 * or shared string. The last test runs the engine alone on an encrypted PDF to check its error
 * code.
 */
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using MiroRex;
using static PdfToCells.Tests.TestFiles;

namespace PdfToCells.Tests
{
    /// <summary>PDF to xlsx behind the licence check: MiroRex, the engine stand-in and P2XConverter.</summary>
    public class ConversionTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets a fresh folder.
        /// </summary>
        private readonly string dir = NewDir();
        private string Xlsx => Path.Combine(dir, "out.xlsx");

        /// <summary>
        /// Throws if the sheet has no page setup or orientation, failing the test rather than
        /// giving a default.
        /// </summary>
        private static string Orientation(WorksheetPart part) => part.Worksheet.GetFirstChild<PageSetup>()!.Orientation!.InnerText;

        private static List<string> TextBoxes(WorksheetPart part) => part.DrawingsPart!.WorksheetDrawing
            .Descendants<DocumentFormat.OpenXml.Drawing.Spreadsheet.Shape>().Select(s => s.InnerText).ToList();

        private static IEnumerable<DocumentFormat.OpenXml.Drawing.TextVerticalValues> Writing(WorksheetPart part) => part.DrawingsPart!.WorksheetDrawing
            .Descendants<DocumentFormat.OpenXml.Drawing.BodyProperties>().Select(b => b.Vertical!.Value);

        /// <summary>
        /// Finds the one shared string with this text and returns its single run's colour as ARGB
        /// hex, or an empty string when no colour is set; repeated text or several runs throw.
        /// </summary>
        private static string FontColor(SpreadsheetDocument doc, string text) => doc.WorkbookPart!.SharedStringTablePart!.SharedStringTable
            .Elements<SharedStringItem>().Single(s => s.InnerText == text).Descendants<RunProperties>().Single().GetFirstChild<Color>()?.Rgb?.Value ?? "";

        [Fact]
        public void PdfBecomesAWorkbookWithTheTableTextNumbersAndPicture()
        {
            // The full conversion with no options must raise no warnings.
            Assert.Empty(Chain.Convert(Chain.ReportPdf(dir), Xlsx));

            using (var doc = SpreadsheetDocument.Open(Xlsx, false))
            {
                var cells = Chain.Cells(doc);
                // One sheet per page.
                Assert.Equal(2, cells.Count);
                // Rows follow vertical position: title row 1, a gap, table rows 3 to 6, a gap, the
                // note in row 8. Numbers are stored as values, so 1,234.50 becomes 1234.5, 12.5%
                // becomes 0.125, $300 becomes 300 and the red (5) becomes -5, and the white Hidden
                // text is still kept.
                var expected = new Dictionary<string, string>
                {
                    ["A1"] = "Sales Report", ["A3"] = "Quarter", ["A4"] = "Item", ["B4"] = "Amount", ["C4"] = "Share",
                    ["A5"] = "Apples", ["B5"] = "1234.5", ["C5"] = "0.125", ["A6"] = "Pears", ["B6"] = "300", ["C6"] = "-5",
                    ["A8"] = "Note", ["B8"] = "Hidden",
                };
                Assert.Equal(expected.OrderBy(e => e.Key), cells[0].OrderBy(e => e.Key));
                Assert.Equal("Second page", cells[1]["A1"]);

                var sheet = Chain.Sheets(doc).First();
                // The heading row spans all three columns because the inner lines start below it.
                Assert.Equal("A3:C3", sheet.Worksheet.Descendants<MergeCell>().Single().Reference!.Value);
                var stylesheet = doc.WorkbookPart!.WorkbookStylesPart!.Stylesheet;
                CellFormat Format(string r) => stylesheet.CellFormats!.Elements<CellFormat>()
                    .ElementAt((int)sheet.Worksheet.Descendants<Cell>().Single(c => c.CellReference == r).StyleIndex!.Value);
                Border BorderOf(string r) => stylesheet.Borders!.Elements<Border>().ElementAt((int)Format(r).BorderId!.Value);
                // Borders come from the ruled lines: B5 lies inside the table and A3 on its left
                // edge, while the title in A1 has no style on its top border.
                Assert.Equal(BorderStyleValues.Thin, BorderOf("B5").TopBorder!.Style!.Value);
                Assert.Equal(BorderStyleValues.Thin, BorderOf("A3").LeftBorder!.Style!.Value);
                Assert.Null(BorderOf("A1").TopBorder!.Style);
                string FormatCode(string r) => stylesheet.NumberingFormats!.Elements<NumberingFormat>()
                    .Single(n => n.NumberFormatId!.Value == Format(r).NumberFormatId!.Value).FormatCode!.Value!;
                // Each format keeps the look of the source text: thousands separator with two
                // decimals, a one-decimal percent, a dollar sign, and brackets for the negative.
                Assert.Equal(new[] { "#,##0.00", "0.0%", "$0", "0;(0)" }, new[] { "B5", "C5", "B6", "C6" }.Select(FormatCode).ToArray());

                var title = doc.WorkbookPart.SharedStringTablePart!.SharedStringTable.Elements<SharedStringItem>().First(s => s.InnerText == "Sales Report");
                // The title keeps its 14-point bold Helvetica as rich-text run properties.
                Assert.Equal((14.0, "Helvetica", true), (title.Descendants<FontSize>().Single().Val!.Value, title.Descendants<RunFont>().Single().Val!.Value!, title.Descendants<Bold>().Any()));
                // Without a colour change the white text stays FFFFFFFF.
                Assert.Equal("FFFFFFFF", FontColor(doc, "Hidden"));
                Assert.Equal("image/png", sheet.DrawingsPart!.ImageParts.Single().ContentType);
            }
        }

        [Fact]
        public void PageRangeConvertsOnlyItsPagesAndWarns()
        {
            // The range runs past the last page, so a single warning 8071 comes back and the
            // workbook holds only page 2, as one sheet with one cell.
            var warnings = Chain.Convert(Chain.ReportPdf(dir), Xlsx, pageRange: "2-9");

            Assert.Equal(new[] { (8071, "ページ範囲の設定が正しくありません。既定値で変換します。\n") }, warnings.Select(w => (w.GetErrorCode(), w.GetErrorMessage())).ToArray());
            using (var doc = SpreadsheetDocument.Open(Xlsx, false))
            {
                Assert.Equal("Second page", Chain.Cells(doc).Single().Values.Single());
            }
        }

        [Fact]
        public void NoImageAndWhiteTextOptionsReachTheEngine()
        {
            Chain.Convert(Chain.ReportPdf(dir), Xlsx, set: opt =>
            {
                opt.IsNoImage = true;
                opt.IsChangeWhiteChar = true;
                (opt.Red, opt.Green, opt.Blue) = (0, 0, 255);
            });

            using (var doc = SpreadsheetDocument.Open(Xlsx, false))
            {
                Assert.Null(Chain.Sheets(doc).First().DrawingsPart);
                // The chosen colour 0, 0, 255 is written as FF0000FF.
                Assert.Equal("FF0000FF", FontColor(doc, "Hidden"));
            }
        }

        [Fact]
        public void OptionFileRotationAndTrimmingShowInTheSheets()
        {
            Chain.Convert(Chain.ReportPdf(dir), Xlsx, xmlPath: Path.Combine(Bin, "data", "rotate-trim.xml"));

            using (var doc = SpreadsheetDocument.Open(Xlsx, false))
            {
                var sheets = Chain.Sheets(doc).ToList();
                var cells = Chain.Cells(doc);
                // Page 1 turned a quarter: landscape, its text now vertical in text boxes, words with their spaces.
                Assert.Equal("landscape", Orientation(sheets[0]));
                Assert.DoesNotContain("Apples", cells[0].Values);
                Assert.Contains("Apples", TextBoxes(sheets[0]));
                Assert.Contains("Sales Report", TextBoxes(sheets[0]));
                // Every text box body on the first sheet has the same vertical setting.
                Assert.All(Writing(sheets[0]), w => Assert.Equal(DocumentFormat.OpenXml.Drawing.TextVerticalValues.EastAsianVetical, w));
                // Page 2 turned upside down and cut down to a strip around its line of text, kept in a text box.
                Assert.Equal("landscape", Orientation(sheets[1]));
                // No ordinary cells remain on page 2; its only text is in the text box.
                Assert.Empty(cells[1]);
                Assert.Equal("Second page", TextBoxes(sheets[1]).Single());
                Assert.Equal(DocumentFormat.OpenXml.Drawing.TextVerticalValues.Horizontal, Writing(sheets[1]).Single());
            }
        }

        [Fact]
        public void EngineFailureIsAWorkFileError()
        {
            // The file has a user password, and Option passes a different one.
            string pdf = BlankPdf(dir, 1, doc => doc.SecuritySettings.UserPassword = "secret");
            var opt = Option(pdf, Xlsx, "wrong");
            opt.PageCount = 1;
            // The engine is called alone, so PageCount is set by hand; the failed open surfaces as
            // 8031.
            Assert.Equal(8031, ErrorOf(() => new Pdf2GalbeVanXmlsx { TempDir = opt.TempFolder! }.Transform(opt)));
        }
    }
}
