/*
 * Builds one spreadsheet row from one row of a parsed PDF table. Transform sizes the row, records
 * each cell spanning several columns or rows as a merge range unless it overlaps one already in
 * the shared PdfMergedCells list, and hands each source cell to ConvertCell for content and style.
 * Transform also pads the spanned columns with blank cells that carry the start cell's style. When
 * the row above is supplied, SupplementCells then adds blank cells in gaps, before the first cell
 * and after the last, copying the upper cell's style where the position lies in a recorded merge.
 * Row and PdfRow must be set before Transform, and MergeCells whenever PdfMergedCells is set; the
 * row and the merge list are changed in place.
 */
using System;
using System.Collections.Generic;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

using BraviNix;

namespace Pdf2XlsxConverter
{
  public class ConvertRow
  {
    /// <summary>
    /// One-based row number written into every cell reference of this row, while merge ranges are
    /// built from the PDF cell's zero-based rows plus one.
    /// </summary>
    public int RowNo { get; set; }
    public GALBEVANWorkbook PdfWorkbook { get; set; }
    public P2XSheet P2xSheet { get; set; }
    public EvsanoRow PdfRow { get; set; }

    /// <summary>
    /// Column count known before this row; Transform returns the larger of it and this row's cell
    /// count.
    /// </summary>
    public int ColumnCount { get; set; }

    /// <summary>
    /// Merge areas already written, with zero-based rows and columns, shared across rows so later
    /// areas can be checked for overlap; when null, no merges are written and IsMargedCell finds
    /// none.
    /// </summary>
    public List<NorneVikCell> PdfMergedCells { get; set; }

    public WorkbookPart WorkbookPart { get; set; }
    public WorksheetPart WorksheetPart { get; set; }

    public Dictionary<int, ConvertFont> FontDictionary { get; set; }
    public Dictionary<int, ExpansionFill> FillDictionary { get; set; }
    public Dictionary<int, ExpansionBorder> BordersDictionary { get; set; }
    public Dictionary<int, ExpansionNumberFormat> NumberFormatDictionary { get; set; }
    public Dictionary<int, ExpansionCellFormat> CellFormatDictionary { get; set; }

    public Row Row { get; set; }
    /// <summary>
    /// Row above this one, read only by SupplementCells; null skips supplementing.
    /// </summary>
    public Row UpperRow { get; set; }
    public Cell Cell { get; set; }
    public MergeCells MergeCells { get; set; }
    public SharedStringTable SharedStringTable { get; set; }

    /// <summary>
    /// These three flags are passed unchanged to every ConvertCell.
    /// </summary>
    public bool IsNotConvFontW { get; set; }
    public bool IsNotUseIndent { get; set; }
    public bool IsRightIndent { get; set; }

