/*
 * Loads the source XML through GALBEVANWorkbook using XmlCatalogPath, then passes the loaded
 * workbook, XlsxPath and the three indent and font flags to ConvertWorkbook to write the xlsx.
 */
using BraviNix;

namespace Pdf2XlsxConverter
{
    public class P2XConverter
    {
        public  string XmlCatalogPath { get; set; }
        public  string XlsxPath       { get; set; }          // 変換後のパス
        public bool   IsNotConvFontW  { get; set; }         // 変換処理に使うフォント名をWで変換しない
        public bool   IsNotUseIndent  { get; set; }         // 文字列の水平方向の位置をIndentで調整しない
        public bool   IsRightIndent   { get; set; }          // Indent調整の優先間隔を右側の間隔に調整する

        public void Transform()
        {
            GALBEVANWorkbook apdfWorkbook = new GALBEVANWorkbook()
            {
                XMLCatalogPath = XmlCatalogPath,
            };
            try
            {
                // The source workbook must be transformed first so that ConvertWorkbook reads
                // populated sheets.
                apdfWorkbook.Transform();

                ConvertWorkbook convertWorkbook = new ConvertWorkbook()
                {
                    PdfWorkbook = apdfWorkbook,
                    XlsxPath = XlsxPath,
                    IsNotConvFontW = IsNotConvFontW,
                    IsNotUseIndent = IsNotUseIndent,
                    IsRightIndent = IsRightIndent,
                };
                convertWorkbook.Transform();
            }
            catch (Exception e)
            {
                // Errors from ConvertWorkbook were already printed there, so they appear twice
                // before being rethrown.
                Console.WriteLine(e.Message);
                throw;
            }
        }
    }
}
