/*
 * Console text for the tool: prefixes and suffixes that Program joins into error and warning
 * lines, the one accepted output-format token, and the help screen. A parameter error is built as
 * CommandExe + Fatal + ParameterError + "-" + option + " :" + one of the two value suffixes, all
 * on one line. Changing these strings changes console output only, except FormatTypeXlsx, which -p
 * is compared against.
 */
namespace AHPDFtoCellsCmd
{
    static class Constants
    {
        /// <summary>
        /// Suffix used by MessageParameterNoValue when an option that needs a value is the last
        /// argument.
        /// </summary>
        public const string NotParameterValue = "パラメータの値が設定されていません。";
        /// <summary>
        /// Suffix used by MessageParameterIllegalValue and for unrecognized arguments in
        /// ParseParameters.
        /// </summary>
        public const string ErrorParameterValue = "パラメータの値に誤りがあります。";
        public const string CommandName = "TblAHPDFtoCellsCmd.exe";
        /// <summary>
        /// DisplayMessage writes this before every message with Write, so the message continues on
        /// the same line with no space.
        /// </summary>
        public const string CommandExe = "TblAHPDFtoCellsCmd :";
        public const string NormalFinish = "正常終了しました。";
        /// <summary>
        /// Precedes parse errors and conversion failures, all of which end with exit code -1.
        /// </summary>
        public const string Fatal = "FATAL:";
        public const string ErrorCode = "Error Code :";
        public const string NotParameterPdf = "-d PDFファイル が未指定です。";
        public const string NotParameterExcel = "-o Excelファイル が未指定です。";
        public const string NotParameterFormat = "-p 出力先フォーマット が未指定です。";
        /// <summary>
        /// Printed by CheckConflict, which in this code fires only when both clipping switches are
        /// set.
        /// </summary>
        public const string ConflictParameter = "cptxt/cptxtadd、noindent/noalignの指定が重複または矛盾した場合に発行します。";
        public const string ParameterError = "パラメータエラー :";
        /// <summary>
        /// Precedes converter warnings, which are printed after a conversion that still returns 0.
        /// </summary>
        public const string Warning = "WARNING:";
        public const string FormatTypeXlsx = "@XLSX";
        /// <summary>
        /// Printed in folder mode when the -o directory does not exist.
        /// </summary>
        public const string InvalidXlsxFolder = "出力先フォルダーが不正です。";
        /// <summary>
        /// Printed one line per entry by DisplayHelp, both when the tool runs with no arguments and
        /// for -h, -? or -help.
        /// </summary>
        static public string[] HelpMessage = 
        {
            "Usage: TblAHPDFtoCellsCmd [-Parameter]",
            "",
            "<Required>",
            " -d PDF-File            : Specifies the path name of the PDF file.",
            " -o Output-File         : Specifies the path name of the output file.",
            " -p Output-Format       : Specifies the output format of the output file.",
            "                        : When \"@XLSX\" is specified, result is output as Excel(xlsx).",
            "",
            "<Optional>",
            " -i Option-Setting-File : Specifies the path name of \"Option Setting File\".",
            " -pwd Password-Text     : Specifies the password for the PDF (must be within 32 bytes).",
            " -page Page-Range       : Specifies the page range of input PDF file.",
            " -ow                    : Overwrites when the existing file is same name.",
            " -nfw                   : Converts without considering the width of the font.",
            " -noimg                 : Does not output the image.",
            " -noalign               : Does not provide horizontal alignment within the cell.", //2016.11.08
            " -noindent              : Does not indent in the cell.",                            //2017.06.21
            " -chwtxt                : Change the white text color.",                            //2016.11.08
            "                        : (example)  -chwtxt  r64 g128 b255",                       //2016.11.08
            " -cptxt                 : Clips the text.",                                         //2016.11.08
            " -cptxtadd              : Clips the text and finally add the text in the clipping area.",//2016.11.08
            " -minvline              : Specifies the minimum length of the vertical ruled line.(unit:Millimeter)", //2019.11.26
            "                        : (example)  -minvline  4.23",                              //2019.11.26
            " -minhline              : Specifies the minimum length of the horizontal ruled line.(unit:Millimeter)", //2019.11.26
            "                        : (example)  -minhline  3.0",                               //2019.11.26
            " -rightindent           : Output right indent to cell.",                            //2021.04.08
            " -noadjustlineh         : Do not correct line height.",                             //221.11.25
            "",
            "<Others>",
            " -v                     : Shows the version and license information.",
            " -h or -?               : Shows this help message." };
    }
}