    public int Transform()
    {
      // Starting height is the rect's B minus its T, e.g. B 118 and T 100 give 18, raised to the
      // minimum row height.
      double rowHeight = PdfRow.getRect().getB() - PdfRow.getRect().getT();
      if (rowHeight < P2XConst.MinRowHeight) rowHeight = P2XConst.MinRowHeight;
      Row.Height = Tools.AdjustHeightValue(rowHeight);

      // height keeps the largest height seen, so the sheet's row height and each ConvertCell
      // result can only raise the row.
      double height = rowHeight;

      for (int iCell = 0; iCell < PdfRow.getNumberOfCell(); iCell++)
      {
        EvsanoCell ahpxcell = PdfRow.getCell(iCell);
        double h = P2xSheet.GetRowHeight(ahpxcell.getStartRow());
        if (height < h)
        {
          Row.Height = Tools.AdjustHeightValue(h);
          height = h;
        }
        bool isVerticalMerged = false;
        if (ahpxcell.getStartColumn() != ahpxcell.getEndColumn() ||
          ahpxcell.getStartRow() != ahpxcell.getEndRow())
        {
          NorneVikCell m = new NorneVikCell{
            StartRow = ahpxcell.getStartRow(), StartColumn = ahpxcell.getStartColumn(),
            EndRow = ahpxcell.getEndRow(), EndColumn = ahpxcell.getEndColumn()};
          if (PdfMergedCells != null)
          {
            // Each zero-based index is shifted by one for the range text, e.g. start and end row 2
            // both appear as 3.
            string range = Tools.ColumnNo2Alphabet(ahpxcell.getStartColumn() + 1) + Convert.ToString(ahpxcell.getStartRow() + 1) + ":" +
              Tools.ColumnNo2Alphabet(ahpxcell.getEndColumn() + 1) + Convert.ToString(ahpxcell.getEndRow() + 1);
            // An area that overlaps an earlier one gets no merge at all, but its cells are still
            // written.
            if (CheckCross(m, range))
            {
              MergeCell mc = new MergeCell() { Reference = range };
              MergeCells.AppendChild(mc);
              PdfMergedCells.Add(m);
            }
          }

          // Only a row span sets the vertical flag; a column-only span leaves it false.
          if (ahpxcell.getStartRow() != ahpxcell.getEndRow()) isVerticalMerged = true;
        }
        int columnId = ahpxcell.getStartColumn();
        Cell cell = new Cell { CellReference = Tools.ColumnNo2Alphabet(columnId + 1) + Convert.ToString(RowNo) };
        if (cell != null)
        {
          double marginX = P2xSheet.GetMarginL();
          // Left edge is the left margin plus the widths of the preceding columns, e.g. margin 20
          // and widths 50 and 60 give 130 for column 2.
          for (int i = 0; i < columnId && i < P2xSheet.OriginalSheet.getTableColumnCount(); i++)
          {
            marginX += P2xSheet.OriginalSheet.getColumn(i);
          }
          ConvertCell convertCell = new ConvertCell
          {
            PdfWorkbook = PdfWorkbook,
            PdfCell = ahpxcell,
            RowHeight = h,
            CellStart = marginX,
            IsVerticalMerged = isVerticalMerged,
            WorkbookPart = WorkbookPart,
            WorksheetPart = WorksheetPart,
            FontDictionary = FontDictionary,
            FillDictionary = FillDictionary,
            BordersDictionary = BordersDictionary,
            NumberFormatDictionary = NumberFormatDictionary,
            CellFormatDictionary = CellFormatDictionary,
            Cell = cell,
            SharedStringTable = SharedStringTable,
            IsNotConvFontW = IsNotConvFontW,
            IsNotUseIndent = IsNotUseIndent,
            IsRightIndent = IsRightIndent
          };

          // ConvertCell fills the cell and returns the height its content needs, which may raise
          // the row.
          h = convertCell.Transform();
          if (height < h)
          {
            Row.Height = Tools.AdjustHeightValue(h);
            height = h;
          }

          Row.AppendChild(cell);
          columnId++;

          // Padding cells for the rest of a column span reuse the start cell's style, or 0 without
          // one, e.g. a span of zero-based columns 2 to 4 adds cells at 3 and 4.
          uint cellStyleId = 0;
          if (cell.StyleIndex != null)
          {
            cellStyleId = (uint)cell.StyleIndex;
          }
          while(columnId <= ahpxcell.getEndColumn())
          {
            Cell c = new Cell { CellReference = Tools.ColumnNo2Alphabet(columnId + 1) + Convert.ToString(RowNo),
              StyleIndex = cellStyleId };
            Row.AppendChild(c);
            columnId++;
          }
        }
      }

      if (UpperRow != null) SupplementCells();

      if (height > Row.Height) Row.Height = Tools.AdjustHeightValue(height);

      // Counts child elements after supplementing, not the highest column.
      return Math.Max(ColumnCount, Row.ChildElements.Count);
    }

    /// <summary>
    /// Scans the row in order for the zero-based columnId, treating parsed reference numbers as
    /// one-based, and stops once it reaches or passes that column; returns 0 when the cell is
    /// missing or unstyled.
    /// </summary>
    private uint GetCellStyleId(Row row, int columnId)
    {
      uint cellStyleId = 0;
      for (int iColumn = 0; iColumn < row.ChildElements.Count; iColumn++)
      {
        Cell c = (Cell)row.ChildElements[iColumn];
        int i = Tools.GetColumnNoFromCellReference(c.CellReference);
        if (columnId == i - 1)
        {
          if (c.StyleIndex != null) cellStyleId = c.StyleIndex;
          break;
        }
        else if (columnId <= i - 1)
        {
          break;
        }
      }
      return cellStyleId;
    }
    /// <summary>
    /// Inclusive rectangle overlap test against every recorded area, e.g. existing columns 1–2 rows
    /// 1–2 and new columns 2–3 rows 2–3 share cell (2,2), so false is returned and the cross is
    /// logged.
    /// </summary>
    private bool CheckCross(NorneVikCell norneVikcell, string range)
    {
      for (int i = 0; i < PdfMergedCells.Count; i++)
      {
        NorneVikCell mc = PdfMergedCells[i];
        if (mc.StartColumn <= norneVikcell.EndColumn && mc.EndColumn >= norneVikcell.StartColumn &&
          mc.StartRow <= norneVikcell.EndRow && mc.EndRow >= norneVikcell.StartRow)
        {
          Console.WriteLine("pdf2xlsx.info.mergecell.cross " + range + ", index = " + Convert.ToString(i));
          return false;
        }
      }
      return true;
    }

