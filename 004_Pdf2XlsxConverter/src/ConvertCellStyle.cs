/*
 * Turns the style of one PDF cell into an OpenXML CellFormat for an XLSX stylesheet. Transform
 * reads PdfStyle and the alignment flags and builds the alignment. For borders and solid fills it
 * either reuses an entry already recorded in BordersDictionary or FillDictionary, or appends a new
 * element to the workbook stylesheet and records its position. The finished format is stored in
 * CellFormatDictionary under HashCode with Index 0; Transform does not add it to the stylesheet's
 * CellFormats. The Convert methods map the PDF's string names for alignment, border and mesh kinds
 * to OpenXML enum values.
 */
using BraviNix;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using System.Collections.Generic;
using System.Linq;

namespace Pdf2XlsxConverter
{
    public class ConvertCellStyle
    {
        /// <summary>
        /// Source style. Transform calls its getters for alignment, the six border sides and the
        /// mesh, so it must be set before Transform runs.
        /// </summary>
        public EvsanoStyleCell PdfStyle { get; set; }

        /// <summary>
        /// Key under which Transform stores the finished format in CellFormatDictionary; an
        /// existing entry with the same key is replaced.
        /// </summary>
        public int HashCode { get; set; }

        /// <summary>
        /// When true, the alignment gets WrapText.
        /// </summary>
        public bool IsVerticalMerged { get; set; }

        /// <summary>
        /// When true, the horizontal alignment stays Left whatever the PDF alignment is.
        /// </summary>
        public bool IsAlignReset { get; set; }

        /// <summary>
        /// Read only when UseNumberFormat is true; its Value is copied into the cell format's
        /// NumberFormatId, so it must be non-null then.
        /// </summary>
        public DocumentFormat.OpenXml.UInt32Value NumberFormat { get; set; }

        /// <summary>
        /// Only values above zero are written, truncated to a whole number: 2.7 becomes indent 2.
        /// </summary>
        public double Indent { get; set; }

        public bool UseNumberFormat { get; set; }

        /// <summary>
        /// Written unchanged as the cell format's FontId; FontDictionary is not consulted here.
        /// </summary>
        public int FontId { get; set; }

        /// <summary>
        /// When a border or fill is needed, its stylesheet must already hold Borders and Fills
        /// collections, since Transform appends into them.
        /// </summary>
        public WorkbookPart WorkbookPart { get; set; }
        public Dictionary<int, ConvertFont> FontDictionary { get; set; }
        /// <summary>
        /// The border and fill tables map string hashes built in Transform to the element and its
        /// stylesheet position. They are updated in place, so passing the same instances to several
        /// converters lets later cells reuse elements appended by earlier ones.
        /// </summary>
        public Dictionary<int, ExpansionFill> FillDictionary { get; set; }
        public Dictionary<int, ExpansionBorder> BordersDictionary { get; set; }

        public Dictionary<int, ExpansionNumberFormat> NumberFormatDictionary { get; set; }

        /// <summary>
        /// Receives the finished format for this cell.
        /// </summary>
        public Dictionary<int, ExpansionCellFormat> CellFormatDictionary { get; set; }

