/*
 * Builds a spreadsheet font description from a run style: bold, italic, colour and size, plus a
 * name resolved through the font service's alias lookup. Strikeout is set when the stroke has
 * positive width. Underline is set when the bottom border type is neither "none" nor empty.
 * GetHashCode returns a value fixed in the constructor from the name, style flags, colour, doubled
 * size and underline, so CharSet, TypeOffset and FontId do not affect it. Alias lookup and text
 * width go through the shared FontService.Instance, not the FontService property.
 */
using System;
using BraviNix;
using DocumentFormat.OpenXml;

namespace Pdf2XlsxConverter
{
    public class GALBEVANFont
    {
        /// <summary>
        /// Set once in the constructor; changing properties afterwards leaves it unchanged.
        /// </summary>
        public int HashCode;
        public Boolean IsBold { get; set; }
        public Int32 CharSet { get; set; }
        public HexBinaryValue Rgb { get; set; }
        public string FontName { get; set; }
        public Double FontHeight { get; set; }
        public Boolean IsItalic { get; set; }
        public Boolean IsStrikeout { get; set; }
        public UInt32 TypeOffset { get; set; }
        public Byte UnderLine { get; set; }
        public BraviNix.FontService FontService { get; set; }
        public int FontId { get; set; }


        /// <summary>
        /// Cap applied to alias names in SelectAliasFont.
        /// </summary>
        public static readonly int MaxFontNameLength = 31;

        public override int GetHashCode()
        {
            return HashCode;
        }

        public GALBEVANFont(EvsanoStyleRun PdfRunStyle, Double fontsize)
        {
            string strFontName = SelectAliasFont(PdfRunStyle);
            EvsanoFont ahfont = PdfRunStyle.getFont();
            IsBold = ahfont.getBold();
            this.CharSet = P2XConst.DefaultCharSet;
            EvsanoColor color = ahfont.getColor();
            Rgb = Tools.ConvertRgbRestrict(color.getRgb());
            FontHeight = fontsize;
            this.FontName = strFontName;
            IsItalic = ahfont.getItalic();

            EvsanoBorder ahborder = PdfRunStyle.getStroke();
            IsStrikeout = ahborder.getWidth() > 0.0;
            string strvalue = PdfRunStyle.getBorderB().getType();
            // Any other border type, whatever its value, counts as a single underline.
            switch (strvalue)
            {
                case "none":
                    UnderLine = 0;
                    break;
                case "":
                    UnderLine = 0;
                    break;
                default:
                    UnderLine = 1;
                    break;
            }
            this.TypeOffset = 0;

            string str = "";
            // Doubling before truncation keeps half-point sizes apart: 10.5 gives 21 and 11 gives
            // 22, while 10.75 also gives 21.
            int ifsize = (int)(FontHeight * 2);
            str += FontName;
            str += "_" + IsBold.ToString();
            str += "_" + IsItalic.ToString();
            str += "_" + IsStrikeout.ToString();
            str += "_" + Rgb.ToString();
            str += "_" + ifsize.ToString();
            str += "_" + UnderLine.ToString();
            this.HashCode = str.GetHashCode();
        }

        /// <summary>
        /// An alias that differs from the run's font name is returned untruncated; only when they
        /// match is the name cut to MaxFontNameLength.
        /// </summary>
        public string SelectAliasFont(EvsanoStyleRun ahstyle)
        {
            EvsanoFont ahfont = ahstyle.getFont();
            string strFontFamily = GetAliasFont(ahfont);

            string str = ahfont.getName();
            if (!str.Equals(strFontFamily))
            {
                return strFontFamily;
            }

            if (strFontFamily.Length > MaxFontNameLength)
            {
                strFontFamily = strFontFamily.Substring(0, MaxFontNameLength);
                return strFontFamily;
            }
            return str;
        }

        /// <summary>
        /// selectAliasFont sets state on the shared instance that getName then reads, so these two
        /// calls must stay in this order.
        /// </summary>
        public string GetAliasFont(EvsanoFont ahfont)
        {
            BraviNix.FontService.Instance.selectAliasFont(ahfont);
            return BraviNix.FontService.Instance.getName();
        }

        /// <summary>
        /// No font is passed in; the width comes from the shared FontService instance at the given
        /// size.
        /// </summary>
        public Double GetTextExtent(string str, Double fontSize)
        {
            return BraviNix.FontService.Instance.getTextWidth(str, (float)fontSize);//テキスト幅   
        }
    }
}
