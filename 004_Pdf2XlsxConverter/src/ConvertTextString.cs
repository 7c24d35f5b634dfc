/*
 * Turns one PdfRichText string into a single shared-string item and appends it to
 * SharedStringTable, returning the item's zero-based index. Transform walks the characters and
 * closes a run each time the font index that PdfRichText.GetFontIndex reports changes.
 * SetFontProperties then copies the size, colour, name, italic, bold and strike of the stylesheet
 * font at FontId into that run. FontId is state shared by the two methods: Transform sets it, and
 * SetFontProperties reads it and may clamp it. WorkbookPart needs a styles part with fonts, and
 * SharedStringTable must be set before Transform is called.
 */
using BraviNix;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Color = DocumentFormat.OpenXml.Spreadsheet.Color;

namespace Pdf2XlsxConverter
{
    public class ConvertTextString
    {
        /// <summary>
        /// The source string; its characters and their font indexes decide how the string is split
        /// into runs.
        /// </summary>
        public GALBEVANRichText PdfRichText { get; set; }
        /// <summary>
        /// Overwritten by Transform on each call, so any value set from outside is ignored; while a
        /// run is being closed it still holds the previous segment's font.
        /// </summary>
        public int             FontId { get; set; }
        public WorkbookPart    WorkbookPart { get; set; }
        public SharedStringTable SharedStringTable { get; set; }
        
        public int Transform()
        {
            // First() throws if the workbook has no SharedStringTablePart, so one must be added
            // before calling.
            var stringTablePart = WorkbookPart.GetPartsOfType<SharedStringTablePart>().First();
            int start;
            // Starting from the default font means the first character never closes a run, because
            // index 0 is skipped below.
            FontId = P2XConst.DefaultFontId;

            start = 0;
            var item = new SharedStringItem();
            Run run;
            int fontIndex;
            Text text;
            for (int index = 0; index < PdfRichText.String.Length; index++)
            {
		        fontIndex = PdfRichText.GetFontIndex(index);
                // A run is closed only when the font changes after the first character. For
                // example, font indexes 1,1,3,3 over "abCD" give run "ab" at index 2 with font 1,
                // and "CD" is left for the tail.
                if (index != 0 && fontIndex != FontId)
	            {
		            run  = new Run();
                    // Text keeps xml:space="preserve" only when the segment holds a space, CR/LF
                    // or tab; otherwise it is replaced below by a plain Text.
                    text = new Text(PdfRichText.String.Substring(start,  index - start)){ Space = SpaceProcessingModeValues.Preserve };
                    if (!ExistSpace(PdfRichText.String.Substring(start, index - start)))
                    {
                        if (!ExistCrLf(PdfRichText.String.Substring(start, index - start)))
                        {
                            if (!ExistTab(PdfRichText.String.Substring(start, index - start)))
                            {
		                        text = new Text(PdfRichText.String.Substring(start,  index - start));
                            }
                        }
                    }
		            // Inner runs always get explicit properties, even when their font is the
		            // default.
		            SetFontProperties(ref run);
		            run.Append(text);
		            item.Append(run);
		            // The next segment begins at the character whose font differed.
		            start = index;
		        }
                // FontId is updated after the check, so the run closed above was styled with the
                // previous segment's font.
                FontId = fontIndex;
            }
            // This emits the tail segment; an empty source string produces an item with no runs,
            // only phonetic properties.
            if (PdfRichText.String.Substring(start, PdfRichText.String.Length - start).Length > 0)
            {
                run  = new Run();
                text = new Text(PdfRichText.String.Substring(start, PdfRichText.String.Length - start)){ Space = SpaceProcessingModeValues.Preserve };
                if (!ExistSpace(PdfRichText.String.Substring(start, PdfRichText.String.Length - start)))
                {
                    if (!ExistCrLf(PdfRichText.String.Substring(start, PdfRichText.String.Length - start)))
                    {
                        if (!ExistTab(PdfRichText.String.Substring(start, PdfRichText.String.Length - start)))
                        {
                            text = new Text(PdfRichText.String.Substring(start, PdfRichText.String.Length - start));
                        }
                    }
                }
                // The tail run gets properties only for a non-default font; in the "abCD" example
                // font 3 differs from 1, so "CD" is styled.
                if (FontId != P2XConst.DefaultFontId)
                {
		            SetFontProperties(ref run);
                }
		        run.Append(text);
		        item.Append(run);
            }

            // Phonetic properties that point at the default font are appended after the runs.
            var phoneticProperties = new PhoneticProperties(){ FontId = (uint)P2XConst.DefaultFontId };
            item.Append(phoneticProperties);
            SharedStringTable.AppendChild(item);
            // Items are never deduplicated, so Count and UniqueCount both equal the element count.
            // If 3 items were there before, size becomes 4 and 3 is returned.
            var size = (uint)SharedStringTable.ChildElements.Count;
            SharedStringTable.Count       = size;
            SharedStringTable.UniqueCount = size;
            return (int)size - 1;
        }

