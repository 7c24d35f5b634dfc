/*
 * Registers a custom number format code in the workbook stylesheet and returns its id. Transform
 * looks the code up in NumberFormatDictionary by the hash of the code string. A code seen before
 * gets the id recorded earlier; a new code gets a NumberingFormat element appended and recorded.
 * FormatId holds the returned id afterwards.
 */
using BraviNix;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using System.Collections.Generic;
using System.Linq;

namespace Pdf2XlsxConverter
{
    public class ConvertDataFormat
    {
        public string Formatstring { get; set; }

        public int FormatId { get; set; }

        public WorkbookPart  WorkbookPart { get; set; }

        public Dictionary<int, ExpansionNumberFormat> NumberFormatDictionary { get; set; }

        /// <summary>
        /// Returns 0 for an empty code without touching the stylesheet. The NumberingFormats
        /// collection must already exist before a new code is added.
        /// </summary>
        public UInt32Value Transform()
        {
            if (Formatstring.Length == 0)
            {
                return 0;
            }
            var hashNo = Formatstring.GetHashCode();
            if (NumberFormatDictionary.Count == 0 || !NumberFormatDictionary.ContainsKey(hashNo))
            {   // フォーマット形式コードが存在しない場合

                // Ids below 164 are built-in formats, so the first added code gets 164, the second
                // 165, and so on. Count is then set to the number of codes.
                FormatId = WorkbookPart.WorkbookStylesPart.Stylesheet.NumberingFormats.ChildElements.Count + 164;

                // With two codes already present, the new one gets id 166.
                NumberingFormat datatype = new NumberingFormat { NumberFormatId = (uint)FormatId, FormatCode = (StringValue)Formatstring };
                WorkbookPart.WorkbookStylesPart.Stylesheet.NumberingFormats.AppendChild(datatype);

                // Count is set after appending, so it includes the new code.
                WorkbookPart.WorkbookStylesPart.Stylesheet.NumberingFormats.Count = (uint)WorkbookPart.WorkbookStylesPart.Stylesheet.NumberingFormats.ChildElements.Count;

                // フォーマットコードを追加
                ExpansionNumberFormat fm = new ExpansionNumberFormat { NumberFormat = datatype, Index = (uint)FormatId };
                NumberFormatDictionary[hashNo] = fm;
            }
            else
            {   // 辞書からStyleを取得して返す
                ExpansionNumberFormat fm = NumberFormatDictionary[hashNo];
                // A repeated code returns the id stored when it was first added.
                FormatId = (int)DocumentFormat.OpenXml.UInt32Value.ToUInt32(fm.Index);
            }
            return (uint)FormatId;
        }
    }
}
