/*
 * Converts a rectangle given in page coordinates into an OpenXML two-cell drawing anchor.
 * Transform maps the left and right x edges to a column index plus EMU offset, and the top and
 * bottom y edges to a row index plus EMU offset. It then appends From and To markers to TwoAnchor.
 * PdfAnchor, P2xSheet and TwoAnchor must all be set before Transform is called. Lookups walk the
 * sheet's column widths or row heights outward from the left or top margin, and positions past the
 * table continue in default-size columns or rows.
 */
using System;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing.Spreadsheet;

namespace Pdf2XlsxConverter
{
    public class ConvertAnchor
    {
        public GALBEVANAnchor PdfAnchor { get; set; }
        public P2XSheet P2xSheet { get; set; }
        public TwoCellAnchor TwoAnchor { get; set; }

        /// <summary>
        /// Returns the larger of the start and end row indexes, e.g. Y1 in row 3 and Y2 in row 7
        /// gives 7; each call appends another From/To pair to TwoAnchor.
        /// </summary>
        public int Transform()
        {
            int columnNo = 0;
            int dx = 0;

            GetAnchorColumnNoAndDx(PdfAnchor.X1, ref columnNo, ref dx);

            int endColumnNo = 0;
            int enddx = 0;
            GetAnchorColumnNoAndDx(PdfAnchor.X2, ref endColumnNo, ref enddx);

            int rowNo = 0;
            int dy = 0;
            GetAnchorRowNoAndDy(PdfAnchor.Y1, ref rowNo, ref dy);

            int endRowNo = 0;
            int enddy = 0;
            GetAnchorRowNoAndDy(PdfAnchor.Y2, ref endRowNo, ref enddy);

            TwoAnchor.Append(new FromMarker()
            {
                ColumnId = new ColumnId(columnNo.ToString()),
                ColumnOffset = new ColumnOffset(dx.ToString()),
                RowId = new RowId(rowNo.ToString()),
                RowOffset = new RowOffset(dy.ToString())
            });
            TwoAnchor.Append(new ToMarker
            {
                ColumnId = new ColumnId(endColumnNo.ToString()),
                ColumnOffset = new ColumnOffset(enddx.ToString()),
                RowId = new RowId(endRowNo.ToString()),
                RowOffset = new RowOffset(enddy.ToString())
            });

            return endRowNo > rowNo ? endRowNo : rowNo;
        }

        private void GetAnchorColumnNoAndDx(Double x, ref int columnNo, ref int dx)
        {
            Double tmpMarginX = P2xSheet.GetMarginL();
            int count = P2xSheet.OriginalSheet.getTableColumnCount();
            int tmpColumnNo = count;
            int tmpDx = 0;
            // Accumulates each column's left edge; e.g. margin 20 with widths 50 and 60 gives
            // spans 20–70 and 70–130, so x = 90 lands in column 1 with an offset of 20 points.
            for (int i = 0; i < count; i++)
            {
                // The i == 0 test lets an x left of the margin still fall into column 0, with the
                // offset computed from a negative x - tmpMarginX.
                if (i == 0 || tmpMarginX <= x)
                    if (x < tmpMarginX + P2xSheet.GetColumnWidth(i))
                    {
                        tmpColumnNo = i;
                        tmpDx = UnitUtils.GetAsEMU(x - tmpMarginX);
                        break;
                    }
                tmpMarginX += P2xSheet.GetColumnWidth(i);
            }
            // Reached when no column matched, including when the table has zero columns; e.g.
            // table end 130, default width 40, x = 215 gives 85 / 40 = 2 extra columns (column 4)
            // and a 5-point remainder.
            if (tmpColumnNo == count)
            {
                tmpColumnNo = tmpColumnNo + (int)((x - tmpMarginX) / P2xSheet.DefaultColumnWidthPoint);
                tmpDx = UnitUtils.GetAsEMU((x - tmpMarginX) % P2xSheet.DefaultColumnWidthPoint);
            }

            columnNo = tmpColumnNo;
            dx = tmpDx;
        }

        private void GetAnchorRowNoAndDy(Double y, ref int rowNo, ref int dy)
        {
            Double tmpMarginY = P2xSheet.GetMarginT();

            int count = P2xSheet.OriginalSheet.getTableRowCount();
            int tmpRowNo = count;
            int tmpDy = 0;
            // Mirrors the column search, using row heights from the top margin and the default row
            // height beyond the last row.
            for (int i = 0; i < count; i++)
            {
                Double height = P2xSheet.GetRowHeight(i);
                if (i == 0 || tmpMarginY <= y)
                    if (y < tmpMarginY + height)
                    {
                        tmpRowNo = i;
                        tmpDy = UnitUtils.GetAsEMU(y - tmpMarginY);
                        break;
                    }
                tmpMarginY += height;
            }
            if (tmpRowNo == count)
            {
                tmpRowNo = tmpRowNo + (int)((y - tmpMarginY) / P2xSheet.DefaultRowHeightPoint);
                tmpDy = UnitUtils.GetAsEMU((y - tmpMarginY) % P2xSheet.DefaultRowHeightPoint);
            }

            rowNo = tmpRowNo;
            dy = tmpDy;
        }
    }
}
