/*
 * Builds one worksheet of an Open XML spreadsheet from one sheet of a GALBEVANWorkbook, reading
 * that sheet through P2xSheet.OriginalSheet. Transform first writes the sheet properties,
 * dimension, default format and column widths, then hands each source row to a ConvertRow along
 * with the shared style dictionaries, merge list and the previous row. After the rows it pads the
 * cells of vertically merged areas, appends merge, margin and page setup elements, and then runs a
 * ConvertShapes for each frame. Worksheet children are appended strictly in this order, so
 * inserting a new element means appending it at its schema position.
 */
using BraviNix;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using System;
using System.Collections.Generic;

namespace Pdf2XlsxConverter
{
    /// <summary>
    /// PdfワークブックをExcelのワークブックに変換するクラス
    /// </summary>
    public class ConvertSpreadSheet
    {
        /// <summary>
        /// Source workbook and sheet, and the target parts; all must be set before Transform is
        /// called, since it reads them without checks.
        /// </summary>
        public GALBEVANWorkbook PdfWorkbook { get; set; }
        public P2XSheet P2xSheet { get; set; }
        public WorkbookPart WorkbookPart { get; set; }
        public WorksheetPart WorksheetPart { get; set; }
        /// <summary>
        /// Style lookup tables handed unchanged to every ConvertRow, so entries added while
        /// converting one row are visible to the rows that follow.
        /// </summary>
        public Dictionary<int, ConvertFont> FontDictionary { get; set; }
        public Dictionary<int, ExpansionFill> FillDictionary { get; set; }
        public Dictionary<int, ExpansionBorder> BordersDictionary { get; set; }
        public Dictionary<int, ExpansionNumberFormat> NumberFormatDictionary { get; set; }
        public Dictionary<int, ExpansionCellFormat> CellFormatDictionary { get; set; }
        /// <summary>
        /// Row is the row currently being filled, and UpperRow is the row appended just before it
        /// (null for the first row); both are passed to ConvertRow.
        /// </summary>
        public Row Row { get; set; }
        public Row UpperRow { get; set; }
        public SharedStringTable SharedStringTable { get; set; }
        /// <summary>
        /// Handed to each ConvertRow and read afterwards by DoVerticalMarge; row and column numbers
        /// in its entries are 0-based indexes into SheetData and the row's columns.
        /// </summary>
        public List<NorneVikCell> PdfMergedCells = new List<NorneVikCell>();
        public MergeCells MergeCells { get; set; }

        /// <summary>
        /// These flags are not read here; they are only forwarded to ConvertRow.
        /// </summary>
        public bool IsNotConvFontW { get; set; }
        public bool IsNotUseIndent { get; set; }

        public bool IsRightIndent { get; set; }

        /// <summary>
        /// 出力する列数を格納します
        /// </summary>
        private int ColumnsCount { get; set; }

        /// <summary>
        /// Built in Transform and appended to the worksheet by reference, so rows added to it later
        /// by DoVerticalMarge and AppendWhiteLine still end up in the output.
        /// </summary>
        private SheetData SheetData { get; set; }
		public ConvertSpreadSheet()
        {
        }