        /// <summary>
        /// Alignment is always applied. Borders, fill and number format are added only when the PDF
        /// style or the flags call for them.
        /// </summary>
        public void Transform()
        {

            CellFormat cellFormat = new CellFormat() { FontId = (uint)FontId, ApplyFont = true };

            // Defaults are vertically centered and left aligned; each is overridden only by a PDF
            // value below.
            Alignment alignment = new Alignment() { Vertical = VerticalAlignmentValues.Center, Horizontal = HorizontalAlignmentValues.Left };
            if (IsAlignReset != true)
            {
                alignment.Horizontal = ConvertAlign(PdfStyle.getAlign());
            }
            // An empty vertical align keeps Center; unrecognized values also end as Center through
            // ConvertVerticalAlign.
            if (PdfStyle.getVerticalAlign() != "")
            {
                alignment.Vertical = ConvertVerticalAlign(PdfStyle.getVerticalAlign());
            }
            if (IsVerticalMerged == true)
            {
                alignment.WrapText = new BooleanValue(true);
            }
            if (Indent > 0)
            {
                alignment.Indent = (uint)Indent;
            }
            cellFormat.Append(alignment);
            cellFormat.ApplyAlignment = new BooleanValue(true);


            // A border element is built if any of the six sides exists, even if every side maps to
            // None. In that case borderText stays empty, so all such cells share one border with
            // no styled sides.
            if (PdfStyle.getBorderL() != null || PdfStyle.getBorderR() != null || PdfStyle.getBorderT() != null || PdfStyle.getBorderB() != null || PdfStyle.getBorderRU() != null || PdfStyle.getBorderRD() != null)
            {
                Border border = new Border() { LeftBorder = new LeftBorder(), RightBorder = new RightBorder(), TopBorder = new TopBorder(), BottomBorder = new BottomBorder(), DiagonalBorder = new DiagonalBorder() };
                // Each drawn side adds its tag, the raw PDF type name and its color's getRgb
                // value, in the fixed order l, r, t, b, rd, ru. The hash of the result is the
                // dedup key.
                string borderText = "";

                if (PdfStyle.getBorderL() != null && ConvertBorderType(PdfStyle.getBorderL().getType()) != DocumentFormat.OpenXml.Spreadsheet.BorderStyleValues.None)
                {
                    border.LeftBorder.Style = ConvertBorderType(PdfStyle.getBorderL().getType());
                    border.LeftBorder.Color = new Color() { Rgb = Tools.ConvertRgbRestrict(PdfStyle.getBorderL().getColor().getRgb()) };
                    borderText += "l" + PdfStyle.getBorderL().getType() + PdfStyle.getBorderL().getColor().getRgb();
                }

                if (PdfStyle.getBorderR() != null && ConvertBorderType(PdfStyle.getBorderR().getType()) != DocumentFormat.OpenXml.Spreadsheet.BorderStyleValues.None)
                {
                    border.RightBorder.Style = ConvertBorderType(PdfStyle.getBorderR().getType());
                    border.RightBorder.Color = new Color() { Rgb = Tools.ConvertRgbRestrict(PdfStyle.getBorderR().getColor().getRgb()) };
                    borderText += "r" + PdfStyle.getBorderR().getType() + PdfStyle.getBorderR().getColor().getRgb();
                }
                if (PdfStyle.getBorderT() != null && ConvertBorderType(PdfStyle.getBorderT().getType()) != DocumentFormat.OpenXml.Spreadsheet.BorderStyleValues.None)
                {
                    border.TopBorder.Style = ConvertBorderType(PdfStyle.getBorderT().getType());
                    border.TopBorder.Color = new Color() { Rgb = Tools.ConvertRgbRestrict(PdfStyle.getBorderT().getColor().getRgb()) };
                    borderText += "t" + PdfStyle.getBorderT().getType() + PdfStyle.getBorderT().getColor().getRgb();
                }

                if (PdfStyle.getBorderB() != null && ConvertBorderType(PdfStyle.getBorderB().getType()) != DocumentFormat.OpenXml.Spreadsheet.BorderStyleValues.None)
                {
                    border.BottomBorder.Style = ConvertBorderType(PdfStyle.getBorderB().getType());
                    border.BottomBorder.Color = new Color() { Rgb = Tools.ConvertRgbRestrict(PdfStyle.getBorderB().getColor().getRgb()) };
                    borderText += "b" +PdfStyle.getBorderB().getType() + PdfStyle.getBorderB().getColor().getRgb();
                }
                // Both diagonals share the one DiagonalBorder element. If both are present,
                // DiagonalDown and DiagonalUp are both set, and the up diagonal's style and color
                // overwrite the down diagonal's.
                if(PdfStyle.getBorderRD() != null && ConvertBorderType(PdfStyle.getBorderRD().getType()) != DocumentFormat.OpenXml.Spreadsheet.BorderStyleValues.None)
                {
                    border.DiagonalDown = new BooleanValue(true);
                    border.DiagonalBorder.Style = ConvertBorderType(PdfStyle.getBorderRD().getType());
                    border.DiagonalBorder.Color = new Color() { Rgb = Tools.ConvertRgbRestrict(PdfStyle.getBorderRD().getColor().getRgb()) };
                    borderText += "rd" + PdfStyle.getBorderRD().getType() + PdfStyle.getBorderRD().getColor().getRgb();
                }

                if (PdfStyle.getBorderRU() != null && ConvertBorderType(PdfStyle.getBorderRU().getType()) != DocumentFormat.OpenXml.Spreadsheet.BorderStyleValues.None)
                {
                    border.DiagonalUp = new BooleanValue(true);
                    border.DiagonalBorder.Style = ConvertBorderType(PdfStyle.getBorderRU().getType());
                    border.DiagonalBorder.Color = new Color() { Rgb = Tools.ConvertRgbRestrict(PdfStyle.getBorderRU().getColor().getRgb()) };
                    borderText += "ru" + PdfStyle.getBorderRU().getType() + PdfStyle.getBorderRU().getColor().getRgb();
                }
                // Equal side sets yield equal text and so the same key, so an identical border is
                // written to the stylesheet once.
                int hashNo = borderText.GetHashCode();
                uint borderNo;
                if (BordersDictionary.Count == 0 || !BordersDictionary.ContainsKey(hashNo))
                {
                    // borderが存在しない場合
                    WorkbookPart.WorkbookStylesPart.Stylesheet.Borders.AppendChild(border);
                    // The new border's id is its position after appending: with one border already
                    // present, the count becomes 2 and borderNo 1. Count is refreshed so the
                    // attribute matches the children.
                    int bcount = WorkbookPart.WorkbookStylesPart.Stylesheet.Borders.ChildElements.Count;
                    WorkbookPart.WorkbookStylesPart.Stylesheet.Borders.Count = (uint)bcount;

                    borderNo = (uint)(bcount - 1);
                    // Borderを追加
                    ExpansionBorder newBorder = new ExpansionBorder { Border = border, Index = borderNo };
                    BordersDictionary[hashNo] = newBorder;
                }
                else
                {
                    // 辞書からborderIdを取得して返す
                    borderNo = (uint)BordersDictionary[hashNo].Index;
                }
                cellFormat.ApplyBorder = new BooleanValue(true);
                cellFormat.BorderId = borderNo;
            }

            EvsanoMesh mesh = PdfStyle.getMesh();
            // A fill is made only for a mesh with nonzero depth whose foreground color
            // Tools.IsWhite does not report as white. The pattern is always Solid, whatever the
            // mesh kind.
            if (mesh != null && mesh.getdepth() != 0 && !Tools.IsWhite(mesh.getColor().getRgb()))
            {
                BackgroundColor backgroundColor = new BackgroundColor() { Rgb = Tools.ConvertRgbRestrict(mesh.getBackColor().getRgb()) };
                ForegroundColor foregroundColor = new ForegroundColor() { Rgb = Tools.ConvertRgbRestrict(mesh.getColor().getRgb()) };

                Fill newFill = new Fill()
                {
                    PatternFill = new PatternFill()
                    {
                        PatternType = PatternValues.Solid,
                        BackgroundColor = backgroundColor,
                        ForegroundColor = foregroundColor
                    }
                };
                // Fills are keyed on the foreground RGB text alone. A later mesh with the same
                // foreground but a different back color reuses the fill stored first.
                int hashNo = newFill.PatternFill.ForegroundColor.Rgb.GetHashCode();
                uint fillNo;
                if (FillDictionary.Count == 0 || !FillDictionary.ContainsKey(hashNo))
                {
                    // Fillが存在しない場合
                    WorkbookPart.WorkbookStylesPart.Stylesheet.Fills.AppendChild(newFill);
                    // Fillを追加
                    int fcount = WorkbookPart.WorkbookStylesPart.Stylesheet.Fills.ChildElements.Count;
                    // As with borders, the id is the zero-based position of the appended fill.
                    fillNo = (uint)(fcount - 1);
                    WorkbookPart.WorkbookStylesPart.Stylesheet.Fills.Count = (uint)fcount;

                    ExpansionFill expansionFill = new ExpansionFill { Fills = newFill, Index = fillNo };
                    FillDictionary[hashNo] = expansionFill;
                }
                else
                {
                    // 辞書からfillIdを取得
                    fillNo = (uint)FillDictionary[hashNo].Index;
                }
                cellFormat.ApplyFill = new BooleanValue(true);
                cellFormat.FillId = fillNo;
            }

            if (UseNumberFormat == true)
            {
                // A fresh UInt32Value receives a copy of the number, so the cell format does not
                // share the NumberFormat property's object.
                UInt32Value fmtid = new UInt32Value();
                fmtid.Value = NumberFormat.Value;
                cellFormat.NumberFormatId = fmtid;
                cellFormat.ApplyNumberFormat = new BooleanValue(true);
            }

            // Index stays 0; Transform assigns no stylesheet position to the cell format.
            var expansionCellFormat = new ExpansionCellFormat { Cellformat = cellFormat, Index = 0 };

            // Indexer assignment replaces any earlier entry with this HashCode instead of
            // throwing.
            CellFormatDictionary[HashCode] = expansionCellFormat;
        }

