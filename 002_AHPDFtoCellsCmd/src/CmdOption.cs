/*
 * Holds every command-line setting in one mutable object. Main fills in the defaults,
 * ParseParameters overwrites them from the arguments, and Convert copies them onto a fresh
 * converter for each file.
 */
namespace AHPDFtoCellsCmd
{
    public class CmdOption
    {
        public string PdfPath { get; set; }
        public string XlsxPath { get; set; }
        public string Password { get; set; }
        public string XmlFile { get; set; }
        public string FormatType { get; set; }
        /// <summary>
        /// The raw -page text, kept unparsed. ParsePage only checks its syntax, and this string
        /// goes to the converter unchanged.
        /// </summary>
        public string Page { get; set; }
        public bool OverWrite { get; set; }
        public bool UsefontW { get; set; }
        public bool FolderSpecification { get; set; }
        /// <summary>
        /// Set true by any valid chwtxt color value. The three channel values below are sent only
        /// when this is true.
        /// </summary>
        public bool ChangeWhiteTextColor { get; set; }
        public int ChangeColorRed { get; set; }
        public int ChangeColorGreen { get; set; }
        public int ChangeColorBlue { get; set; }
        public bool IsClippingText { get; set; }
        public bool IsClippingTextAndAdd { get; set; }
        public bool IsNotUseAlignment { get; set; }
        public bool IsNotUseIndent { get; set; }
        public bool IsMinVlineLength { get; set; }
        public float MinVlineValue { get; set; }
        public bool IsMinHlineLength { get; set; }
        public float MinHlineValue { get; set; }
        public bool NoImage { get; set; }
        public bool IsRightIndent { get; set; }
        public bool IsNoAdjustLineHeight { get; set; }
    }
}
