/*
 * Converts hand-written catalogs from data/pkg to xlsx with P2XConverter and checks the resulting
 * workbook through the Open XML SDK. xUnit builds a new instance for each test, so the constructor
 * converts the "rules" package each time and keeps the read-only document, its one worksheet part
 * and its stylesheet open until Dispose. Cell, Format and BorderOf follow a cell to its style
 * index, then to its CellFormat, then to its Border, each by position in the stylesheet lists.
 * Tests that need another package or other options call Convert themselves and open that output in
 * a using block.
 */
using DocumentFormat.OpenXml.Drawing.Spreadsheet;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Pdf2XlsxConverter;
using static PdfToCells.Tests.TestFiles;

namespace PdfToCells.Tests
{
    /// <summary>P2XConverter (001 + 004) on hand-written packages in data/pkg.</summary>
    public class P2XConverterTests : IDisposable
    {
        private readonly SpreadsheetDocument rules;
        private readonly WorksheetPart sheet;
        private readonly Stylesheet styles;

        public P2XConverterTests()
        {
            // The false argument opens the package read-only, and Single fails the constructor
            // unless the workbook has exactly one sheet.
            rules = SpreadsheetDocument.Open(Convert("rules"), false);
            sheet = Chain.Sheets(rules).Single();
            styles = rules.WorkbookPart!.WorkbookStylesPart!.Stylesheet;
        }

        public void Dispose() => rules.Dispose();

        /// <summary>
        /// Each call writes out.xlsx into a fresh folder from NewDir, so repeated conversions never
        /// overwrite each other. The catalog name is the package name plus "_catalog.xml", so
        /// "rules" reads data/pkg/rules_catalog.xml under the test binaries.
        /// </summary>
        private static string Convert(string package, bool notUseIndent = false, bool rightIndent = false)
        {
            string xlsx = Path.Combine(NewDir(), "out.xlsx");
            // Transform runs on the freshly initialised converter, and the test only learns the
            // result through the file written at XlsxPath.
            new P2XConverter
            {
                XmlCatalogPath = Path.Combine(Bin, "data", "pkg", package + "_catalog.xml"),
                XlsxPath = xlsx,
                IsNotUseIndent = notUseIndent,
                IsRightIndent = rightIndent,
            }.Transform();
            return xlsx;
        }

        /// <summary>
        /// Single throws if the reference is missing or occurs twice, so each lookup also asserts
        /// that the cell exists exactly once.
        /// </summary>
        private DocumentFormat.OpenXml.Spreadsheet.Cell Cell(string reference) =>
            sheet.Worksheet.Descendants<DocumentFormat.OpenXml.Spreadsheet.Cell>().Single(c => c.CellReference == reference);

        /// <summary>
        /// StyleIndex is a position in CellFormats, so a cell written without a style index fails
        /// here rather than falling back to format 0.
        /// </summary>
        private CellFormat Format(string reference) => styles.CellFormats!.Elements<CellFormat>().ElementAt((int)Cell(reference).StyleIndex!.Value);

        /// <summary>
        /// BorderId is likewise a zero-based position in the Borders list of the same stylesheet.
        /// </summary>
        private Border BorderOf(string reference) => styles.Borders!.Elements<Border>().ElementAt((int)Format(reference).BorderId!.Value);

        [Fact]
        public void MergedCellsAreMergedAndFilledWithTheStartCellsStyle()
        {
            // Merge ranges are compared in document order, and the following lines check that
            // covered cells such as B1 and C2 carry the start cell's style index.
            Assert.Equal(new[] { "A1:B1", "C1:C2" }, sheet.Worksheet.Descendants<MergeCell>().Select(m => m.Reference!.Value).ToArray());
            Assert.Equal(Cell("A1").StyleIndex!.Value, Cell("B1").StyleIndex!.Value);
            Assert.Equal(Cell("C1").StyleIndex!.Value, Cell("C2").StyleIndex!.Value);
            // The merged text is read back from the start cell only.
            Assert.Equal("Merged", Chain.Cells(rules)[0]["A1"]);
        }

