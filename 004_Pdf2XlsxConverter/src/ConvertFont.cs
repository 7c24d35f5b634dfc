/*
 * Converts the text style of a PDF run into a SpreadsheetML font record, appends it to the
 * workbook's shared stylesheet and returns its zero-based index as a font ID. Transform builds a
 * GALBEVANFont from PdfRunStyle and FontSize and writes a fresh font from it. TransformWithSize
 * instead takes the font at FontId, keeps its attributes and applies a new rounded size. Both
 * paths need WorkbookPart to have a styles part whose Stylesheet already holds a Fonts element.
 * AdjustFontSize rounds sizes to half-point steps for both paths and for IsSameFont's size check.
 */
using System;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using BraviNix;

namespace Pdf2XlsxConverter {

/// <summary>
/// PDF 文字情報を xlsx の Font 情報の挿入・取得
/// </summary>
public class ConvertFont
{
/// <summary>
/// PDF 文字情報
/// </summary>
public EvsanoStyleRun PdfRunStyle { set; get; }
/// <summary>
/// PDFの文字
/// </summary>
public string PdfCharacters { set; get; }

/// <summary>
/// PDF Font 情報
/// </summary>
public GALBEVANFont PdfFont { set; get; }

/// <summary>
/// XLSX Font ID
/// </summary>
public int FontId { get; set; }

/// <summary>
/// XLSX font size
/// </summary>
public double FontSize { get; set; }

/// <summary>
/// Workbook パート
/// </summary>
public WorkbookPart WorkbookPart { get; set; }

/// <summary>
/// PDFの文字情報を xlsx の font に変換する
/// </summary>
/// <returns>xlsx の Font Id</returns>
public int Transform()
{
    // PdfFont is rebuilt on each call, so CreateXlsxFont reads the current PdfRunStyle at the
    // current FontSize.
    PdfFont = new GALBEVANFont(PdfRunStyle, FontSize);

    return CreateXlsxFont();
}

/// <summary>
/// PDFの文字情報を xlsx の font に変換する 
/// フォントサイズの変更が可能。フォントの向きがPDFと同じ
/// ことが条件だが、流用する
/// </summary>
/// <returns></returns>
public int TransformWithSize()
{
    // Sizes below P2XConst.MinFontSize are raised to it before rounding, so the result never falls
    // below the rounded minimum.
    if (FontSize < P2XConst.MinFontSize) {
        FontSize = P2XConst.MinFontSize;
    }

    // FontSize is stored already rounded, so the size check in CreateXlsxFontWithSize works in
    // half-point steps; e.g. 9.3 becomes 9.5.
    FontSize = AdjustFontSize(FontSize);

    return CreateXlsxFontWithSize();
}

/// <summary>
/// Writes only the elements that differ from the defaults: colour only when not black, bold, italic
/// and strike only when set, vertical alignment only when not baseline, and underline only when
/// nonzero. IsSameFont treats a missing element as that same default.
/// </summary>
private int CreateXlsxFont()
{
    Font font = new Font();

    if (PdfFont.Rgb != P2XConst.ColorBlack) {
        font.Color = new Color();
        font.Color.Rgb = new HexBinaryValue { Value = (string)PdfFont.Rgb };
    }
    // An empty PDF font name falls back to P2XConst.DefaultJapaneseFont, and IsSameFont accepts
    // that pairing as a match.
    if (PdfFont.FontName.Length == 0) {
        font.FontName = new FontName() { Val = P2XConst.DefaultJapaneseFont };
    } else {
        font.FontName = new FontName() { Val = PdfFont.FontName };
    }
    // Rounding is applied here to the raw FontSize; e.g. 10.9 is written as 11.
    font.FontSize = new FontSize() { Val = AdjustFontSize(FontSize) };  // pdf サイズの調整
    if (PdfFont.IsBold) {
        Bold bold = new Bold() { Val = PdfFont.IsBold };
        font.Bold = bold;
    }
    if (PdfFont.IsItalic) {
        Italic italic = new Italic() { Val = PdfFont.IsItalic };
        font.Italic = italic;
    }
    if (PdfFont.IsStrikeout) {
        Strike strike = new Strike() { Val = PdfFont.IsStrikeout };
        font.Strike = strike;
    }

    DocumentFormat.OpenXml.Spreadsheet.VerticalAlignmentRunValues alignment;
    // TypeOffset 1 maps to subscript and 2 to superscript, while 0 and any other value mean
    // baseline, which is left out of the font.
    switch (PdfFont.TypeOffset) {
        case 0:  // 0:通常
            alignment = VerticalAlignmentRunValues.Baseline;
            break;
        case 1:
            alignment = VerticalAlignmentRunValues.Subscript;
            break;
        case 2:
            alignment = VerticalAlignmentRunValues.Superscript;
            break;
        default:
            alignment = VerticalAlignmentRunValues.Baseline;
            break;
    }
    if (alignment != VerticalAlignmentRunValues.Baseline) {
        font.VerticalTextAlignment = new VerticalTextAlignment() { Val = alignment };
    }

    if (PdfFont.UnderLine != 0) {
        UnderlineValues underlineValue;
        // This switch is only reached for nonzero values; 3 maps to SingleAccounting, and a value
        // above 3 still writes an explicit None underline element.
        switch (PdfFont.UnderLine) {
            case 0:	// 0:なし,1:一重,2:二重,3:極太い下線
                underlineValue = UnderlineValues.None;
                break;
            case 1:
                underlineValue = UnderlineValues.Single;
                break;
            case 2:
                underlineValue = UnderlineValues.Double;
                break;
            case 3:
                underlineValue = UnderlineValues.SingleAccounting;
                break;
            default:
                underlineValue = UnderlineValues.None;
                break;
        }
        font.Underline = new Underline { Val = underlineValue };
    }

    // Setting Count to the child count after appending keeps the Fonts count attribute in step
    // with its children. The new font's zero-based index is count - 1; e.g. 5 fonts after
    // appending gives ID 4.
    WorkbookPart.WorkbookStylesPart.Stylesheet.Fonts.AppendChild(font);
    int count = WorkbookPart.WorkbookStylesPart.Stylesheet.Fonts.ChildElements.Count;
    WorkbookPart.WorkbookStylesPart.Stylesheet.Fonts.Count = (uint)count;

    return count - 1;   // font id は 0 オリジンなので 1つ減
}

/// <summary>
/// Requires FontId to index an existing font. The lookup only decides whether to fall back to
/// P2XConst.DefaultFontId; the font that gets copied is always the one at FontId.
/// </summary>
private int CreateXlsxFontWithSize()
{
    if (FindXlsxFontWithSize() == -1) {
        // Falls back to the default font when no font with the same attributes is found.
        return P2XConst.DefaultFontId;
    }

    Font pdfFont = (Font)WorkbookPart.WorkbookStylesPart.Stylesheet.Fonts.ChildElements[FontId];

    // When the font at FontId already has the rounded size, its ID is reused and nothing is
    // appended.
    if (FontSize == pdfFont.FontSize.Val) {
        return FontId;
    }

    // The copy takes bold, italic, colour RGB, strike, family numbering, underline and vertical
    // alignment only where the source has them, so absent elements stay absent.
    Font font = new Font();

    if (pdfFont.Bold != null) {
        Bold bold = new Bold() { Val = pdfFont.Bold.Val };
        font.Bold = bold;
    }

    if (pdfFont.Italic != null) {
        Italic italic = new Italic() { Val = pdfFont.Italic.Val };
        font.Italic = italic;
    }

    if (pdfFont.Color != null) {
        Color color = new Color() { Rgb = pdfFont.Color.Rgb };
        font.Color = color;
    }

    if (pdfFont.Strike != null) {
        Strike strike = new Strike() { Val = pdfFont.Strike.Val };
        font.Strike = strike;
    }

    if (pdfFont.FontFamilyNumbering != null) {
        FontFamilyNumbering ffNu = new FontFamilyNumbering() {
            Val = pdfFont.FontFamilyNumbering.Val,
        };
        font.FontFamilyNumbering = ffNu;
    }

    if (pdfFont.Underline != null) {
        Underline under = new Underline() { Val = pdfFont.Underline.Val };
        font.Underline = under;
    }

    if (pdfFont.VerticalTextAlignment != null) {
        VerticalTextAlignment vAlign = new VerticalTextAlignment() { Val = pdfFont.VerticalTextAlignment.Val };
        font.VerticalTextAlignment = vAlign;
    }

    FontName fName = new FontName() { Val = P2XConst.DefaultJapaneseFont };

    // A missing or empty source name becomes P2XConst.DefaultJapaneseFont.
    if (pdfFont.FontName == null || pdfFont.FontName.Val.Equals("")) {
        fName.Val = P2XConst.DefaultJapaneseFont;
        font.FontName = fName;
    } else {
        fName.Val = pdfFont.FontName.Val;
        font.FontName = fName;
    }

    // FontSize was already rounded by TransformWithSize, so it is written as is.
    FontSize fontSize = new FontSize() { Val = FontSize };
    font.FontSize = fontSize;

    WorkbookPart.WorkbookStylesPart.Stylesheet.Fonts.AppendChild(font);
    int count = WorkbookPart.WorkbookStylesPart.Stylesheet.Fonts.ChildElements.Count;
    WorkbookPart.WorkbookStylesPart.Stylesheet.Fonts.Count = (UInt32)count;

    return count - 1;   // font id は 0 オリジンなので 1つ減
}

/// <summary>
/// Reports whether an existing font already represents a PDF style. It applies the same defaults
/// that CreateXlsxFont leaves out: a missing element counts as not bold, not italic, no strike,
/// baseline, no underline and black.
/// </summary>
public bool IsSameFont(ref Font font, GALBEVANFont pdfFont)
{
    // フォントサイズの比較
    if (font.FontSize != null) {       // フォントサイズ 11 も存在しない
        if (AdjustFontSize(pdfFont.FontHeight) != font.FontSize.Val) {
            return false;
        }
    } else {
        // A font without a size element matches only when the rounded PDF height lies within 10.8
        // to 11.2. Since rounding yields half-point steps, only 11 passes; e.g. a height of 10.8
        // rounds to 11 and matches, while 10.7 rounds to 10.5 and fails.
        if (AdjustFontSize(pdfFont.FontHeight) > 11.2 || AdjustFontSize(pdfFont.FontHeight) < 10.8) {
            return false;
        }
    }

    // フォント太さの比較
    if (font.Bold != null && pdfFont.IsBold != font.Bold.Val ||
        font.Bold == null && pdfFont.IsBold == true) {
        return false;
    }

    // フォント名の比較
    if (font.FontName != null) {
        // Names are compared only when the font has one, and an empty PDF name matches the default
        // Japanese font name.
        if (!(pdfFont.FontName.Equals("") && font.FontName.Val.Equals(P2XConst.DefaultJapaneseFont)) &&
            !pdfFont.FontName.Equals(font.FontName.Val)) {
            return false;
        }
    }

    // Italic の比較
    if (font.Italic != null && pdfFont.IsItalic != font.Italic.Val ||
        font.Italic == null && pdfFont.IsItalic == true) {
        return false;
    }

    // Strike の比較
    if (font.Strike != null && pdfFont.IsStrikeout != font.Strike.Val ||
        font.Strike == null && pdfFont.IsStrikeout == true) {
        return false;
    }

    // 上下付き文字の比較
    uint offset = pdfFont.TypeOffset; // 0:通常
    // An offset other than 0, 1 or 2 passes whatever alignment the font carries. Without an
    // alignment element, only offset 0 matches.
    if (font.VerticalTextAlignment != null) {
        if (offset == 0 && font.VerticalTextAlignment.Val != VerticalAlignmentRunValues.Baseline) {
            return false;
        } else if (offset == 1 && font.VerticalTextAlignment.Val != VerticalAlignmentRunValues.Subscript) {
            return false;
        } else if (offset == 2 && font.VerticalTextAlignment.Val != VerticalAlignmentRunValues.Superscript) {
            return false;
        }
    } else {
        if (offset != 0) return false;
    }


    // 下線付き文字の比較
    byte underline = pdfFont.UnderLine; // 0:なし,1:一重,2:二重,3:極太い下線
    if (font.Underline != null) {
        // Values above 3 match any underline element. Without an underline element, only 0
        // matches.
        if ((underline == 0 && font.Underline.Val != UnderlineValues.None) ||
            (underline == 1 && font.Underline.Val != UnderlineValues.Single) ||
            (underline == 2 && font.Underline.Val != UnderlineValues.Double) ||
            (underline == 3 && font.Underline.Val != UnderlineValues.SingleAccounting)) {
            return false;
        }
    } else {
        if (underline != 0) {
            return false;
        }
    }

    // フォントの色
    if (font.Color != null && pdfFont.Rgb.Value != font.Color.Rgb.Value ||
        font.Color == null && pdfFont.Rgb.Value != P2XConst.ColorBlack) {
        // A font with a colour must carry the PDF's RGB value, and a font without one matches only
        // a black PDF colour.
        return false;
    }

    return true;
}

/// <summary>
/// フォントサイズ以外の設定を共有できるフォントを探し、その Id を返す
/// </summary>
/// <returns></returns>
private int FindXlsxFontWithSize()
{
    // Returns the index of the first font that shares every compared attribute with the font at
    // FontId, or -1 if none does. The scan includes the font at FontId too, so a match may be that
    // font or an earlier one.
    int findId = -1;
    Font font = (Font)WorkbookPart.WorkbookStylesPart.Stylesheet.Fonts.ChildElements[FontId];

    for (int i = 0; i < WorkbookPart.WorkbookStylesPart.Stylesheet.Fonts.ChildElements.Count; i++) {
        Font findFont = (Font)WorkbookPart.WorkbookStylesPart.Stylesheet.Fonts.ChildElements[i];
        // The scan stops at a null entry and returns -1 if nothing matched before it.
        if (findFont == null) {
            break;
        }
        if (IsSameFont2(ref font, ref findFont)) {
            findId = i;
            break;
        }
    }

    return findId;
}

/// <summary>
/// フォントが同一か調査する 一致する属性: 太さ、フォント名、斜体、打ち消し線、
///                   文字下、上付き/下付、フォントの色
/// </summary>
/// <param name="f1"></param>
/// <param name="f2"></param>
/// <returns></returns>
private bool IsSameFont2(ref Font f1, ref Font f2)
{
    // 太さ
    if ((f1.Bold != null && f2.Bold != null && f1.Bold.Val != f2.Bold.Val) ||
        ((f1.Bold == null && f2.Bold != null || f1.Bold != null && f2.Bold == null))) {
        // An attribute matches only when both fonts lack it or both carry equal values. Size and
        // family numbering are not compared, which lets fonts differing only in size count as the
        // same.
        return false;
    }
    // フォント名
    if ((f1.FontName != null && f2.FontName != null && !f1.FontName.Val.Equals(f2.FontName.Val)) ||
        (f1.FontName == null && f2.FontName != null || f1.FontName != null && f2.FontName == null)) {
        return false;
    }
    // 斜体
    if ((f1.Italic != null && f2.Italic != null && f1.Italic.Val != f2.Italic.Val) ||
        (f1.Italic == null && f2.Italic != null || f1.Italic != null && f2.Italic == null)) {
        return false;
    }
    // 打ち消し線
    if ((f1.Strike != null && f2.Strike != null && f1.Strike.Val != f2.Strike.Val) ||
        (f1.Strike == null && f2.Strike != null || f1.Strike != null && f2.Strike == null)) {
        return false;
    }
    // 文字下
    if ((f1.Underline != null && f2.Underline != null && f1.Underline.Val?.Value != f2.Underline.Val?.Value) ||
        (f1.Underline == null && f2.Underline != null || f1.Underline != null && f2.Underline == null)) {
        return false;
    }
    // 上付き/下付
    if ((f1.VerticalTextAlignment != null && f2.VerticalTextAlignment != null &&
           f1.VerticalTextAlignment.Val?.Value != f2.VerticalTextAlignment.Val?.Value) ||
         (f1.VerticalTextAlignment == null && f2.VerticalTextAlignment != null ||
          f1.VerticalTextAlignment != null && f2.VerticalTextAlignment == null)) {
        return false;
    }
    // フォントの色
    if ((f1.Color != null && f2.Color != null && f1.Color.Rgb != f2.Color.Rgb) ||
        (f1.Color == null && f2.Color != null || f1.Color != null && f2.Color == null)) {
        return false;
    }

    return true;
}

/// <summary>
/// フォントサイズの調整
/// pdf を xlsx にする場合、11 でないと思っても 11.2〜10.8 は全て 11 にする
/// 10.8 は四捨五入で 11 なので、それに合わせる
/// </summary>
/// <param name="fsize">pdf フォントサイズ</param>
/// <returns></returns>
public double AdjustFontSize(double fsize)
{
    // Adds 0.2, doubles and truncates to snap to half points: any size from n - 0.2 up to just
    // under n + 0.3 becomes n, where n is a multiple of 0.5. For example, 11.2 gives 22.8,
    // truncated to 22, so 11, while 11.3 gives 23, so 11.5.
    return ((int)((fsize + 0.2) * 2)) / 2.0;
}
} // end of class ConvertFont
} // end of namespace Pdf2XlsxConverter