        /// <summary>
        /// 変換処理を行います
        /// </summary>
        public void Transform()
        {
            // Must be set before SetWorksheetInfomation, which sizes the dimension and the column
            // list from it.
            ColumnsCount = P2xSheet.OriginalSheet.getTableColumnCount();

            WorksheetPart.Worksheet = new Worksheet();
            SetWorksheetInfomation();

            SheetData = new SheetData();
            MergeCells = new MergeCells();
            //Rowを生成
            for (int k = 0; k < P2xSheet.OriginalSheet.getNumberOfRow(); k++)
            {
                var evsanoRow = P2xSheet.OriginalSheet.getRow(k);
                // RowIndex is 1-based, so source row k becomes spreadsheet row k + 1; the spans
                // use the column count as it stands now, which an earlier ConvertRow may have
                // changed.
                Row = new Row() { RowIndex = (uint)(k + 1) };
                Row.Spans = new ListValue<StringValue> { InnerText = "1:" + Convert.ToString(ColumnsCount) };
                Row.CustomHeight = true;
                // Read before this row is appended, so LastChild is the previous converted row, or
                // null when k is 0.
                UpperRow = (Row)SheetData.LastChild;

                if (Row != null)
                {
                    var convertRow = new ConvertRow()
                    {
                        RowNo = k + 1,
                        PdfWorkbook = this.PdfWorkbook,
                        P2xSheet = this.P2xSheet,
                        PdfRow = evsanoRow,
                        PdfMergedCells = this.PdfMergedCells,
                        ColumnCount = ColumnsCount,
                        WorkbookPart = this.WorkbookPart,
                        WorksheetPart = this.WorksheetPart,
                        FontDictionary = this.FontDictionary,
                        FillDictionary = this.FillDictionary,
                        BordersDictionary = this.BordersDictionary,
                        NumberFormatDictionary = this.NumberFormatDictionary,
                        CellFormatDictionary = this.CellFormatDictionary,
                        Row = this.Row,
                        SharedStringTable = this.SharedStringTable,
                        MergeCells = this.MergeCells,
                        UpperRow = this.UpperRow,
                        IsNotConvFontW = this.IsNotConvFontW,
                        IsNotUseIndent = this.IsNotUseIndent,
                        IsRightIndent = this.IsRightIndent,
                    };

                    //Cellを生成
                    ColumnsCount = convertRow.Transform();

                    // Appended only after conversion, so the next iteration sees this row as its
                    // UpperRow.
                    SheetData.AppendChild(Row);
                }
            }

            // シートにデータがないなら、ダミーを作る
            if(P2xSheet.OriginalSheet.getNumberOfRow() == 0)
            {
                // With zero source rows the loop above added nothing; this gives SheetData one
                // placeholder row.
                ProcessBlankSheet();
            }

            WorksheetPart.Worksheet.Append(SheetData);

            //Pdf上での結合セルをxlsxでも適用
            if (PdfMergedCells != null)
            {
                //後から生成した空白行を元に、縦の結合をかける
                DoVerticalMarge();
                // Merges are collected in MergeCells while rows are converted; the element is
                // written, with its Count attribute, only when it holds at least one merge.
                if (MergeCells.ChildElements.Count > 0)
                {
                    MergeCells.Count = (uint)MergeCells.ChildElements.Count;
                    WorksheetPart.Worksheet.Append(MergeCells);
                }
            }
            //ページの余白のセット
            SetMarginAndPaperSize();
            //描画要素をセットする
            for(int i=0; i<P2xSheet.OriginalSheet.getNumberOfFrame(); i++)
            {
                var convert = new ConvertShapes()
                {
                    PdfWorkbook = PdfWorkbook,
                    P2xSheet = P2xSheet,
                    Index = i,
                    WorksheetPart = WorksheetPart,
                };
                // A failure in any frame is printed and rethrown, so later frames are not
                // converted and Transform ends with the exception.
                try
                {
                    var maxRowIndex = convert.Transform();
                    // SheetData indexes are 0-based, so a frame reaching row index 12 on a sheet
                    // with 10 rows causes rows 11 to 13 to be appended.
                    if(maxRowIndex >= SheetData.ChildElements.Count)
                    {
                        AppendWhiteLine(maxRowIndex);
                    }
                }
                catch(Exception e)
                {
                    Console.WriteLine(e.Message);
					throw;
				}
            }
        }

