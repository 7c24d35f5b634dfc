/*
 * Runs a PDF to xlsx conversion through the stages that follow the licence check, and supplies the
 * input and readers the conversion tests share. Convert fills a TblOption, reads page count and
 * permissions, applies an option file's rotations and trims, narrows to a page range, then runs
 * the engine to an XML catalog and P2XConverter to the workbook. Each PDF-rewriting step replaces
 * opt.PdfPath, so the next stage reads its output. ReportPdf builds a two-page input with known
 * content, and Cells and Sheets read the result back in sheet order.
 */
using System.Drawing;
using System.Drawing.Imaging;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using MiroRex;
using Pdf2XlsxConverter;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;

namespace PdfToCells.Tests
{
    /// <summary>
    /// The conversion behind the licence check: the stages of PdfToCellsObj.DoConvert after
    /// CheckLicense, in its order, and a reader for the cells of the written workbook.
    /// </summary>
    static class Chain
    {
        public static List<WarningMessage> Convert(string pdf, string xlsx, string pageRange = "", string xmlPath = "", Action<TblOption>? set = null)
        {
            TblOption opt = TestFiles.Option(pdf, xlsx);
            opt.XmlPath = xmlPath;
            // Set before the callback runs, so a caller's set action can still override any of
            // these fields.
            opt.IsSetPages = pageRange != "";
            set?.Invoke(opt);
            var docInfo = new DocInfo();
            var pdfTool = new PdfTool();
            pdfTool.GetDocInfo(opt, docInfo);
            if (xmlPath != "")
            {
                new ReadXml().AnalyzerXml(opt, docInfo);
                // Rotations and trims only come from the option file, so both steps are skipped
                // when no XML path is given.
                if (opt.RotateList.Count > 0)
                {
                    // RotatePage returns null when it writes nothing, for example when the
                    // document forbids modification; the current path is then kept.
                    opt.PdfPath = pdfTool.RotatePage(opt, docInfo) ?? opt.PdfPath;
                }
                if (opt.TrimmingList.Count > 0)
                {
                    opt.PdfPath = pdfTool.TrimmingPage(opt, docInfo) ?? opt.PdfPath;
                }
            }
            if (pageRange != "")
            {
                var range = new PageRange { PagesList = new List<OptPages>() };
                // RangeCheck fills its own list and adds a warning to opt for a bad range instead
                // of throwing; its pages are appended after any the option file already listed.
                range.RangeCheck(opt, docInfo, pageRange);
                opt.PagesList.AddRange(range.PagesList);
            }
            if (opt.PagesList.Count > 0)
            {
                // Runs whenever pages were chosen by either source, after rotation and trimming
                // have already rewritten the file.
                opt.PdfPath = pdfTool.RemovePages(opt, docInfo) ?? opt.PdfPath;
            }
            // With pages chosen the engine sees only that many; pages 2 and 3 of a five-page file
            // give PageCount 2, otherwise it is MaxPage.
            opt.PageCount = opt.PagesList.Count > 0 ? opt.PagesList.Count : docInfo.MaxPage;

            // The engine writes under the option's temp folder; RemoveTempFolder below deletes it,
            // and is not reached if a stage throws.
            var engine = new Pdf2GalbeVanXmlsx { TempDir = opt.TempFolder! };
            engine.Transform(opt);
            // The converter takes negated flags, so IsConvFontW true becomes IsNotConvFontW false.
            new P2XConverter
            {
                XmlCatalogPath = engine.GetCatalogXmlPath(),
                XlsxPath = xlsx,
                IsNotConvFontW = !opt.IsConvFontW,
                IsNotUseIndent = opt.IsNotUseIndent,
                IsRightIndent = opt.IsRightIndent
            }.Transform();
            engine.RemoveTempFolder();
            // Each warning code collected in opt is paired with its message; an empty list means
            // the run raised no warnings.
            return opt.WarningErrorList.Select(err => new WarningMessage { ErrCode = err, ErrMessage = new ErrMessage().CodeToMessage(err, "") }).ToList();
        }

