/*
 * Creates an xlsx package at XlsxPath from PdfWorkbook. It sets package metadata, builds a default
 * stylesheet and one shared string table, then produces one worksheet per source sheet through
 * ConvertSpreadSheet. The style dictionaries and the string table are created once per Transform
 * and passed to every ConvertSpreadSheet, so indexes added for one sheet carry over to the next.
 * The stylesheet with its default fonts is built before any sheet is converted, and the stylesheet
 * and workbook are saved only after the loop. On an exception the message is printed, the document
 * is disposed and the exception is rethrown.
 */
using System.Collections.Generic;
using System.Xml;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using BraviNix;

namespace Pdf2XlsxConverter
{
    // Note: Pdfpig を使ったときの矢印マーク・を変換するためにNumberFormat のカスタマイズが必要らしいが
    //       そこまで必要な資料はTblAH-PDF 開発には必要ないので QPDF のXMLからの変換を主に考える
    //       ので ExpansionNumberFormat は利用していない。一応対応している。
    public class ExpansionNumberFormat
    {
        /// <summary>
        /// Pairs a NumberingFormat with its index; per the note above, this pairing is kept but not
        /// relied on.
        /// </summary>
        public NumberingFormat NumberFormat { get; set; }
        public UInt32Value     Index        { get; set; }
    }
    /// <summary>
    /// Pairs a CellFormat with its index; ExpansionBorder, ExpansionFill and ExpansionConvertFont
    /// follow the same element-plus-index shape.
    /// </summary>
    public class ExpansionCellFormat
    {
        public CellFormat  Cellformat { get; set; }
        public UInt32Value Index      { get; set; }
    }
    public class ExpansionBorder
    {
        public Border Border { get; set; }
        public UInt32Value Index { get; set; }
    }
    public class ExpansionFill
    {
        public Fill Fills { get; set; }
        public UInt32Value Index { get; set; }
    }

    public class ExpansionConvertFont
    {
        public ConvertFont ConvertFont { get; set; }
        public UInt32Value Index { get; set; }
    }

    /// <summary>
    /// Drives the whole workbook build; Transform is its only public entry point.
    /// </summary>
    public class ConvertWorkbook
    {
        public GALBEVANWorkbook PdfWorkbook { get; set; }
        /// <summary>
        /// PdfSheet and P2xSheet hold the page currently being converted and are reassigned on each
        /// pass of the loop.
        /// </summary>
        private EvsanoSheet    PdfSheet { get; set; }
        private P2XSheet     P2xSheet { get; set; }
        public string        XlsxPath { get; set; } // 変換後のファイルパス
        public SpreadsheetDocument Document { get; set; }
        public WorkbookPart   WorkbookPart { get; set; }
        public Sheets     Sheets        { get; set; }
        public WorkbookStylesPart StylesPart { get; set; }
        /// <summary>
        /// These dictionaries are keyed by int, created fresh in Transform and handed by reference
        /// to every ConvertSpreadSheet.
        /// </summary>
        public Dictionary<int, ConvertFont>         FontDictionary { get; set; }
        public Dictionary<int, ExpansionFill>       FillDictionary { get; set; }
        public Dictionary<int, ExpansionBorder>     BordersDictionary { get; set; }
        public Dictionary<int, ExpansionNumberFormat> NumberFormatDictionary { get; set; }
        public Dictionary<int, ExpansionCellFormat> CellFormatDictionary { get; set; }
        public SharedStringTablePart SharedStringTablePart { get; set; }

        /// <summary>
        /// These three flags are only forwarded, unchanged, to each ConvertSpreadSheet.
        /// </summary>
        public bool IsNotConvFontW { get; set; } // 変換処理に使うフォント名をWで変換しない
        public bool IsNotUseIndent { get; set; }   // 文字列の水平方向の位置をIndentで調整しない
        public bool IsRightIndent  { get; set; }    // Indent調整の優先間隔を右側の間隔に調整する
        