        /// <summary>
        /// Returns true only when every character is a space, which includes the empty string.
        /// </summary>
        private bool IsSpaceString(string str)
        {
            for (int i = 0; i < str.Length; i++)
            {
                if (str[i] != ' ')
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// True as soon as one space character is found.
        /// </summary>
        private bool ExistSpace(string str)
        {
            for (int i = 0; i < str.Length; i++)
            {
                if (str[i] == ' ')
                {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Checks '\n' only, and returns true for an empty string.
        /// </summary>
        private bool IsCr(string str)
        {
            for (int i = 0; i < str.Length; i++)
            {
                if (str[i] != '\n')
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Either '\n' or '\r' counts, so a lone CR or LF is enough.
        /// </summary>
        private bool ExistCrLf(string str)
        {
            for (int i = 0; i < str.Length; i++)
            {
                if (str[i] == '\n')
                {
                    return true;
                }
                else if (str[i] == '\r')
                {
                    return true;
                }
            }
            return false;
        }

        private bool ExistTab(string str)
        {
            for (int i = 0; i < str.Length; i++)
            {
                if (str[i] == '\t')
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds RunProperties from the stylesheet font at FontId and appends them to run.
        /// </summary>
        private void SetFontProperties(ref Run run)
        {
            var runProperties = new RunProperties();
            // FontId is clamped and written back: a negative id or one at or beyond the font count
            // becomes 0. With 5 fonts, for example, FontId 7 becomes 0.
            FontId = FontId < 0 ? 0 : FontId;
            FontId = WorkbookPart.WorkbookStylesPart.Stylesheet.Fonts.ChildElements.Count <= FontId ? 0 : FontId;
            var pdfFont = (Font)WorkbookPart.WorkbookStylesPart.Stylesheet.Fonts.ChildElements[FontId];
         
            var fontSize = new FontSize(){ Val = pdfFont.FontSize.Val };
            runProperties.Append(fontSize);
            
            // A font without a colour is treated as ColorBlack, and a Color element is added only
            // when the value compares unequal to ColorBlack.
            HexBinaryValue hexBinaryValue = P2XConst.ColorBlack;
            if (pdfFont.Color != null)
            {
                hexBinaryValue = pdfFont.Color.Rgb;
            }
            if (hexBinaryValue != P2XConst.ColorBlack)
            {
                var color = new Color();
                color.Rgb = hexBinaryValue;
                runProperties.Append(color);
            }

            // If the font has no name, the run falls back to DefaultJapaneseFont.
            var fontName = pdfFont.FontName == null ? P2XConst.DefaultJapaneseFont : (string)pdfFont.FontName.Val;
            var runFont = new RunFont(){ Val = fontName };
            runProperties.Append(runFont);
           
            // Italic, bold and strike elements are appended only when the font's value is true; a
            // missing element counts as false.
            bool italic = false;
            if (pdfFont.Italic != null)
            {
                italic = (bool)pdfFont.Italic.Val;
            }
            if (italic)
            {
                var italicProperties = new Italic(){ Val = italic };
                runProperties.Append(italicProperties);
            }

            bool bold = false;
            if (pdfFont.Bold != null)
            {
                bold = (bool)pdfFont.Bold.Val;
            }
            if (bold)
            {
                var boldProperties = new Bold(){ Val = bold };
                runProperties.Append(boldProperties);
            }

            bool strike = false;
            if (pdfFont.Strike != null)
            {
                strike = (bool)pdfFont.Strike.Val;
            }
            if (strike)
            {
                var strikeProperties = new Strike(){ Val = strike };
                runProperties.Append(strikeProperties);
            }

            run.Append(runProperties);
        }
   }
}