    private void SupplementCells() // ヘッダなど欠けた罫線を補足する
    {
      // Gap filling between cells runs only when the row holds more than two cells.
      if (Row.ChildElements.Count > 2)
      {
        int col = Tools.GetColumnNoFromCellReference(((Cell)Row.ChildElements[0]).CellReference);
        for (int iCol = 1; iCol < Row.ChildElements.Count; iCol++)
        {
          int c = Tools.GetColumnNoFromCellReference(((Cell)Row.ChildElements[iCol]).CellReference);
          if (col < c - 1)
          {
            // Between one-based neighbours col and c the missing zero-based columns are col to
            // c-2, e.g. cells at 2 and 5 add zero-based 2 and 3.
            for (int x = col; x < c - 1; x++)
            {
              if (IsExist(x) == false)
              {
                uint cellStyleId = 0;
                // RowIndex minus one gives this row's zero-based index, matching the merge list;
                // RowIndex must be set here.
                if (IsMargedCell((int)Row.RowIndex.Value - 1, x))
                {
                  cellStyleId = GetCellStyleId(UpperRow, x);
                }
                Cell cell = new Cell { CellReference = Tools.ColumnNo2Alphabet(x + 1) + Convert.ToString(RowNo),
                  StyleIndex = cellStyleId };
                // Inserting before the current cell and advancing the index keeps iCol on that
                // cell for the next comparison.
                Row.InsertAt(cell, iCol++);
              }
            }
          }
          col = c;
        }
      }

      int firstCol = 0;
      if (Row.ChildElements.Count > 0)
      {
        firstCol = Tools.GetColumnNoFromCellReference(((Cell)Row.ChildElements[0]).CellReference);
      }

      int upperFirstCol = 0;
      if (UpperRow.ChildElements.Count > 0)
      {
        upperFirstCol = Tools.GetColumnNoFromCellReference(((Cell)UpperRow.ChildElements[0]).CellReference);
      }
      // A zero upperFirstCol means the upper row is empty, so nothing is added in front.
      if (upperFirstCol != 0 && upperFirstCol < firstCol)
      {
        int idx = 0;
        // E.g. upper row starting at one-based 2 and this row at 4 adds zero-based 1 and 2,
        // inserted at positions 0 and 1 to stay in column order.
        for (int iCol = upperFirstCol - 1; iCol < firstCol - 1; iCol++)
        {
          if (IsExist(iCol) == false)
          {
            uint cellStyleId = 0;
            if (IsMargedCell((int)Row.RowIndex.Value - 1, iCol))
            {
              cellStyleId = GetCellStyleId(UpperRow, iCol);
            }
            Cell cell = new Cell { CellReference = Tools.ColumnNo2Alphabet(iCol + 1) + Convert.ToString(RowNo),
              StyleIndex = cellStyleId };
            Row.InsertAt(cell, idx++);
          }
        }
      }

      int lastCol = 0;
      if (Row.ChildElements.Count > 0)
      {
        OpenXmlElementList oxel = Row.ChildElements;
        lastCol = Tools.GetColumnNoFromCellReference(((Cell)oxel[oxel.Count - 1]).CellReference);
      }

      int upperLastCol = 0;
      if (UpperRow.ChildElements.Count > 0)
      {
        OpenXmlElementList oxel = UpperRow.ChildElements;
        upperLastCol = Tools.GetColumnNoFromCellReference(((Cell)oxel[oxel.Count - 1]).CellReference);
      }
      if (lastCol < upperLastCol)
      {
        // E.g. last cell at one-based 4 and upper last at 6 appends zero-based 4 and 5.
        for (int i = lastCol; i < upperLastCol; i++)
        {
          if (IsExist(i) == false)
          {
            uint cellStyleId = 0;
            if (IsMargedCell((int)Row.RowIndex.Value - 1, i))
            {
              cellStyleId = GetCellStyleId(UpperRow, i);
            }
            Cell cell = new Cell { CellReference = Tools.ColumnNo2Alphabet(i + 1) + Convert.ToString(RowNo),
              StyleIndex = cellStyleId };
            Row.AppendChild(cell);
          }
        }
      }
    }

    /// <summary>
    /// Walks cells in list order and returns at the first cell whose zero-based column is at or
    /// before index, true only when it equals index; an empty row gives false.
    /// </summary>
    private bool IsExist(int index)
    {
      for (int iColumn = 0; iColumn < Row.ChildElements.Count; iColumn++)
      {
        Cell cell = (Cell)Row.ChildElements[iColumn];
        int columnId = Tools.GetColumnNoFromCellReference(cell.CellReference!);
        if (index == columnId - 1)
        {
          return true;
        }else if (index > columnId - 1)
        {
          return false;
        }
      }
      return false;
    }

    /// <summary>
    /// True when the zero-based position lies inside any recorded merge area, bounds inclusive; a
    /// null list gives false.
    /// </summary>
    private bool IsMargedCell(int rowIndex, int columnIndex)
    {
      for (int i = 0; PdfMergedCells != null && i < PdfMergedCells.Count; i++)
      {
        NorneVikCell mc = PdfMergedCells[i];
        if (mc.StartColumn <= columnIndex && columnIndex <= mc.EndColumn &&
          mc.StartRow <= rowIndex && rowIndex <= mc.EndRow)
        {
          return true;
        }
      }
      return false;
    }
  }
}