        /// <summary>
        /// Maps the PDF horizontal align name. Unrecognized names, including null, fall back to
        /// General.
        /// </summary>
        public HorizontalAlignmentValues ConvertAlign(string align)
        {
            switch (align)
            {
                case "general":
                    return HorizontalAlignmentValues.General;
                case "left":
                    return HorizontalAlignmentValues.Left;
                case "center":
                    return HorizontalAlignmentValues.Center;
                case "right":
                    return HorizontalAlignmentValues.Right;
                case "fill":
                    return HorizontalAlignmentValues.Fill;
                case "justify":
                    return HorizontalAlignmentValues.Justify;
                default:
                    return HorizontalAlignmentValues.General;
            }
        }

        /// <summary>
        /// 't' and 'b' map to Top and Bottom; 'center' and every other value, null included, give
        /// Center.
        /// </summary>
        public VerticalAlignmentValues ConvertVerticalAlign(string align)
        {
            switch (align)
            {
                case "t":
                    return VerticalAlignmentValues.Top;
                case "b":
                    return VerticalAlignmentValues.Bottom;
                case "center":
                    return VerticalAlignmentValues.Center;
                default:
                    return VerticalAlignmentValues.Center;
            }
        }

        /// <summary>
        /// 'none' and the empty string give None, which Transform treats as an absent side. 'wave'
        /// becomes Hair, and unknown names or null become Thin.
        /// </summary>
        public BorderStyleValues ConvertBorderType(string borderType)
        {
            switch (borderType)
            {
                case "none":
                case "":
                    return BorderStyleValues.None;
                case "single":
                    return BorderStyleValues.Thin;
                case "double":
                    return BorderStyleValues.Double;
                case "wave":
                    return BorderStyleValues.Hair;
                case "dot":
                    return BorderStyleValues.Dotted;
                case "dash":
                    return BorderStyleValues.Dashed;
                default:
                    return BorderStyleValues.Thin;
            }
        }

        /// <summary>
        /// Maps mesh kind names to fill patterns. 'percent' gives Solid and unknown names give
        /// None.
        /// </summary>
        public PatternValues ConvertMeshType(string meshType)
        {
            switch (meshType)
            {
                case "percent":
                    return PatternValues.Solid;
                case "verticalstripe":
                    return PatternValues.LightVertical;
                case "horizontalstripe":
                    return PatternValues.LightHorizontal;
                case "cross":
                    return PatternValues.LightTrellis;
                default:
                    return PatternValues.None;
            }
        }

    }
}
