/*
 * Static constants for the converter: resource names derived from ProgName, sizes in points, page
 * dimensions and size codes, default font names, ids and charset, black as an RGB hex value, and
 * unit factors.
 */
using DocumentFormat.OpenXml;

namespace Pdf2XlsxConverter
{
    public class P2XConst
    {
        public P2XConst() { }
        public static string ProgName             { get; } = "Pdf2Xlsx";
        /// <summary>
        /// These derive from ProgName, giving "resources/Pdf2XlsxMessages",
        /// "resources/Pdf2XlsxUsage" and "pdf2xlsx.usage.example".
        /// </summary>
        public static string MessageResourceName  { get; } = $"resources/{ProgName}Messages";
        public static string UsageResourceName    { get; } = $"resources/{ProgName}Usage";
        public static string UsegeExampleKey      { get; } = $"{ProgName.ToLower()}.usage.example";

        // pt
        public static double MinFontSize      { get; } = 2;
        public static double SpaceFontSize    { get; } = 8;
        public static double DefaultFontSize  { get; } = 11;
        public static double DefaultSpaceWidth { get; } = 4;
        public static double DefaultCrSize { get; } = 8;
        // Note: CR についてもAHPDF XML はCR を改行で出力するインデントのスプレッド値が CRのスプレッド値より大きくなる位置関係なっているように見える。
        //       他のサンプルがないのでこのテーブルを変換したときに整合がとれるように改行を補間しないように調整した。 
        public static double MinCRInsertSize  { get; } = 4;
        public static double MinRowHeight     { get; } = 8;        
        public static double ColumnWidthMax  { get; } = 255;
        public static double ColumnWidthMin  { get; } = 2;
        /// <summary>
        /// ConvertWorkbook multiplies this by WidthUnit 5.5 to get a default column width of 46.09
        /// points.
        /// </summary>
        public static double DefaultColumnWidth { get; } = 8.38; // pt
        public static double DefaultRowHeight   { get; } = 18.75;
        /// <summary>
        /// Page widths and heights are in points, for example A4 at 595.2 × 841.92; A3's width
        /// equals A4's height.
        /// </summary>
        public static double WidthA2 { get; } = 1190.64;
        public static double WidthA3 { get; } = 841.92;
        public static double WidthA4 { get; } = 595.2;
        public static double WidthA5 { get; } = 419.52;
        public static double WidthB4 { get; } = 728.4;
        public static double WidthB5 { get; } = 516;
        public static double HeightA2 { get; } = 1684;
        public static double HeightA3 { get; } = 1190.64;
        public static double HeightA4 { get; } = 841.92;
        public static double HeightA5 { get; } = 595.2;
        public static double HeightB4 { get; } = 1031.81;
        public static double HeightB5 { get; } = 728.4;
        public static uint SizeA2 { get; } = 66;
        public static uint SizeA3 { get; } = 8;
        public static uint SizeA4{ get; } = 9;
        public static uint SizeA5 { get; } = 11;
        public static uint SizeB4 { get; } = 12;
        public static uint SizeB5 { get; } = 13;
        /// <summary>
        /// Unlike the get-only properties above, these are plain static fields, so code anywhere
        /// can reassign them at run time.
        /// </summary>
        public static string DefaultJapaneseFont = "MS-PMincho";
        public static string DefaultEnglishFont  = "Times New Roman";
        public static HexBinaryValue ColorBlack = "FF000000";
        /// <summary>
        /// Index 1 is the Japanese default font that ConvertWorkbook inserts at font position 1.
        /// </summary>
        public static int DefaultFontId     = 1;
        public static int DefaultFontFamily = 4;
        public static int DefaultCharSet    = 128;
        
        /// <summary>
        /// With 72 points per inch, this gives 12700 × 72 = 914400 EMU per inch.
        /// </summary>
        public static int EmuPerPoint { get; } = 12700; // 12700emu = 1pts
        public static int PointPerInch { get; } = 72;
        // カラム幅の1がExcelでは54で表示されるのでそれを5.4.×10=54
        public static double WidthUnit { get; } = 5.5;
    }
}
