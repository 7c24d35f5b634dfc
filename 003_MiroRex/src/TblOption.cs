/*
 * Holds all settings and results for one conversion. Pdf2GalbeVanXmlsx.Transform reads the flags,
 * paths, colour and line-length values, and PageRange appends warning codes to it.
 */
using System.Collections.Generic;

namespace MiroRex
{
    public class TblOption
    {
        /// <summary>
        /// The lists are public fields with no initialiser, so each is null until the caller
        /// assigns it.
        /// </summary>
        public List<OptRotate> RotateList;
        public List<OptTrimming> TrimmingList;
        public List<OptPages> PagesList;
        /// <summary>
        /// PageRange.RangeCheck adds codes here without a null check, so this must be assigned
        /// first.
        /// </summary>
        public List<ErrorCode> WarningErrorList;
        public bool IsSheetMerge { get; set; }
        public bool IsNoImage { get; set; }
        public bool IsVerticalCellMerge { get; set; }
        public bool IsTextBox { get; set; }
        public bool IsEvaluation { get; set; }
        public bool IsSetPages { get; set; }
        public string? PdfPath { get; set; }
        public string? XlsxPath { get; set; }
        public string? Password { get; set; }
        public string? XmlPath { get; set; }
        /// <summary>
        /// Transform passes this as the last page, converting pages 1 to PageCount.
        /// </summary>
        public int PageCount { get; set; }
        public bool IgnoreCopyProtect { get; set; }
        public bool IsInputPassword { get; set; }
        public string? TempFolder { get; set; }
        public bool IsConvFontW { get; set; }
        public bool IsClippingText { get; set; }
        public bool IsClippingTextAndAdd { get; set; }
        public bool IsNotUseAlignment { get; set; }
        public bool IsNotUseIndent { get; set; }

        public bool IsChangeWhiteChar { get; set; }
        /// <summary>
        /// These three values are passed unchanged to the native call together with
        /// IsChangeWhiteChar.
        /// </summary>
        public int Red { get; set; }
        public int Green { get; set; }
        public int Blue { get; set; }

        public bool IsSetMinVlineLength { get; set; }
        /// <summary>
        /// Transform multiplies this by 2.83465 before passing it; for example, 10 becomes 28.3465.
        /// </summary>
        public float MinVlineValue { get; set; }

        public bool IsSetMinHlineLength { get; set; }
        public float MinHlineValue { get; set; }
        public bool IsRightIndent { get; set; }
        public bool IsNoAdjustLineHeight { get; set; }
    }
}
