/*
 * Converts one source cell into an OpenXML spreadsheet Cell by setting its value, choosing or
 * creating a cell format, and widening the column when the text needs more room. Transform reads
 * the cell's style and branches on the data type string. Number and currency cells join the
 * characters of all runs and parse them as a double. Text cells build a rich text with padded
 * spaces and line breaks, which ConvertTextString turns into the cell value. General cells only
 * get a style. The font, fill, border, number format and cell format dictionaries are supplied by
 * the caller and grow as cells are converted, so identical formats are shared; a hash built from
 * style id, font id, indent and number format decides whether a new CellFormat is appended.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using String = System.String;

namespace Pdf2XlsxConverter
{
    public class ConvertCell
    {
        public GALBEVANWorkbook PdfWorkbook { get; set; }
        public BraviNix.EvsanoCell PdfCell { set; get; }
        /// <summary>
        /// Starting value of the height that Transform returns (set by CommonInit), so the result
        /// is never below it.
        /// </summary>
        public Double RowHeight { set; get; }
        /// <summary>
        /// Left x coordinate of the cell that run positions are measured from when computing
        /// indents and leading spaces.
        /// </summary>
        public Double CellStart { set; get; }
        /// <summary>
        /// Only passed on to ConvertCellStyle.
        /// </summary>
        public bool IsVerticalMerged { get; set; }
        public WorkbookPart WorkbookPart { get; set; }
        public WorksheetPart WorksheetPart { get; set; }
        /// <summary>
        /// Keyed by the hash of a GALBEVANFont; GetConvertFont both looks fonts up here and adds
        /// new ones.
        /// </summary>
        public Dictionary<Int32, ConvertFont> FontDictionary { get; set; }
        public Dictionary<Int32, ExpansionFill> FillDictionary { get; set; }
        public Dictionary<Int32, ExpansionBorder> BordersDictionary { get; set; }
        public Dictionary<Int32, ExpansionNumberFormat> NumberFormatDictionary { get; set; }
        /// <summary>
        /// Keyed by the value of CalcHashCode; MakeCellFormat fills an entry, and SetNewCellStyle
        /// and SetCellStyle read it back.
        /// </summary>
        public Dictionary<Int32, ExpansionCellFormat> CellFormatDictionary { get; set; }
        public Cell Cell { set; get; }
        public SharedStringTable SharedStringTable { set; get; }
        /// <summary>
        /// When true, a run's width is taken from its rectangle instead of being measured with
        /// GetTextExtent.
        /// </summary>
        public Boolean IsNotConvFontW { set; get; }
        /// <summary>
        /// When true, CalcIndent returns 0, the indent is left out of the style hash, and no
        /// leading spaces are padded at line starts.
        /// </summary>
        public Boolean IsNotUseIndent { set; get; }
        /// <summary>
        /// Only consulted for right-aligned number and currency cells; when false their indent
        /// stays 0.
        /// </summary>
        public Boolean IsRightIndent { set; get; }

        /// <summary>
        /// Cleared by CalcIndent when line start positions differ too much; TransformText then pads
        /// leading spaces instead of using an Excel indent.
        /// </summary>
        private bool CanUseIndent = true;
        private String PdfCellStyleID { set; get; }
        private BraviNix.EvsanoStyleCell PdfCellStyle { set; get; }
        private BraviNix.EvsanoRun PdfRun { set; get; }
        private BraviNix.EvsanoStyleRun PdfRunStyle { set; get; }
        private GALBEVANRichText PdfRichText { set; get; }
        /// <summary>
        /// Index into Stylesheet.Fonts of the most recently converted font; every GetConvertFont
        /// call overwrites it as a side effect.
        /// </summary>
        private Int32 FontId { set; get; }
        /// <summary>
        /// -1 means no font has been seen yet for this cell; the first font id found is used in the
        /// style hash.
        /// </summary>
        private Int32 FirstFontId { set; get; }
        /// <summary>
        /// Divisor that turns a point distance into indent units; CommonInit sets it to 11.
        /// </summary>
        private Double FontSizeOfCell { set; get; }
        private Int32 HashCode { set; get; }
        private Boolean UseNumberFormat { set; get; }      
        private UInt32Value NumberFormat { set; get; }
        private Boolean IsAlignReset { set; get; }
        private Double Indent { set; get; }
        private Double ActualHeight { set; get; }
        /// <summary>
        /// Running width of the current line; MaxTextsWidth keeps the widest finished line.
        /// </summary>
        private Double TextsWidth { set; get; }
        /// <summary>
        /// Set true before the run loop and false after the first styled run, so AddCRs runs at
        /// most once per text cell.
        /// </summary>
        private Boolean NeedCR { set; get; }
        private Double CurrentTop { set; get; }
        private Double CurrentBottom { set; get; }
        /// <summary>
        /// Bottom of the previous run; it starts at the cell's top so the first gap is measured
        /// from the cell edge.
        /// </summary>
        private Double BeforeBottom { set; get; }
        private Double MaxTextsWidth { set; get; }
        private Boolean IsMultiLine { set; get; }
        private Boolean BeforeIsCR { set; get; }

        public ConvertCell() { }

        /// <summary>
        /// Loads the cell style, falling back to an empty style when none is found, then converts
        /// by data type. Returns ActualHeight, which starts at RowHeight and only grows.
        /// </summary>
        public Double Transform()
        {
            PdfCellStyleID = PdfCell.getSid();
            PdfCellStyle = PdfWorkbook.FindCellStyle(PdfCellStyleID);
            if (PdfCellStyle == null)
            {
                PdfCellStyle = new BraviNix.EvsanoStyleCell();
            }

            switch (PdfCell.getDataType())
            {
                case "currency":
                case "no":
                    TransformNoAndCurrency();
                    break;
                case "text":
                    // Text cells are typed SharedString, so the value written by TransformText is
                    // read as an index into the shared string table.
                    Cell.DataType = GetCellValues(PdfCell);
                    TransformText();
                    break;
                case "general":
                    TransformGeneral();
                    break;
                default:
                    // Any data type other than the four listed stops the conversion with an
                    // exception.
                    throw new Exception("pdf2xlsx.error.unknown_cell_type");
            }
            return ActualHeight;
        }

        /// <summary>
        /// Maps data type strings to OpenXML value types; only the text case is called from this
        /// code.
        /// </summary>
        private CellValues GetCellValues(BraviNix.EvsanoCell pdfCell)
        {
            switch (pdfCell.getDataType())
            {
                case "no":
                    return CellValues.Number;
                case "currency":
                    return CellValues.Number;
                case "text":
                    return CellValues.SharedString;
                case "general":
                    return CellValues.String;
                default:
                    return CellValues.String;
            }
        }

        /// <summary>
        /// セル内の文字から数値やPercentを取り出し
        /// CellValueに設定する
        /// 数字の間にスペースが入っているもまとめと一つにまとめて送り出す
        /// </summary>
        private void TransformNoAndCurrency()
        {
            // Resets indent, font ids, height and width, because an instance may carry values from
            // an earlier call.
            CommonInit();

            int nRun = PdfCell.getNumberOfRun();
            // The text spans from the left edge of the first run to the right edge of the last
            // run; both are used for the indent and width below.
            float textL = PdfCell.getRun(0).getRect().getL();
            float textR = PdfCell.getRun(nRun - 1).getRect().getR();

            //フォントを変換しながら、大きさベースでインデントを計算
            //大きさベスで計算するとフォント変換後に微妙にずれてくる
            for (int i = 0; i < nRun; i++)
            {
                // Each run's font is converted (and added to the stylesheet if new), which also
                // sets FontId for the lookup a few lines down.
                PdfRun = PdfCell.getRun(i);
                PdfRunStyle = PdfWorkbook.FindRunStyle(PdfRun.getSid());

                ConvertFont fontConvert = GetConvertFont(false, "", 0);
                SetTextWidth(fontConvert.PdfFont);
                //フォント
                Font nfont = (Font)WorkbookPart.WorkbookStylesPart.Stylesheet.Fonts.ChildElements[FontId];

                // The row keeps the larger of the row height and the largest run's font size.
                if (nfont.FontSize.Val > ActualHeight)
                {
                    ActualHeight = nfont.FontSize.Val;
                }

                //セルのFontIdが未設定ならページを設定(インデント計算用)
                if (FirstFontId < 0)
                {
                    // The first run's font becomes the cell's font for the hash, and its size
                    // becomes the indent divisor.
                    FirstFontId = FontId;
                    FontSizeOfCell = nfont.FontSize.Val;
                }
            }

            //数値変換
            String str = PdfCell.getRun(0).getFormatString();
            ConvertDataFormat convertDataFormat = new ConvertDataFormat()
            {
                Formatstring = str,
                WorkbookPart = WorkbookPart,
                NumberFormatDictionary = NumberFormatDictionary
            };

            // Set before the hash is computed so the number format id becomes part of the key.
            UseNumberFormat = true;
            NumberFormat = convertDataFormat.Transform();

            //Cell hash
            if (FirstFontId > 0)
            {
                // Preliminary hash; a first font id of 0 or less falls back to the default font
                // id.
                HashCode = CalcHashCode(FirstFontId);
            }
            else
            {
                HashCode = CalcHashCode(P2XConst.DefaultFontId);
            }

            //文字数が0だと日付で00000と出力されるのを防ぐ
            if (FirstFontId > 0 || str.Length > 0)
            {
                //右寄せは整列方法がなくなるので、(セルの右端-データ最後の文字の右端)が、インデントの必要な場所になる
                //左寄せは(データの最初の文字の左端-セルの左端)がインデント必要な場所
                float cellRight = PdfCell.getRect().getR();
                // Right-aligned numbers get an indent equal to the gap at the right edge; for
                // example cellRight 100, textR 78 and a font size of 11 give an indent of 2.
                if (PdfCellStyle.getAlign().Equals("right") && textR < cellRight)
                {
                    //パーセントには右インデントを入れない
                    if (IsRightIndent)
                    {
                        Indent = (cellRight - textR) / FontSizeOfCell;
                    }
                    else
                    {
                        Indent = 0;
                    }
                }
                // Left-aligned numbers indent by the gap at the left edge; textL 122 with
                // CellStart 100 and size 11 gives 2.
                if (PdfCellStyle.getAlign().Equals("left") && textL > CellStart)
                {
                    Indent = (textL - CellStart) / FontSizeOfCell;
                }

                //最終HashCode
                HashCode = CalcHashCode(FirstFontId);

                // An unseen key builds a new CellFormat and appends it to the stylesheet; a known
                // key reuses the stored style index.
                if ((CellFormatDictionary.Count == 0) || (!CellFormatDictionary.ContainsKey(HashCode)))
                {
                    MakeCellFormat();
                    SetNewCellStyle();
                }
                else
                {
                    SetCellStyle();
                }

                // Adds both blank margins to the text width: (cell right - last run right) +
                // (first run left - cell left). A cell from 10 to 110 holding text from 20 to 90
                // adds 20 + 10 = 30.
                Double width;
                Double left = PdfCell.getRect().getR();
                Double right = PdfCell.getRun(nRun - 1).getRect().getR();

                width = left - right;
                left = textL - PdfCell.getRect().getL();
                width += left;
                TextsWidth += width;
            }

            //Cell Value
            System.Text.StringBuilder numstr = new System.Text.StringBuilder("");
            // The value is built from the characters of every run, so digits split across runs are
            // rejoined.
            for (int i = 0; i < PdfCell.getNumberOfRun(); i++)
            {
                numstr.Append(PdfCell.getRun(i).getCharacters());
            }

            Boolean existBracket = false;
            // Strips spaces, commas, percent signs, brackets, backslashes, dollar signs and
            // character 0xA5, and reports whether any bracket was seen.
            String xlnumstr = DeleateCommaPercent(numstr.ToString(), ref existBracket);

            if (".".Equals(xlnumstr))
            {
                xlnumstr = "0.0";
            }

            if ("".Equals(xlnumstr))
            {
                xlnumstr = "0.0";
            }

            // Brackets mark a negative amount: "(1,234)" becomes "-1234".
            if (existBracket)
            {
                xlnumstr = "-" + xlnumstr;
            }

            // Percent formats store the fraction, so "12.5%" is written as 0.125; invariant
            // culture keeps '.' as the decimal point both when parsing and when writing.
            Cell.CellValue = new CellValue(
                IsPercent(str)
                    ? Convert.ToString(Convert.ToDouble(xlnumstr, CultureInfo.InvariantCulture) / 100, CultureInfo.InvariantCulture)
                    : Convert.ToString(Convert.ToDouble(xlnumstr, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture)
            );

            CorrectColumnWidth(TextsWidth);
        }

        private void TransformText()
        {
            CommonInit();

            // Per-cell text state is reset here, because CalcIndent and the run loop below both
            // change it.
            CanUseIndent = true;
            IsMultiLine = false;
            MaxTextsWidth = 0;
            IsAlignReset = false;

            //インデントと整列で右寄せの場合位置合わせの両方はできない
            //複数行チェック(左右寄せの場合のみ)　整列できなくなるのでIndentも設定できない
            if (PdfCellStyle.getAlign().Equals("left") || PdfCellStyle.getAlign().Equals("right"))
            {
                // For top-aligned cells, a positive top from CheckLineTop(0) marks the cell as
                // multi-line.
                if (PdfCellStyle.getVerticalAlign().Equals("t"))
                {
                    if (CheckLineTop(0) > 0)
                    {
                        IsMultiLine = true;
                    }
                }

                // CalcIndent may also set IsMultiLine and clear CanUseIndent. IsAlignReset is
                // passed on to ConvertCellStyle.
                Indent = CalcIndent();
                IsAlignReset = true;
            }

            PdfRichText = new GALBEVANRichText();

            NeedCR = true;
            BeforeBottom = PdfCell.getRect().getT();

            int nRun = PdfCell.getNumberOfRun();
            for (int i = 0; i < nRun; i++)
            {
                // Runs are visited in order; the bottom edge is kept so the next run can measure
                // its gap from it.
                PdfRun = PdfCell.getRun(i);
                Single b = PdfRun.getRect().getB();

                //XMLにあるStyleを個々のRunのLayoutStyleに転送する
                PdfRunStyle = PdfWorkbook.FindRunStyle(PdfRun.getSid());

                // Runs with no style found add nothing, not even spaces or height.
                if (PdfRunStyle != null)
                {
                    if (IsMultiLine)
                    {
                        // Only for the first styled run of a multi-line cell: inserts blank lines
                        // for the gap between the cell top and the first line.
                        if (NeedCR)
                        {
                            CurrentTop = CheckLineTop(i);
                            CurrentBottom = PdfCell.getRun(i).getRect().getB();

                            //次の上部に行かないといけないならCRを入れる
                            AddCRs();

                            //１行の文字長さで最大長をチェックしておく
                            if (MaxTextsWidth < TextsWidth)
                            {
                                MaxTextsWidth = TextsWidth;
                            }

                            TextsWidth = 0;
                        }
                    }
                    //行頭のスペースに対応　UseIndentにチェックがはいっていたらExcelのインデントを使うので行頭対応は行わない
                    //最初のブロック以外ではPadingWhiteSpaceToNextRunと行頭のスペース処理が連続するので整合をみて処理する必要がある
                    Boolean useRunStart = false;
                    // Leading spaces are padded only when indents are allowed by the setting but
                    // CalcIndent found line starts too uneven for one Excel indent.
                    if ((!IsNotUseIndent) && (!CanUseIndent))
                    {
                        useRunStart = PadingWhiteSpaceToStart(i);
                    }

                    CurrentTop = CheckLineTop(i);
                    CurrentBottom = b;

                    if (PdfRun.getCharacters().Length > 0)
                    {

                        // A run of exactly " \n" with operation number -1 is a forced line break.
                        // It becomes a newline, closes the current line's width, and skips the
                        // padding and height steps.
                        if (PdfRun.getCharacters().CompareTo(" \n") == 0 && PdfRun.getOpeNo() == -1)
                        {

                            AddCR();

                            if (MaxTextsWidth < TextsWidth)
                            {
                                MaxTextsWidth = TextsWidth;
                            }

                            TextsWidth = 0;
                            BeforeBottom = b;

                            BeforeIsCR = true;
                            continue;
                        }

                        BeforeIsCR = false;

                        // Converts the run's own font; the first one sets the indent divisor from
                        // its converted size.
                        ConvertFont fontConvert = GetConvertFont(false, "", 0);

                        //セルのFontIdが未設定ならページを設定(インデント計算用)
                        if (FirstFontId < 0)
                        {
                            FirstFontId = FontId;
                            FontSizeOfCell = fontConvert.FontSize;
                        }

                        SetTextWidth(fontConvert.PdfFont);

                        AddRunCharactorToRichText();
                    }

                    //セル処理中の最後に文字が残ってしまい，次のセルの先頭に変えにのってしまっていた。
                    BeforeBottom = b;

                    // Resolves FontId back to this run's font, which matters when the run was
                    // empty and FontId still points at a space or newline font added earlier.
                    if (FontId != P2XConst.DefaultFontId)
                    {
                        GetConvertFont(false, "", 0);
                    }

                    string val = PdfRun.getCharacters();

                    //「次の文字がスペースでない」かつ「一文字以上」かつ「現在が最終文字以外」
                    //「インデントが入らない」かつ「０文字の位置」かつ「一文字以上」かつ「現在が最終文字以外」かつ「値の最後の文字がスペースでない」
                    if ((!useRunStart && (i >= 0 && i < nRun - 1))
                        || (IsNotUseIndent && i == 0 && (i < nRun - 1) && (val.Length > 0 && val.Substring(val.Length - 1, 1) != " ")))
                    {
                        BraviNix.EvsanoRun nextPdfRun = PdfCell.getRun(i + 1);

                        //次の文字がスペースでなく、改行コードでないなら
                        if (nextPdfRun.getCharacters().CompareTo(" ") != 0)
                        {
                            if (!nextPdfRun.getCharacters().Contains("\n"))
                            {
                                PadingWhiteSpaceToNextRun(nextPdfRun);
                            }
                        }
                    }

                    //実際に使った高さ取得のためにFontを取得
                    Font fontOfCell = (Font)WorkbookPart.WorkbookStylesPart.Stylesheet.Fonts.ChildElements[FontId];
                    double textActualH = AdjustRowHeight(fontOfCell.FontSize.Val, RowHeight);
                    ActualHeight = Math.Max(ActualHeight, textActualH);

                    NeedCR = false;
                }
            }

            // ConvertTextString writes the rich text into the shared string table and returns the
            // number stored as the cell value.
            int nLen = new ConvertTextString {
                PdfRichText   = PdfRichText,
                WorkbookPart  = WorkbookPart,
                SharedStringTable = SharedStringTable
            }.Transform();

            Cell.CellValue = new CellValue(nLen.ToString());

            // 文字の出力で見た出力太さよりもxmlで計算した時の表の大きさの方が大きくなってしまう
            //文字の印字最後が右インデント最後部になった箇所でインデントを補正
            if ((!IsAlignReset) && (PdfCellStyle.getAlign().Equals("right")))
            {
                //表のセルにインデントがあり，データが右隅より小さくなってしまう時はインデントをセットする
                if (PdfCell.getRun(nRun - 1).getRect().getR() < PdfCell.getRect().getR())
                {
                    Indent = (PdfCell.getRect().getR() - PdfCell.getRun(nRun - 1).getRect().getR()) / FontSizeOfCell;
                }
            }

            // Cell hash
            if (FirstFontId > 0)
            {
                HashCode = CalcHashCode(FirstFontId);
            }
            else
            {
                HashCode = CalcHashCode(P2XConst.DefaultFontId);
            }

            if ((CellFormatDictionary.Count == 0) || (!CellFormatDictionary.ContainsKey(HashCode)))
            {
                // Text formats carry no number format.
                UseNumberFormat = false;
                MakeCellFormat();
                SetNewCellStyle();
            }
            else
            {
                SetCellStyle();
            }

            //複数行は改行が入るため元の幅を小さく見積もってしまうため、補正する
            if (MaxTextsWidth < TextsWidth)
            {
                MaxTextsWidth = TextsWidth;
            }
            CorrectColumnWidth(MaxTextsWidth); // セルの幅が入力した文字数より大きい場合は指定する
        }

        /// <summary>
        /// Adds the width of the current run to TextsWidth, either from its rectangle or measured
        /// with the converted font at the run's size.
        /// </summary>
        private void SetTextWidth(GALBEVANFont pdfFont)
        {
            if (IsNotConvFontW)
            {
                //フォント幅変換はしないが、文章としては整合するようRun間のスペース調整はする
                BraviNix.EvsanoRect rect = PdfRun.getRect();

                double le = rect.getL();
                double he = rect.getR();
                float alphaFontWidth = (float)Math.Abs(he - le); //XMLで指定された文字幅で行うと少なかったので、戻す
                TextsWidth += alphaFontWidth;
            }
            else
            {
                TextsWidth += pdfFont.GetTextExtent(PdfRun.getCharacters(), PdfRunStyle.getFont().getSize()); //CondFontwが実装されないとだめなパターンあり((6.5)=>(6.35)みたいな文)
            }
        }

        /// <summary>
        /// Returns the largest of the row height, the font size and the run rectangle's height; for
        /// example height 15, font 11 and a rectangle from 12 to 30 give 18.
        /// </summary>
        private double AdjustRowHeight(double fontSize, double height)
        {
            double actualHeight = height;
            // フォントサイズの方が大きかったらそちらを採用
            if (fontSize > height)
            {
                actualHeight = fontSize;
            }

            // XMLのRectを見て大きい場所を使う（XMLで実際のデータ-字下が含まれている高さのため、フォントサイズが小さい方が差があることがあるから）
            BraviNix.EvsanoRect rect = PdfRun.getRect();
            if ((rect.getB() - rect.getT()) > actualHeight)
            {
                actualHeight = rect.getB() - rect.getT();
            }

            return actualHeight;
        }

        //セルの左端からのデータが始まるまでの距離を取得します。
        private double CalcIndent()
        {
            // Collects the left x of every line start. A run begins a new line when it is not a
            // break run and starts more than a space width left of the previous line's right edge,
            // or when it starts at or below the previous bottom.
            System.Collections.Generic.List<double> indents = new System.Collections.Generic.List<double>();

            double right = 0;
            double bottom = 0;
            for (int i = 0; i < PdfCell.getNumberOfRun(); i++)
            {
                BraviNix.EvsanoRun run = PdfCell.getRun(i);
                BraviNix.EvsanoRect rect = run.getRect();

                if (i == 0)
                {
                    indents.Add(rect.getL());

                    right = rect.getR();
                    bottom = rect.getB();
                }
                else
                {
                    if ((run.getCharacters().CompareTo(" \n") != 0 && rect.getL() < right - P2XConst.DefaultSpaceWidth) || bottom <= rect.getT())
                    {
                        right = rect.getR();
                        bottom = rect.getB();
                        indents.Add(rect.getL());
                        // Two or more line starts also mark the cell as multi-line.
                        IsMultiLine = true;
                    }
                }
            }

            double indent = 0;
            if (indents.Count >= 2)
            {
                for (int i = 0; i < indents.Count - 1; i++)
                {
                    // If two neighbouring line starts differ by more than DefaultFontSize, one
                    // Excel indent cannot match them all.
                    if (Math.Abs(indents[i + 1] - indents[i]) > P2XConst.DefaultFontSize)
                    {
                        CanUseIndent = false;
                    }
                }
            }

            // The indent is the average line start minus CellStart, divided by FontSizeOfCell,
            // which is still 11 here because runs are read later. Starts 30 and 32 with CellStart
            // 20 give (31 - 20) / 11 = 1.
            if ((!IsNotUseIndent) && CanUseIndent)
            {
                double sum = 0.0;
                for (int i = 0; i < indents.Count; i++)
                {
                    sum += indents[i];
                }

                double average = 0.0;
                if (indents.Count != 0)
                {
                    average = sum / indents.Count;
                }

                if (average > CellStart)
                {
                    indent = average - CellStart;
                }

                return (indent / FontSizeOfCell);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Fills the vertical gap between the previous bottom and the current top with newlines.
        /// Each full DefaultFontSize of gap adds one newline of DefaultCrSize. A leftover above
        /// MinCRInsertSize adds one more newline sized to the leftover. For example, a gap of 2.5 ×
        /// DefaultFontSize gives two full newlines plus one of 0.5 × DefaultFontSize. The leftover
        /// is only computed when the gap exceeds DefaultFontSize.
        /// </summary>
        private void AddCRs()
        {
            if (CurrentTop != 0f && BeforeBottom < CurrentTop && BeforeBottom < CurrentBottom)
            {
                //2024/12/28 リーフなし用対応
                double linesHeight = CurrentTop - BeforeBottom;

                //改行に出会ったら、直前の印字Block終端から前方にCRを印字する内容をCRに積む
                if (linesHeight > P2XConst.MinCRInsertSize)
                {
                    double fontSize = 0;
                    if (linesHeight > P2XConst.DefaultFontSize)
                    {
                        int nCRs = (int)(linesHeight / P2XConst.DefaultFontSize);
                        fontSize = linesHeight - nCRs * P2XConst.DefaultFontSize;
                        for (int i = 0; i < nCRs; i++)
                        {
                            OneCR(P2XConst.DefaultCrSize);
                        }
                    }
                    if (fontSize > P2XConst.MinCRInsertSize)
                    {
                        OneCR(fontSize);
                    }
                }
            }
        }

        /// <summary>
        /// リーフの先頭を文字Blockを揃えながらスペースを印字する処理
        /// </summary>
        /// <param name="runId">at the head of Leaf</param>
        /// <returns></returns>
        private bool PadingWhiteSpaceToStart(int runId)
        {
            Boolean usePading = false;

            //PdfCell内のRunが0から始まる内容だけ行頭スペース補正行う
            if (runId == 0 || BeforeIsCR)
            {
                BraviNix.EvsanoRect rect = PdfRun.getRect();

                //行頭部で行の長さを測って元に戻す。ちょっと無理くり(この範囲だけインデントを見ないで行っているから)
                if (MaxTextsWidth < TextsWidth)
                {
                    MaxTextsWidth = TextsWidth;
                }

                TextsWidth = 0;

                //セルの左端から開始でないと
                if (rect.getL() > CellStart)
                {

                    GetConvertFont(true, " ", 8);

                    //行頭時のインデント対応
                    if (FirstFontId < 0)
                    {
                        FirstFontId = FontId;
                    }

                    int spaces = (int)((rect.getL() - CellStart) / P2XConst.DefaultSpaceWidth);
                    //セルの指定がずれていると表示されているものと数が合わない

                    if (spaces > 1)
                    {
                        spaces--;
                        TextsWidth += spaces * P2XConst.DefaultSpaceWidth;
                        for (int w = 0; w < spaces; w++)
                        {
                            PdfRichText.SetFontIndex(PdfRichText.String.Length, FontId);
                            PdfRichText.Addstring(" ");
                        }

                        usePading = true;
                    }
                }
            }

            return usePading;
        }

        /// <summary>
        /// True for characters from 0x21 up to 0x24F, which excludes the space and control
        /// characters.
        /// </summary>
        private bool IsLatenNotSpace(char c)
        {
            if ((' ' < c) && (c < 0x250)) //LATINA(Baisic～Extendes-A) except space
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// リーフの間のスペースを印字する処理
        /// </summary>
        /// <param name="nextPdfRun">at the head of Leaf</param>
        private void PadingWhiteSpaceToNextRun(BraviNix.EvsanoRun nextPdfRun)
        {
            double fontSize = P2XConst.DefaultFontSize;

            {
                Font font = (Font)WorkbookPart.WorkbookStylesPart.Stylesheet.Fonts.ChildElements[FontId];

                if (font != null)
                {
                    fontSize = font.FontSize.Val;
                }
            }

            double fontSpace = nextPdfRun.getRect().getL() - PdfRun.getRect().getR();

            string strPdfRun = PdfRun.getCharacters();

            char cur = ' ';
            if (strPdfRun.Length > 0)
            {
                cur = strPdfRun[strPdfRun.Length - 1];
            }

            string strNextPdfRun = nextPdfRun.getCharacters();

            char next = ' ';
            if (strNextPdfRun.Length > 0)
            {
                next = strNextPdfRun[0];
            }

            double spaceBaseSize = 0.5;
            if ((IsLatenNotSpace(cur)) && (IsLatenNotSpace(next)))
            {
                spaceBaseSize = 0.18;
            }

            // A wide gap becomes half-font-size spaces, at least one: font 10 and gap 12 give
            // floor(12 / 10 × 2) = 2 spaces and 10 added width. In Latin text, a gap of 2 passes
            // the 1.8 threshold, gives 0 and is raised to 1.
            if (fontSpace >= fontSize * spaceBaseSize)
            {
                int nSpaces = (int)((fontSpace / fontSize) * 2);
                if (nSpaces == 0) nSpaces = 1;

                TextsWidth += nSpaces * (fontSize / 2);

                for (int w = 0; w < nSpaces; w++)
                {
                    PdfRichText.SetFontIndex(PdfRichText.String.Length, FontId);
                    PdfRichText.Addstring(" ");
                }
            }
            else
            {
                // A gap too small for a full space but above MinFontSize gets one space in a
                // SpaceFontSize font.
                if (fontSpace > P2XConst.MinFontSize)
                {
                    GetConvertFont(true, " ", P2XConst.SpaceFontSize);

                    if (FirstFontId < 0)
                    {
                        FirstFontId = FontId;
                    }
                    
                    TextsWidth += P2XConst.SpaceFontSize / 2;

                    PdfRichText.SetFontIndex(PdfRichText.String.Length, FontId);
                    PdfRichText.Addstring(" ");
                }
            }
        }

        /// <summary>
        /// Adds one newline whose font size is 70% of the distance from the previous bottom to the
        /// current bottom, using integer division: a distance of 15 gives (int)105 / 10 = 10.
        /// Values below MinFontSize, and cases with no usable gap, use MinFontSize.
        /// </summary>
        private void AddCR()
        {
            if (CurrentTop != 0f && BeforeBottom < CurrentBottom)
            {
                double fontSize = ((int)((CurrentBottom - BeforeBottom) * 7) / 10);
                if (fontSize < P2XConst.MinFontSize)
                {
                    fontSize = P2XConst.MinFontSize;
                }

                OneCR(fontSize);
                NeedCR = false;
            }
            else
            {
                OneCR(P2XConst.MinFontSize);
                NeedCR = false;
            }
        }

        /// <param name="fontSize"></param>
        private void OneCR(double fontSize)
        {
            GetConvertFont(true, "\n", fontSize);

            if (FirstFontId < 0)
            {
                FirstFontId = FontId;
            }

            PdfRichText.SetFontIndex(PdfRichText.String.Length, FontId);
            PdfRichText.Addstring("\n");
        }

        /// <summary>
        /// Spacing at least as large as the font size is shown by placing spaces between
        /// characters. The count is floor(spacing / size) × 2; size 10 with spacing 20 puts 4
        /// spaces, 20 width, between each pair. Characters are added only while FontId is above 0.
        /// </summary>
        private void AddRunCharactorToRichText()
        {
            if (PdfRunStyle.getFont().getSpaceCharacter() >= PdfRunStyle.getFont().getSize())
            {
                int strideChar = (int)(PdfRunStyle.getFont().getSpaceCharacter() / PdfRunStyle.getFont().getSize()) * 2;
                for (int charactorLoop = 0, characterLoopMax = PdfRun.getCharacters().Length; charactorLoop < characterLoopMax; charactorLoop++)
                {
                    if (FontId > 0)
                    {
                        PdfRichText.SetFontIndex(PdfRichText.String.Length, FontId);
                        PdfRichText.Addstring(PdfRun.getCharacters().Substring(charactorLoop, 1));

                        //１文字後回しだから、後は不要になる部分
                        if (charactorLoop < characterLoopMax - 1)
                        {
                            TextsWidth += strideChar * (PdfRunStyle.getFont().getSize() / 2);

                            for (int strideCounter = 0; strideCounter < strideChar; strideCounter++)
                            {
                                PdfRichText.SetFontIndex(PdfRichText.String.Length, FontId);
                                PdfRichText.Addstring(" ");
                            }
                        }
                    }
                }
            }
            else
            {
                int charactorLoopMax = PdfRun.getCharacters().Length;

                if (PdfRunStyle.getFont().getSpaceCharacter() < 0)
                {
                    // Negative spacing adds (characters - 1) × |spacing| to the measured width.
                    TextsWidth += (charactorLoopMax - 1) * -PdfRunStyle.getFont().getSpaceCharacter();
                }

                for (int charactorLoop = 0; charactorLoop < charactorLoopMax; charactorLoop++)
                {
                    // Marks the font at each position the run's characters will take, then appends
                    // the whole run in one step.
                    PdfRichText.SetFontIndex(PdfRichText.String.Length + charactorLoop, FontId);
                }
                PdfRichText.Addstring(PdfRun.getCharacters());
            }
        }

        /// <param name="width"></param>
        private void CorrectColumnWidth(double width)
        {
            if (IsMultiLine)
            {
                return;
            }

            Columns col = WorksheetPart.Worksheet.GetFirstChild<Columns>();
            if (col == null)
            {
                return;
            }

            int colSize = col.ChildElements.Count;

            double newWidth = Tools.GetXlsxColumnWidth(width);
            double colWidth = 0;

            for (int i = PdfCell.getStartColumn(); i <= PdfCell.getEndColumn(); i++)
            {
                if (i < colSize)
                {
                    Column column = (Column)col.ChildElements[i];
                    colWidth += column.Width;
                }
            }

            // セルの幅が入力した文字数より大きい場合は指定する
            if ((newWidth > colWidth) && (PdfCell.getEndColumn() < colSize))
            {
                Column column = (Column)col.ChildElements[PdfCell.getEndColumn()];
                Double setWidth = (colWidth + (newWidth - colWidth)) - colWidth + column.Width;

                if (setWidth > P2XConst.ColumnWidthMax)
                {
                    setWidth = P2XConst.ColumnWidthMax;
                }

                if (setWidth < P2XConst.ColumnWidthMin)
                {
                    setWidth = P2XConst.ColumnWidthMin;
                }

                // Min and Max are 1-based, so column index EndColumn becomes EndColumn + 1.
                Column cf = new Column()
                {
                    Min = (UInt32)(PdfCell.getEndColumn() + 1),
                    Max = (UInt32)(PdfCell.getEndColumn() + 1),
                    Width = setWidth,
                    CustomWidth = true
                };

                col.ReplaceChild(cf, column);
            }
        }

        /// <summary>
        /// 次の行以降のIndexを順に渡し，改行がない文字までチェックした最上端を上記のCheckLineTop
        /// を取得する
        /// </summary>
        /// <param name="index"></param>
        private double CheckLineTop(int index)
        {
            double top = 0;

            if (index >= PdfCell.getNumberOfRun())
            {
                return top;
            }

            top = PdfCell.getRun(index).getRect().getT();
            for (int i = index + 1; i < PdfCell.getNumberOfRun(); i++)
            {
                BraviNix.EvsanoRun run = PdfCell.getRun(i);

                if ((run.getCharacters().CompareTo(" \n") == 0) && run.getOpeNo() == -1)
                {
                    break;
                }

                if (run.getRect().getT() < top)
                {
                    top = run.getRect().getT();
                }
            }

            return top;
        }

        /// <summary>
        /// General cells get no value here, only a style with the default font and zero indent.
        /// </summary>
        private void TransformGeneral()
        {
            CommonInit();

            // Cell hash
            HashCode = CalcHashCode(P2XConst.DefaultFontId);
            if ((CellFormatDictionary.Count == 0) || (!CellFormatDictionary.ContainsKey(HashCode)))
            {
                UseNumberFormat = false;
                Indent = 0;
                MakeCellFormat();
                SetNewCellStyle();
            }
            else
            {
                SetCellStyle();
            }
        }

        /// <summary>
        /// Merged Cell
        /// </summary>
        public void TransformMerged()
        {
            PdfCellStyle = PdfWorkbook.FindCellStyle(PdfCell.getSid());
            if (PdfCellStyle == null)
            {
                PdfCellStyle = new BraviNix.EvsanoStyleCell();
            }

            // Cell hash
            HashCode = PdfCell.getSid().GetHashCode();
            if ((CellFormatDictionary.Count == 0) || (!CellFormatDictionary.ContainsKey(HashCode)))
            {
                UseNumberFormat = false;
                MakeCellFormat();
                SetNewCellStyle();
            }
            else
            {
                SetCellStyle();
            }
        }

        /// <summary>
        /// Blank Cell
        /// </summary>
        public void TransformBlankCell()
        {
            //以前にブランクセルを出力済みなら共通化する
            string strCopySid = "s0";
            PdfCellStyle = new BraviNix.EvsanoStyleCell();

            // Cell hash
            HashCode = strCopySid.GetHashCode();
            if ((CellFormatDictionary.Count == 0) || (!CellFormatDictionary.ContainsKey(HashCode)))
            {
                UseNumberFormat = false;
                Indent = 0;
                MakeCellFormat();
                SetNewCellStyle();
            }
            else
            {
                SetCellStyle();
            }
        }

        /// <summary>
        /// Builds a copy of the string without the stripped characters; existBrackets is only ever
        /// set to true, never reset.
        /// </summary>
        private String DeleateCommaPercent(String src, ref Boolean existBrackets)
        {
            String dist = "";
            for (int counter = 0; counter < src.Length; counter++)
            {
                if (src[counter] != ' ' && src[counter] != ',' && src[counter] != '%' &&
                    src[counter] != '(' && src[counter] != ')' && src[counter] != 0xA5 && src[counter] != '\\' && src[counter] != '$')
                {
                    dist += src.Substring(counter, 1);
                }

                //--表示のためのマイナス表記を発見したらマイナスにして送る
                if (src[counter] == '(' || src[counter] == ')')
                {
                    existBrackets = true;
                }
            }

            return dist;
        }

        //数値フォーマットを貼り付ける場合，'%'が見つかったらパーセントフォーマットに設定する
        //'%'が一つでも見つかったら全体に貼る設定なので、一つ見つかったら抜ける
        private Boolean IsPercent(String str)
        {
            for (int counter = str.Length - 1; counter >= 0; counter--)
            {
                if (str[counter] == '%')
                {
                    return true;
                }
            }
            return false;
        }

        private void CommonInit()
        {
            Indent = 0;
            FirstFontId = -1;
            FontId = P2XConst.DefaultFontId;
            ActualHeight = RowHeight;
            TextsWidth = 0;
            FontSizeOfCell = 11;
        }

        /// <summary>
        /// Hashes a key made of the style id and font id, plus the indent (rounded by
        /// Tools.AdjustDouble and cast to int) when indents are in use, plus the number format id
        /// when one is used. For example, style s5, font 3, indent 2 and format 164 give
        /// "s5_3_2_164". Cells with equal keys share one CellFormat.
        /// </summary>
        private int CalcHashCode(int fontId)
        {
            string strPdfCellIndex = "";
            strPdfCellIndex += PdfCellStyleID;
            strPdfCellIndex += "_" + Convert.ToString(fontId);

            if ((!IsNotUseIndent) && CanUseIndent)
            {
                int index = (int)Tools.AdjustDouble(Indent);
                strPdfCellIndex += "_" + Convert.ToString(index);
            }

            if (UseNumberFormat)
            {
                strPdfCellIndex += "_" + NumberFormat;
            }

            return strPdfCellIndex.GetHashCode();
        }

        /// <summary>
        /// ConvertCellStyle is expected to store the new format in CellFormatDictionary under
        /// HashCode, which SetNewCellStyle then reads.
        /// </summary>
        private void MakeCellFormat()
        {
            new ConvertCellStyle()
            {
                PdfStyle = PdfCellStyle,
                HashCode = HashCode,
                IsVerticalMerged = IsVerticalMerged,
                IsAlignReset = IsAlignReset,
                NumberFormat = NumberFormat,
                Indent = Indent,
                UseNumberFormat = UseNumberFormat,
                FontId = FontId,
                WorkbookPart = WorkbookPart,
                FontDictionary = FontDictionary,
                FillDictionary = FillDictionary,
                BordersDictionary = BordersDictionary,
                NumberFormatDictionary = NumberFormatDictionary,
                CellFormatDictionary = CellFormatDictionary,
            }.Transform();
        }

        /// <summary>
        /// Appends the format, keeps the Count attribute equal to the number of children, and uses
        /// the new position as the style index. Index 0 is never assigned, so in that case both the
        /// cell and the stored entry keep their earlier values.
        /// </summary>
        private void SetNewCellStyle()
        {
            ExpansionCellFormat expansionCellFormat = CellFormatDictionary[HashCode];

            WorkbookPart.WorkbookStylesPart.Stylesheet.CellFormats.AppendChild(expansionCellFormat.Cellformat);
            int count = WorkbookPart.WorkbookStylesPart.Stylesheet.CellFormats.ChildElements.Count;
            WorkbookPart.WorkbookStylesPart.Stylesheet.CellFormats.Count = (UInt32)count;

            UInt32 styleIndex = (UInt32)(count - 1);
            if (styleIndex > 0)
            {
                Cell.StyleIndex = styleIndex;
                expansionCellFormat.Index = styleIndex;
            }
        }

        private void SetCellStyle()
        {
            ExpansionCellFormat expansionCellFormat = CellFormatDictionary[HashCode];

            Cell.StyleIndex = expansionCellFormat.Index;
        }

        /// <summary>
        /// Finds or creates the spreadsheet font for the current run style. Added characters such
        /// as spaces or newlines use the size they are given; normal runs use the style's size. A
        /// miss runs ConvertFont.Transform, which returns the new font id, and stores the result
        /// under the hash of its PdfFont.
        /// </summary>
        private ConvertFont GetConvertFont(bool isAddition, string characters, double fontSize)
        {
            ConvertFont convertFont;
            GALBEVANFont pdfFont;

            if (isAddition)
            {
                pdfFont = new GALBEVANFont(PdfRunStyle, fontSize);
            }
            else
            {
                pdfFont = new GALBEVANFont(PdfRunStyle, PdfRunStyle.getFont().getSize());
            }

            int hashCode = pdfFont.GetHashCode();
            if (FontDictionary != null && FontDictionary.ContainsKey(hashCode))
            {
                convertFont = FontDictionary[hashCode];
                FontId = convertFont.FontId;
            }
            else
            {
                convertFont = new ConvertFont();

                if (!isAddition)
                {
                    convertFont.PdfRunStyle = PdfRunStyle;
                    convertFont.PdfCharacters = PdfRun.getCharacters();
                    convertFont.FontSize = PdfRunStyle.getFont().getSize();
                    convertFont.WorkbookPart = WorkbookPart;
                }
                else
                {
                    convertFont.PdfRunStyle = PdfRunStyle;
                    convertFont.PdfCharacters = characters;
                    convertFont.FontSize = fontSize;
                    convertFont.WorkbookPart = WorkbookPart;
                }

                FontId = convertFont.Transform();
                convertFont.FontId = FontId;
                hashCode = convertFont.PdfFont.GetHashCode();
                FontDictionary.Add(hashCode, convertFont);
            }

            return convertFont;
        }
    }
}