        // PDFXXML からXLXSへの変換
        // ・PDFはPage(頁) で、Excelはsheetで構成される
        //   通常はPDFのページ数分がExcel のシート数に対応する
        //   TblAH-PDF は1ページで作成されるので Excel は1sheetで作成する
        // ・sheetは(行：x)と(カラム：y)でセルを指定する 行は数値指定 カラムは英字で指定
        //   PDF は座標系があるがExcelにはないので座標を元にセルの位置を生成する
        //   セルの高さ、行の幅は固定で設定する
        // ・文字列の変換
        //   ・PDFはフォントや文字サイズや色の属性をテキスト毎に保持している
        //     Excel はセルの属性で保持されている行全体でフォントを出し分けしているものや
        //     セル単位でフォントを出し分けしたものがあるのでRichTextで変換することにする
        //   ・TblAH-PDFではセル内で行間、列間など空白間隔調整と文字列移動を用いて整形し
        //     変換を容易にしていますが、Excelは文字列によりセルの横幅や高さが異なり
        //     空白文字を設定すると自動調整されてしまう
        //     よって移動情報を解析して空白文字以外の空白を挿入して文字列を変換し
        //     変換後のセルの情報を用いて空白文字を挿入してセルの位置を調整して文字列を走査する
        //     ・1文字目の間隔調整はテーブル記述のtd, th のtextalign属性を解析し行位置を決める
        //       頭ぞろえ("start"): セル左側に沿う                例 " abc "
        //       末尾ぞろえ("end"): セル末尾に沿う                 例 "      abc "
        //       中央("middle"): セルの中の左右余白が同じになる   例 "   abc   "
        //       当該テーブルには記載がないが等間隔配置("justify") 例 "          abc"
        //       どの指定でも左の多いほうに配置される
        //     ・セル内の文字が複数行になる場合は文字列の行間調整記述で空白文字位置を調整する
        //       空白文字間隔は2は空白文字1つ 3は空白文字2つになる
        //     ・セル内で文字の移動記述がある場合はセルに設定した属性を移動量を使って
        //       ピッチを調整して文字設定することで対応した
        //     ・文字の移動・位置調整も右寄せにして文字位置調整をしているので右に余白ができる
        //       余白調整だけだと左に余白があっても右寄せになる
        //       ので文字列の最後にtabletextbbreakを出力してその後531~0の空白文字を
        //       挿入してセル内で左に寄るように調整している。
        //       これはXMLtoHTML、HTML to PDF で表示の際tabletextbreakと解析した時の
        //       移動方向情報(q=1)から左寄せで表示させるものです
        //       通常のExcelで在れば左寄せで問題がないケースですが、それ以外は処理可能なので
        //       Excel 起動時に処理が走らないように固定フォントインドーにおいています。
        //       おなじMSゴシック(Excel上のフォント名はMS Pゴシック)でしたが
        //       なぜか通常登録しておいてもExcel起動時に毎回処理が走っていた。
        //       そのためにPDF上は出力しません。
        // 文字列は画像と違いセルに対して行、列位置を指定する。余白を調整し開始位置を決めていく
        // PDFは文字列の高さ(ascent + descent)が積み上がり高さが決まるのに対して
        // Excelはあらかじめ決まっている。
        // そのためCR情報を保持して次の行に移る時はCRの情報を補正して移動する

        // PDFのフォントはExcelのフォントよりも大きいものの
        // TblAHPDFでは 10pt以下を広くするために1pdfpt = 2Excelptの換算をしているので
        // Pdf1pt = Excel2ptになっているが
        // Excel の登録しているフォントは10ptなので5ptになる