        /// <summary>
        /// シートの基本要素を設定します
        /// </summary>
        private void SetWorksheetInfomation()
        {
            WorksheetPart.Worksheet.AddNamespaceDeclaration("r", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
            WorksheetPart.Worksheet.AddNamespaceDeclaration("mc", "http://schemas.openxmlformats.org/markup-compatibility/2006");

            // Both counts have a floor of 1, so an empty sheet still gets a dimension ending at
            // A1.
            int columnCount = ColumnsCount == 0 ? 1 : ColumnsCount;
            int rowCount = P2xSheet.OriginalSheet.getNumberOfRow() == 0 ? 1 : P2xSheet.OriginalSheet.getNumberOfRow();

            //ページ設定
            SheetProperties sheetProperties = new SheetProperties();
            // FitToPage here is what lets the FitToWidth and FitToHeight values in
            // SetMarginAndPaperSize take effect.
            PageSetupProperties pageSetupProperties = new PageSetupProperties() { FitToPage = true };
            sheetProperties.Append(pageSetupProperties);
            WorksheetPart.Worksheet.Append(sheetProperties);

            //SheetDimension
            string dimensionString = "A1:" + Tools.ColumnNo2Alphabet(columnCount) + Convert.ToString(rowCount);
            SheetDimension sheetDimension = new SheetDimension() { Reference = dimensionString };
            WorksheetPart.Worksheet.Append(sheetDimension);

            //シート上のセル数は事前に取得できないので、詳細データは求めず、デフォルトの設定値を与えておく
            SheetFormatProperties sheetFormatProperties = new SheetFormatProperties()
            {
                DefaultRowHeight = P2XConst.DefaultRowHeight,
                DefaultColumnWidth = P2XConst.DefaultColumnWidth
            };
            WorksheetPart.Worksheet.Append(sheetFormatProperties);

            //Columns
            var columns = WorksheetPart.Worksheet.GetFirstChild<Columns>();
            bool isAppendCols = false;
            if (columns == null)
            {
                columns = new Columns();
                isAppendCols = true;
            }

            //Column
            for (int i = 0; i < ColumnsCount; i++)
            {
                uint cn = (uint)(i + 1);
                // Widths come from P2xSheet per 0-based column and are converted to Excel units by
                // Tools.GetXlsxColumnWidth; with ColumnsCount 0 the Columns element gets no Column
                // children.
                var newWidth = Tools.GetXlsxColumnWidth(P2xSheet.GetColumnWidth(i));
                
                columns.AppendChild(new Column()
                {
                    Min = cn,
                    Max = cn,
                    Width = newWidth,
                    CustomWidth = true,
                });
            }

            if (isAppendCols)
            {
                WorksheetPart.Worksheet.Append(columns);
            }
        }

        /// <summary>
        /// Scales the height by 1.1 and passes it through Tools.AdjustHeightValue; a row at 15
        /// becomes 16.5 before that adjustment. The row must already have a Height, because the
        /// cast needs a value.
        /// </summary>
        private static void AdjustRowHeight(ref Row row)
        {
            //エクセルならではの縦に異常に長いセルが出現しないように、行の高さを調整する
            double height = (double)row.Height;
            height *= 1.1; //調整値
            row.Height = Tools.AdjustHeightValue(height);
        }

        /// <summary>
        /// Sheetを分析し、xlsxとしてエクセルで開いても形が崩れないように、縦方向の結合セルを調整する
        /// </summary>
        private void DoVerticalMarge()
        {
            // Row indexes whose height has already been scaled, so an added row is scaled at most
            // once even if several merges reach it.
            List<int> listTargetRows = new List<int>();

            foreach (var pdfMergedCell in PdfMergedCells)
            {
                // Only merges that span more than one row are handled here; single-row merges are
                // left as they are.
                if (pdfMergedCell.StartRow != pdfMergedCell.EndRow)
                {
                    //pdfMergedCellの描画開始の行取得
                    var row = (Row)SheetData.ChildElements[pdfMergedCell.StartRow];
                    // Compares the start column with the number of cells in the start row, not
                    // with their column letters; merges starting beyond that count are skipped.
                    if(pdfMergedCell.StartColumn < row.ChildElements.Count)
                    {
	                    for (int i = pdfMergedCell.StartRow + 1; i <= pdfMergedCell.EndRow; i++)
	                    {
	                        // Rows past the current end of SheetData are created here. They carry
	                        // only the cells of the merged column range, each styled like the
	                        // matching column of the start row.
	                        if (i >= SheetData.ChildElements.Count)
	                        {
	                            var appendRow = new Row() { RowIndex = (uint)(i + 1) };
	                            appendRow.Spans = new ListValue<StringValue> { InnerText = "1:" + Convert.ToString(ColumnsCount) };
	                            appendRow.CustomHeight = true;
	                            appendRow.Height = P2XConst.DefaultRowHeight;
	
	                            for (int j = pdfMergedCell.StartColumn; j <= pdfMergedCell.EndColumn; j++)
	                            {
	                                Cell addingCell = new Cell();
	                                addingCell.CellReference = Tools.ColumnNo2Alphabet(j + 1) + Convert.ToString((uint)(i + 1));
	                                addingCell.StyleIndex = GetCellStyleId(ref row, j);
	                                appendRow.AppendChild(addingCell);
	                            }
	                            SheetData.AppendChild(appendRow);
	
	                            bool isMatched = true;
	                            for (int k = 0; k < listTargetRows.Count; k++)
	                            {
	                                if (listTargetRows[k] == i)
	                                {
	                                    isMatched = false;
	                                    break;
	                                }
	                            }
	
	                            if (isMatched)
	                            {
	                                AdjustRowHeight(ref appendRow);
	                                listTargetRows.Add(i);
	                            }
	                        }
	                        else
	                        {
	                            // For an existing row, each column in the range either restyles a
	                            // cell that already exists or inserts a new one before the first
	                            // cell with a higher column, keeping cells in ascending column
	                            // order. Example: a row holding B and E with a merge over C to D
	                            // becomes B, C, D, E, because C and D are each inserted before E.
	                            for (int j = pdfMergedCell.StartColumn; j <= pdfMergedCell.EndColumn; j++)
	                            {
	                                Cell addingCell = new Cell();
	                                addingCell.CellReference = Tools.ColumnNo2Alphabet(j + 1) + Convert.ToString((uint)(i + 1));
	                                addingCell.StyleIndex = GetCellStyleId(ref row, j);
	                                bool add = false;
	                                Row nextTargetRow = (Row)SheetData.ChildElements[i];
	                                for (int k = 0; k < nextTargetRow.ChildElements.Count; k++)
	                                {
	                                    Cell compairOriginCell = (Cell)nextTargetRow.ChildElements[k];
	                                    int columnNo = Tools.GetColumnNoFromCellReference(compairOriginCell.CellReference);
	                                    //新たに付与するnextTargetRow.ChildElements.Countセルが、実は既に存在している可能性がある
	                                    if (j == columnNo - 1)
	                                    {
	                                        add = true;
	                                        //セルが見つかったら、添え字だけセットして終了
	                                        compairOriginCell.StyleIndex = addingCell.StyleIndex;
	                                        break;
	                                    }
	                                    else if (j < columnNo - 1)
	                                    {
	                                        //付与しようとしているセルのインデックスよりも、見つけたセルのほうが大きい場合
	                                        //新しいセルを付与して脱出する
	                                        add = true;
	                                        nextTargetRow.InsertBefore(addingCell, compairOriginCell);
	                                        break;
	                                    }
	                                }
	
	                                // No cell in the row has a column at or beyond j, so the new
	                                // cell goes at the end, which keeps the order.
	                                if (!add)
	                                {
	                                    nextTargetRow.AppendChild(addingCell);
	                                }
	                            }
	                        }
	                    }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the StyleIndex of the cell in the given 0-based column of the row, or 0, the
        /// default style, when that cell has no StyleIndex or is absent. The scan stops at the
        /// first cell past the column, so the row's cells must be in ascending column order.
        /// </summary>
        private uint GetCellStyleId(ref Row row,int columnId)
        {
            uint result = 0;
            foreach (Cell cell in row.ChildElements)
            {
                int thisCell = Tools.GetColumnNoFromCellReference(cell.CellReference);
                if (columnId == thisCell - 1)
                {
                    //同じだった場合、fontId,backgroundId,threedId,underlineIdは求めなくてよい
                    if (cell.StyleIndex != null)
                    {
                        result = cell.StyleIndex.Value;
                        break;
                    }
                    else
                    {
                        //StyleIndexを持っていない場合、たまたまSenderColの番号と同じセルだったが、枠線以外の属性がないだけだった
                        //このケースでは、fontId,backgroundId,threedId,underlineIdは求めなければいけない
                        break;
                    }
                }
                else if (columnId <= thisCell - 1)
                {
                    //今追加しようとしているセレクタを、さっき見つけたセルのインデックス番目に追加する予定が
                    //そのインデックスに既に存在している場合
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// 指定した行までに空白のセルを追加します。
        /// </summary>
        /// <param name="maxRowIndex">最後に印字する行のインデックス</param>
        private void AppendWhiteLine(int maxRowIndex)
        {
            // Adds rows from the current row count up to and including maxRowIndex. Each one holds
            // a single A cell with style 0 and the default height, and it relies on the count
            // equalling the next 0-based row index.
            for(int row=SheetData.ChildElements.Count; row<=maxRowIndex; row++)
            {
                Cell cell = new Cell();
                cell.CellReference = "A" + Convert.ToString((uint)(row + 1));
                cell.StyleIndex = 0;
                Row addingRow = new Row()
                {
                    RowIndex = (uint)(row + 1),
                    Spans = new ListValue<StringValue> { InnerText = "1:1"},
                    CustomHeight = true,
                    Height = P2XConst.DefaultRowHeight
                };
                addingRow.Append(cell);
                SheetData.Append(addingRow);
            }
        }
        /// <summary>
        /// シートの値を調整します
        /// </summary>
        private void SetMarginAndPaperSize()
        {
            var pdfSheet = P2xSheet.OriginalSheet;
            
            // Margins are converted to inches, the unit SpreadsheetML page margins use. The left
            // margin comes from P2xSheet and the others from the source sheet; header and footer
            // margins are set to zero.
            PageMargins pageMargin = new PageMargins()
            {
                Left = Tools.AdjustDouble(UnitUtils.GetAsInch(P2xSheet.GetMarginL())),
                Right = Tools.AdjustDouble(UnitUtils.GetAsInch(pdfSheet.getMargin().getR())),
                Top = Tools.AdjustDouble(UnitUtils.GetAsInch(pdfSheet.getMargin().getT())),
                Bottom = Tools.AdjustDouble(UnitUtils.GetAsInch(pdfSheet.getMargin().getB())),
                Header = 0,
                Footer = 0,
            };
            WorksheetPart.Worksheet.Append(pageMargin);

            // The shorter side is always used as the paper width, so the paper size check is the
            // same for both orientations.
            bool isLandscape = (pdfSheet.getHeight() < pdfSheet.getWidth());
            double paperWidth = isLandscape ? pdfSheet.getHeight() : pdfSheet.getWidth();

            var columns = WorksheetPart.Worksheet.GetFirstChild<Columns>();
            double contentsWidth = 0;
            for (int i = 0; i < columns.ChildElements.Count; i++)
            {
                var column = (Column)columns.ChildElements[i];
                // Column widths are in Excel character units. WidthUnit and the extra 1.14 turn
                // them into the same unit as the sheet size and margins. Changing either factor
                // moves every computed scale.
                contentsWidth += column.Width * P2XConst.WidthUnit;
            }
            // Sum of every column width converted to page units, for example three columns adding
            // up to 300 units give 342 after the 1.14 factor.
            contentsWidth *= 1.14;

            double xlsxWidth = 0;
            double xlsxHeight = 0;
            // GetPaperSize fills xlsxWidth and xlsxHeight with the chosen paper's dimensions in
            // the detected orientation.
            var paperSize = GetPaperSize(paperWidth, isLandscape, ref xlsxWidth, ref xlsxHeight);

            // Scale is computed from the paper width and the content width; FitToWidth and
            // FitToHeight of 1 ask for the whole sheet on one page.
            PageSetup pageSetup = new PageSetup()
            {
                Orientation = isLandscape ? OrientationValues.Landscape : OrientationValues.Portrait,
                PaperSize = paperSize,
                Scale = CalcScale(xlsxWidth, xlsxHeight, contentsWidth),
                FitToHeight = 1,
                FitToWidth = 1
            };
            WorksheetPart.Worksheet.Append(pageSetup);
        }

        /// <summary>
        /// Matches the short side against A5, B5, A4, B4, A3 and A2 in that order, accepting
        /// anything within 2 units of a size; the first match wins. A short side within 2 of
        /// WidthA4 returns SizeA4, with width and height swapped when landscape so that newWidth is
        /// the long side.
        /// </summary>
        private static uint GetPaperSize(double paperWidth, bool isLandscape, ref double newWidth, ref double newHeight)
        {
            //A5
            const double differences = 2d;
            if (paperWidth >= P2XConst.WidthA5-differences && paperWidth <= P2XConst.WidthA5+differences)
            {
                if (isLandscape)
                {
                    newWidth = P2XConst.HeightA5;
                    newHeight = P2XConst.WidthA5;
                }
                else
                {
                    newWidth = P2XConst.WidthA5;
                    newHeight = P2XConst.HeightA5;
                }
                return P2XConst.SizeA5;
            }
            else if (paperWidth >= P2XConst.WidthB5-differences && paperWidth <= P2XConst.WidthB5+differences)
            {
                if (isLandscape)
                {
                    newWidth = P2XConst.HeightB5;
                    newHeight = P2XConst.WidthB5;
                }
                else
                {
                    newWidth = P2XConst.WidthB5;
                    newHeight = P2XConst.HeightB5;
                }
                return P2XConst.SizeB5;
            }
            else if (paperWidth >= P2XConst.WidthA4-differences && paperWidth <= P2XConst.WidthA4+differences)
            {
                if (isLandscape)
                {
                    newWidth = P2XConst.HeightA4;
                    newHeight = P2XConst.WidthA4;
                }
                else
                {
                    newWidth = P2XConst.WidthA4;
                    newHeight = P2XConst.HeightA4;
                }
                return P2XConst.SizeA4;
            }
            else if (paperWidth >= P2XConst.WidthB4-differences && paperWidth <= P2XConst.WidthB4+differences)
            {
                if (isLandscape)
                {
                    newWidth = P2XConst.HeightB4;
                    newHeight = P2XConst.WidthB4;
                }
                else
                {
                    newWidth = P2XConst.WidthB4;
                    newHeight = P2XConst.HeightB4;
                }
                return P2XConst.SizeB4;
            }
            else if (paperWidth >= P2XConst.WidthA3-differences && paperWidth <= P2XConst.WidthA3+differences)
            {
                if (isLandscape)
                {
                    newWidth = P2XConst.HeightA3;
                    newHeight = P2XConst.WidthA3;
                }
                else
                {
                    newWidth = P2XConst.WidthA3;
                    newHeight = P2XConst.HeightA3;
                }
                return P2XConst.SizeA3;
            }
            else if (paperWidth >= P2XConst.WidthA2-differences && paperWidth <= P2XConst.WidthA2+differences)
            {
                if (isLandscape)
                {
                    newWidth = P2XConst.HeightA2;
                    newHeight = P2XConst.WidthA2;
                }
                else
                {
                    newWidth = P2XConst.WidthA2;
                    newHeight = P2XConst.HeightA2;
                }
                return P2XConst.SizeA2;
            }
            else
            {
                //本来はA1があるけど、会議資料、予約表広告チラシなどのために使用しているのでA2止まり
                if (isLandscape)
                {
                    newWidth = P2XConst.HeightA2;
                    newHeight = P2XConst.WidthA2;
                }
                else
                {
                    newWidth = P2XConst.WidthA2;
                    newHeight = P2XConst.HeightA2;
                }
                return P2XConst.SizeA2;
            }
        }

        /// <summary>
        /// シートがblankの場合、標準形式でExcelが開けるようにサンプルセルを付与します
        /// </summary>
        private void ProcessBlankSheet()
        {
            // The placeholder is an empty A1 cell with style 0 in a row of default height, so the
            // sheet has one valid row.
            Row row = new Row() { RowIndex = 1 };
            row.Spans = new ListValue<StringValue> { InnerText = "1:1" };
            row.CustomHeight = true;
            row.Height = P2XConst.DefaultRowHeight;
            Cell cell = new Cell();
            cell.CellReference = "A1";
            cell.StyleIndex = 0;
            row.AppendChild(cell);

            SheetData.AppendChild(row);
        }

        /// <summary>
        /// Receives the chosen paper width and adds the left and right margins to the content
        /// width, then gives the ratio as a whole percent, truncated and capped at 100. Paper width
        /// 500 against a document width of 625 gives 80; a document width of 400 would give 125,
        /// which becomes 100.
        /// </summary>
        private uint CalcScale(double paperWidth, double newHeight, double contentsWidth)
        {
            var pdfSheet = P2xSheet.OriginalSheet;
            double documentWidth = contentsWidth + P2xSheet.GetMarginL() + pdfSheet.getMargin().getR();
            uint result = (uint)((paperWidth / documentWidth) * 100);
            
            return result < 100 ? result : 100;
        }

    }
}