        [Fact]
        public void BordersFillsAndAlignmentComeFromTheCellStyle()
        {
            Border ruled = BorderOf("A1");
            Assert.All(new BorderPropertiesType[] { ruled.LeftBorder!, ruled.RightBorder!, ruled.TopBorder!, ruled.BottomBorder! },
                b => Assert.Equal((BorderStyleValues.Thin, "FF000000"), (b.Style!.Value, b.Color!.Rgb!.Value)));
            // B3 keeps its left rule even though the next assertion shows it has no value, so
            // empty cells are still written to keep their borders.
            Assert.Equal(BorderStyleValues.Thin, BorderOf("B3").LeftBorder!.Style!.Value);
            Assert.Null(Cell("B3").CellValue);

            Border filled = BorderOf("C1");
            // C1 mixes edges: a double blue bottom, a left edge with no style at all, and a dotted
            // diagonal running down.
            Assert.Equal((BorderStyleValues.Double, "FF0000FF"), (filled.BottomBorder!.Style!.Value, filled.BottomBorder.Color!.Rgb!.Value));
            Assert.Null(filled.LeftBorder!.Style);
            Assert.True(filled.DiagonalDown!.Value);
            Assert.Equal(BorderStyleValues.Dotted, filled.DiagonalBorder!.Style!.Value);
            var fill = styles.Fills!.Elements<Fill>().ElementAt((int)Format("C1").FillId!.Value).PatternFill!;
            Assert.Equal(PatternValues.Solid, fill.PatternType!.Value);
            Assert.Equal((HorizontalAlignmentValues.Center, VerticalAlignmentValues.Top), (Format("C1").Alignment!.Horizontal!.Value, Format("C1").Alignment!.Vertical!.Value));
            // A cell without a fill has no FillId attribute, not an index pointing to an empty
            // fill.
            Assert.Null(Format("A2").FillId);
        }