        // Excelではpt指定がするが術すると100 = 92ptとなり
        //   84pt = 77.28ptとなります。
        // カラム幅はpt指定だが横幅の8.38の既定値は64pt。
        // pdfでは文字が85pt 位あるものは横幅が95ptとなりpt と pt の換算が1.05.
        // Windowsでフォントが登録されているのでWindowsのフォント情報を合わせる
        // Mac で作成しても文字の幅は、Windowsでも見やすく調整されているのか
        // Macでも同じで若干の横幅が広い
        // 高さがあったり横幅があったりでフォント幅の基準が探しきれないので据え置きます。
        public void Transform()
        {
            try
            {
                // Create a new workbook.
                Document      = SpreadsheetDocument.Create(XlsxPath, SpreadsheetDocumentType.Workbook);
                // The workbook part and its root element must exist before namespaces, Sheets and
                // styles can be attached.
                WorkbookPart  = Document.AddWorkbookPart();
                WorkbookPart.Workbook = new Workbook();

                SetWorkbookInfomation();

                // Sheets stays empty until each worksheet is converted and its Sheet entry
                // appended.
                Sheets = WorkbookPart.Workbook.AppendChild(new Sheets());

                SetDocumentProperty();
                
                // Default fonts are built before any sheet, so that font index DefaultFontId (1)
                // exists when ConvertTextString reads fonts by index.
                StylesPart = WorkbookPart.AddNewPart<WorkbookStylesPart>();
                SetDefaultStyles();
                FontDictionary = new Dictionary<int, ConvertFont>();
                FillDictionary = new Dictionary<int, ExpansionFill>();
                BordersDictionary = new Dictionary<int, ExpansionBorder>();
                NumberFormatDictionary = new Dictionary<int, ExpansionNumberFormat>();
                CellFormatDictionary   = new Dictionary<int, ExpansionCellFormat>();
                // One shared string table serves every sheet, and ConvertTextString appends to it
                // and returns indexes into it.
                SharedStringTablePart = WorkbookPart.AddNewPart<SharedStringTablePart>();
                SharedStringTablePart.SharedStringTable = new SharedStringTable();

                // One worksheet is made per source sheet, with pageIndex running from 0.
                for (uint pageIndex = 0; pageIndex < PdfWorkbook.GetNumberOfSheets(); pageIndex++)
                {
                    PdfSheet = PdfWorkbook.GetSheetAt((int)pageIndex);
                    // The default column width is DefaultColumnWidth times WidthUnit, 8.38 × 5.5 =
                    // 46.09 points, and the row height is 18.75.
                    P2xSheet = new P2XSheet(PdfSheet)
                    {
                        DefaultRowHeightPoint    = P2XConst.DefaultRowHeight, 
                        DefaultColumnWidthPoint  = P2XConst.DefaultColumnWidth * P2XConst.WidthUnit
                    };
                    
                    WorksheetPart worksheetPart = WorkbookPart.AddNewPart<WorksheetPart>();
                    ConvertSpreadSheet convertSpreadSheet = new ConvertSpreadSheet()
                    {
                        PdfWorkbook  = PdfWorkbook,
                        P2xSheet     = P2xSheet,
                        WorkbookPart = WorkbookPart,
                        WorksheetPart = worksheetPart,
                        FontDictionary = FontDictionary,
                        FillDictionary = FillDictionary,
                        BordersDictionary = BordersDictionary,
                        NumberFormatDictionary = NumberFormatDictionary,
                        CellFormatDictionary = CellFormatDictionary,
                        SharedStringTable = SharedStringTablePart.SharedStringTable,
                        IsNotConvFontW = IsNotConvFontW,
                        IsNotUseIndent = IsNotUseIndent,
                        IsRightIndent = IsRightIndent,
		            };
                    // Save relies on Transform having set worksheetPart.Worksheet.
                    convertSpreadSheet.Transform();
                    worksheetPart.Worksheet.Save();

                    // SheetId and the name are 1-based, so pageIndex 0 gives SheetId 1 and the
                    // name "Sheet1". Id is the relationship id string of the worksheet part.
                    Sheet sheet = new Sheet()
                    {
                        Id = WorkbookPart.GetIdOfPart(worksheetPart),    //  uint で数字を与えると失敗するのでstring で数字を与える
                        SheetId = pageIndex + 1,
                        Name = "Sheet" + Convert.ToString(pageIndex + 1)
                    };
                    Sheets.AppendChild(sheet);
                }

                // Saving comes last so that every font, fill, border and format added during sheet
                // conversion is written; Close then flushes the package to XlsxPath.
                StylesPart.Stylesheet.Save();
                WorkbookPart.Workbook.Save();
                Document.Close();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                // The message is printed, Document is closed and the exception rethrown.
                Document?.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Declares the r and mc prefixes on the workbook root element.
        /// </summary>
        private void SetWorkbookInfomation()
        {
            WorkbookPart.Workbook.AddNamespaceDeclaration("r", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
            WorkbookPart.Workbook.AddNamespaceDeclaration("mc", "http://schemas.openxmlformats.org/markup-compatibility/2006");
        }

        // Excelのデフォルトフォントを作成する場合は、
        // csharp/TblAHPDFXXMLToExce/resources/GenTestExcelFontAndBordersStyle.docx を開いて
        // セルと罫線を入力して、目的の緊那で作成したものを使ってください。　
        // この部品ではNumberingFormats とBorders を空で設定して、CellFormats のインデックスに
        // デフォルトの配列数を設定して、Xfsカウントを増やす方法を試みて、成功しました。
        // Excel のフォントで文字列が頻度や長さが文字数よりも大きな値になるようだったので
        private void SetDefaultStyles()
        {
            // Two fonts are inserted at positions 0 and 1: #0 uses DefaultEnglishFont and #1 uses
            // DefaultJapaneseFont, both at DefaultFontSize 11. Index 1 matches DefaultFontId.
            StylesPart.Stylesheet = new Stylesheet()
            {
                Fonts = new Fonts() { Count = 2 },
            };
            StylesPart.Stylesheet.NumberingFormats = new NumberingFormats();
            var font0 = new Font() // FontId = 0
            {
                FontFamilyNumbering = new FontFamilyNumbering() { Val = 2 }, // Don’t Care.
                FontCharSet = new FontCharSet() { Val = 2 },                 // Don’t Care.
                FontName = new FontName()    { Val = P2XConst.DefaultEnglishFont },
                FontSize = new FontSize()    { Val = P2XConst.DefaultFontSize },
            };
            StylesPart.Stylesheet.Fonts.InsertAt(font0, 0);  // #0:Default font for English.
            var font1 = new Font() // FontId = 1
            {
                FontFamilyNumbering = new FontFamilyNumbering() { Val = 2 }, // Don’t Care.
                FontCharSet         = new FontCharSet() { Val = P2XConst.DefaultCharSet }, // Don’t Care.
                FontName = new FontName() { Val = P2XConst.DefaultJapaneseFont },
                FontSize = new FontSize() { Val = P2XConst.DefaultFontSize },
            };
            StylesPart.Stylesheet.Fonts.InsertAt(font1, 1);  // #1:Default font for Japanese.
         
            // Two fills, none at #0 and LightGray at #1, occupy the first fill indexes.
            StylesPart.Stylesheet.Fills = new Fills() { Count = 2 };
            var fill0 = new Fill()
            {
                PatternFill = new PatternFill() { PatternType = PatternValues.None } 
            };
            StylesPart.Stylesheet.Fills.InsertAt(fill0, 0); // #0 none.
            var fill1 = new Fill()
            {
                PatternFill = new PatternFill() { PatternType = PatternValues.LightGray }
            };
            StylesPart.Stylesheet.Fills.InsertAt(fill1, 1); // #1 LightGray.
         
            // A single empty border #0 is what BorderId 0 in the formats below refers to.
            StylesPart.Stylesheet.Borders = new Borders() { Count = 1 };
            var border0 = new Border()
            {
                LeftBorder     = new LeftBorder(),
                RightBorder    = new RightBorder(),
                TopBorder      = new TopBorder(),
                BottomBorder   = new BottomBorder(),
                DiagonalBorder = new DiagonalBorder(),
            };
            StylesPart.Stylesheet.Borders.InsertAt(border0, 0); // #0 nothing.

            // The cell style is created here but inserted only at the end, after CellFormats.
            StylesPart.Stylesheet.CellStyles = new CellStyles() { Count = 1 };
            var cellStyles0 = new CellStyle()
            {
                Name = "標準", // Don't care.
                FormatId =  0, // Don't care.
                BuiltinId = 0, // Don't care.
            };

            // The single cell style format uses font #1 and border #0.
            StylesPart.Stylesheet.CellStyleFormats = new CellStyleFormats() { Count = 1 };
            var cellStyleFormats0 = new CellFormat()
            {
                FontId = (UInt32)P2XConst.DefaultFontId, // #1 Japanese font.
                ApplyFont = true,
                BorderId = 0,     // #0 nothing.
                ApplyBorder = false,
            };
            StylesPart.Stylesheet.CellStyleFormats.InsertAt(cellStyleFormats0, 0);

            // CellFormats.Count is recomputed from the actual child count (1 here) instead of the
            // preset value.
            StylesPart.Stylesheet.CellFormats = new CellFormats() { Count = 1 };
            var cellFormat0 = new CellFormat()
            {
                FontId      = (UInt32)P2XConst.DefaultFontId, // #1 Japanese font.
                ApplyFont   = true,
                BorderId    = 0,       // #0 nothing.
                ApplyBorder = false,
            };
            StylesPart.Stylesheet.CellFormats.AppendChild(cellFormat0);
            var count = StylesPart.Stylesheet.CellFormats.ChildElements.Count;
            StylesPart.Stylesheet.CellFormats.Count = (uint)count;
            
            StylesPart.Stylesheet.CellStyles.InsertAt(cellStyles0, 0);
        }

        /// <summary>
        /// Copies author, title, keywords and subject from the source document into the package
        /// properties.
        /// </summary>
        private void SetDocumentProperty()
        {
            Document.PackageProperties.Creator = PdfWorkbook.Document.getAuthor();
            try
            {
                // A date that XmlConvert cannot parse as an XML date-time throws, and the empty
                // catch leaves Created unset; Modified below is handled the same way.
                var date = XmlConvert.ToDateTime(PdfWorkbook.Document.getCreateDate(), XmlDateTimeSerializationMode.RoundtripKind);
                Document.PackageProperties.Created = date;
                
            }
            catch { }
            try
            {
                var date = XmlConvert.ToDateTime(PdfWorkbook.Document.getModifyDate(), XmlDateTimeSerializationMode.RoundtripKind);
                Document.PackageProperties.Modified = date;
            }
            catch { }
            Document.PackageProperties.Title = PdfWorkbook.Document.getTitle();
            Document.PackageProperties.Keywords = PdfWorkbook.Document.getKeyword();
            Document.PackageProperties.Subject = PdfWorkbook.Document.getSubject();
        }
    }
}