        /// <summary>
        /// Page 1: a title, a ruled table (a merged heading row, text, a number, a percentage, an
        /// amount in dollars), a note, white text and a picture. Page 2: one line of text.
        /// </summary>
        public static string ReportPdf(string dir)
        {
            var builder = new PdfDocumentBuilder();
            var font = builder.AddStandard14Font(Standard14Font.Helvetica);
            var bold = builder.AddStandard14Font(Standard14Font.HelveticaBold);
            // A4 in points, 595 by 842, with y counting up from the bottom, so the title at 760
            // sits above the table.
            var page = builder.AddPage(595, 842);
            page.AddText("Sales Report", 14, new PdfPoint(100, 760), bold);
            // Five horizontal rules from 700 down to 620, 20 points apart, make four rows; the
            // inner verticals at x 200 and 300 start at 680, so the top row has no inner
            // divisions.
            foreach (double y in new[] { 700, 680, 660, 640, 620 })
            {
                page.DrawLine(new PdfPoint(100, y), new PdfPoint(400, y), 1);
            }
            page.DrawLine(new PdfPoint(100, 700), new PdfPoint(100, 620), 1);
            page.DrawLine(new PdfPoint(400, 700), new PdfPoint(400, 620), 1);
            page.DrawLine(new PdfPoint(200, 680), new PdfPoint(200, 620), 1);
            page.DrawLine(new PdfPoint(300, 680), new PdfPoint(300, 620), 1);
            page.AddText("Quarter", 10, new PdfPoint(105, 686), font);
            page.AddText("Item", 10, new PdfPoint(105, 666), font);
            page.AddText("Amount", 10, new PdfPoint(205, 666), font);
            page.AddText("Share", 10, new PdfPoint(305, 666), font);
            page.AddText("Apples", 10, new PdfPoint(105, 646), font);
            page.AddText("1,234.50", 10, new PdfPoint(205, 646), font);
            page.AddText("12.5%", 10, new PdfPoint(305, 646), font);
            page.AddText("Pears", 10, new PdfPoint(105, 626), font);
            page.AddText("$300", 10, new PdfPoint(205, 626), font);
            // Red text on (5) and white text on Hidden give the colour assertions something to
            // find; ResetColor returns later text to the default.
            page.SetTextAndFillColor(200, 0, 0);
            page.AddText("(5)", 10, new PdfPoint(305, 626), font);
            page.ResetColor();
            page.AddText("Note", 10, new PdfPoint(100, 590), font);
            page.SetTextAndFillColor(255, 255, 255);
            page.AddText("Hidden", 10, new PdfPoint(200, 590), font);
            page.ResetColor();
            // A 50-point square at the upper right, outside the ruled area.
            page.AddPng(RedSquarePng(), new PdfRectangle(450, 700, 500, 750));
            builder.AddPage(595, 842).AddText("Second page", 12, new PdfPoint(100, 760), font);
            string path = Path.Combine(dir, "report.pdf");
            File.WriteAllBytes(path, builder.Build());
            return path;
        }

        private static byte[] RedSquarePng()
        {
            // An 8 by 8 bitmap filled red and encoded as PNG in memory; the graphics, bitmap and
            // stream are disposed before the bytes are returned.
            using (var bitmap = new Bitmap(8, 8))
            using (var stream = new MemoryStream())
            {
                using (var g = Graphics.FromImage(bitmap))
                {
                    g.Clear(System.Drawing.Color.Red);
                }
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }

        /// <summary>The cells of every sheet as "ref=value" (shared strings resolved).</summary>
        public static List<Dictionary<string, string>> Cells(SpreadsheetDocument doc)
        {
            // Null when the workbook has no shared string table; shared-string cells hold an index
            // into this list, so "0" maps to its first item.
            var strings = doc.WorkbookPart!.SharedStringTablePart?.SharedStringTable.Elements<SharedStringItem>().Select(s => s.InnerText).ToList();
            // Cells without a value are skipped; a repeated cell reference would throw from
            // ToDictionary.
            return Sheets(doc).Select(part => part.Worksheet.Descendants<DocumentFormat.OpenXml.Spreadsheet.Cell>()
                .Where(c => c.CellValue != null)
                .ToDictionary(c => c.CellReference!.Value!, c => c.DataType?.Value == CellValues.SharedString ? strings![int.Parse(c.CellValue!.Text)] : c.CellValue!.Text)).ToList();
        }

        public static IEnumerable<WorksheetPart> Sheets(SpreadsheetDocument doc)
        {
            // Follows the workbook's sheet list rather than the collection of worksheet parts, so
            // results come in tab order with page 1 first.
            return doc.WorkbookPart!.Workbook.Sheets!.Elements<Sheet>().Select(s => (WorksheetPart)doc.WorkbookPart.GetPartById(s.Id!));
        }
    }
}