        [Fact]
        public void NumberAndCurrencyCellsAreNumbersWithTheirFormats()
        {
            var cells = Chain.Cells(rules)[0];
            Assert.Equal(("1234.5", "-12.5", "0.125"), (cells["A2"], cells["B2"], cells["A3"]));
            // A missing DataType means the cell is numeric in SpreadsheetML, so these values are
            // stored as numbers, not strings.
            Assert.All(new[] { "A2", "B2", "A3" }, r => Assert.Null(Cell(r).DataType));
            string FormatCode(string reference) => styles.NumberingFormats!.Elements<NumberingFormat>()
                .Single(n => n.NumberFormatId!.Value == Format(reference).NumberFormatId!.Value).FormatCode!.Value!;
            Assert.Equal(("#,##0.0", "$#,##0.00;($#,##0.00)", "0.0%"), (FormatCode("A2"), FormatCode("B2"), FormatCode("A3")));
            // In SpreadsheetML, ids below 164 are built-in number formats, so every custom format
            // code has to be numbered from 164 upward.
            Assert.All(styles.NumberingFormats!.Elements<NumberingFormat>(), n => Assert.True(n.NumberFormatId!.Value >= 164));

            // A culture with a decimal comma reads and writes the same numbers.
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // de-DE uses a decimal comma, so any parsing or formatting that depends on the thread
            // culture would turn 1234.5 into something else. The finally block restores the
            // culture so later tests on this thread are unaffected.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                using (var doc = SpreadsheetDocument.Open(Convert("rules"), false))
                {
                    var german = Chain.Cells(doc)[0];
                    Assert.Equal(("1234.5", "-12.5", "0.125"), (german["A2"], german["B2"], german["A3"]));
                }
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ImageAndTextboxFramesBecomeDrawings()
        {
            var drawing = sheet.DrawingsPart!;
            // Exactly one image part is expected, and its content type must be PNG.
            Assert.Equal("image/png", drawing.ImageParts.Single().ContentType);
            var anchors = drawing.WorksheetDrawing.Elements<TwoCellAnchor>().ToList();
            Assert.Equal(2, anchors.Count);
            // Of the two anchors, one holds the picture and the other the text shape. The
            // picture's Blip must embed the relationship id of that same image part.
            var picture = anchors.Select(a => a.GetFirstChild<DocumentFormat.OpenXml.Drawing.Spreadsheet.Picture>()).Single(p => p != null)!;
            Assert.Equal(drawing.GetIdOfPart(drawing.ImageParts.Single()), picture.BlipFill!.Blip!.Embed!.Value);
            var shape = anchors.Select(a => a.GetFirstChild<Shape>()).Single(s => s != null)!;
            Assert.Equal("縦書き", shape.TextBody!.InnerText);
            var run = shape.TextBody.Descendants<DocumentFormat.OpenXml.Drawing.RunProperties>().Single();
            // DrawingML font sizes are in hundredths of a point, so 1200 is 12 pt.
            Assert.Equal((1200, true, true), (run.FontSize!.Value, run.Bold!.Value, run.Italic!.Value));
            Assert.Equal("FF0000", ((DocumentFormat.OpenXml.Drawing.RgbColorModelHex)run.GetFirstChild<DocumentFormat.OpenXml.Drawing.SolidFill>()!.Single()).Val!.Value);
            // EastAsianVetical is the SDK's own spelling of the vertical East Asian text value.
            Assert.Equal(DocumentFormat.OpenXml.Drawing.TextVerticalValues.EastAsianVetical, shape.TextBody.BodyProperties!.Vertical!.Value);
        }

        [Fact]
        public void UnknownImageIsLeftOutAndATextboxWithoutStyleIsHorizontalText()
        {
            using (var doc = SpreadsheetDocument.Open(Convert("layout"), false))
            {
                var drawing = Chain.Sheets(doc).Single().DrawingsPart!;
                // The drawing part still exists for the text box, but the unrecognised image adds
                // no image part.
                Assert.Empty(drawing.ImageParts);
                var shape = drawing.WorksheetDrawing.Elements<TwoCellAnchor>().Single().GetFirstChild<Shape>()!;
                Assert.Equal("Plain", shape.TextBody!.InnerText);
                Assert.Equal(DocumentFormat.OpenXml.Drawing.TextVerticalValues.Horizontal, shape.TextBody.BodyProperties!.Vertical!.Value);
            }
        }

        [Fact]
        public void RowsGrowToTheirLargestRunFont()
        {
            using (var doc = SpreadsheetDocument.Open(Convert("layout"), false))
            {
                var rows = Chain.Sheets(doc).Single().Worksheet.Descendants<Row>().ToList();
                // Both rows in the layout package come out at 25 points, a height taken from their
                // largest run font.
                Assert.Equal((25.0, 25.0), (rows[0].Height!.Value, rows[1].Height!.Value));
            }
        }

        [Fact]
        public void ColumnWidthsAndRowHeightsComeFromTheSheet()
        {
            var columns = sheet.Worksheet.Descendants<Column>().ToList();
            // The third column's width must be exact, while the first two only have lower bounds,
            // so they may be widened.
            Assert.Equal(3, columns.Count);
            Assert.Equal(30, columns[2].Width!.Value);
            Assert.True(columns[0].Width!.Value >= 10 && columns[1].Width!.Value >= 20);
            var rows = sheet.Worksheet.Descendants<Row>().ToList();
            Assert.Equal((21.5, 21.0), (rows[0].Height!.Value, rows[1].Height!.Value));
        }

        [Fact]
        public void IndentsFollowTheOptions()
        {
            (uint? Text, uint? Number) Indents(string xlsx)
            {
                using (var doc = SpreadsheetDocument.Open(xlsx, false))
                {
                    var part = Chain.Sheets(doc).Single();
                    var formats = doc.WorkbookPart!.WorkbookStylesPart!.Stylesheet.CellFormats!.Elements<CellFormat>().ToList();
                    var cells = part.Worksheet.Descendants<DocumentFormat.OpenXml.Spreadsheet.Cell>().ToList();
                    uint? Indent(int i) => formats[(int)cells[i].StyleIndex!.Value].Alignment?.Indent?.Value;
                    return (Indent(0), Indent(1));
                }
            }
            // By default only the first cell is indented, by 4. IsNotUseIndent drops both indents,
            // and IsRightIndent also gives the second cell an indent of 5.
            Assert.Equal((4u, (uint?)null), Indents(Convert("indent")));
            Assert.Equal(((uint?)null, (uint?)null), Indents(Convert("indent", notUseIndent: true)));
            Assert.Equal((4u, 5u), Indents(Convert("indent", rightIndent: true)));
        }
    }
}
