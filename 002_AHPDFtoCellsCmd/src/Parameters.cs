/*
 * Option names recognized after a leading - or /. ParameterCheck lowercases the argument and
 * compares it exactly, so every value here must stay lowercase or it can never match.
 * ParseParameters tests the names in a fixed if/else order and the first match wins, so a
 * duplicate name would leave the later branch unreachable.
 */
namespace AHPDFtoCellsCmd
{
    static class Parameters
    {
        /// <summary>
        /// Maps to -i. Its value is stored as CmdOption.XmlFile and passed to the converter as the
        /// option file path.
        /// </summary>
        public const string Imformation = "i";
        public const string Input = "d";
        public const string Output = "o";
        public const string Format = "p";
        public const string Page = "page";
        public const string Version = "v";
        public const string Password = "pwd";
        public const string NotUseFontWidth = "nfw";
        public const string OverWride = "ow";
        /// <summary>
        /// Makes Main read -d and -o as directories instead of files.
        /// </summary>
        public const string Folder = "f";
        public const string Help1 = "h";
        public const string Help2 = "?";
        public const string Help3 = "help";
        public const string ChangeWhiteText = "chwtxt";             // 白文字変換 色指定 //2016.11.08;
        public const string ClippingText = "cptxt";                  // 文字クリップ 罫線生成しない
        public const string ClippingTextAndAdd = "cptxtadd";         // 文字クリップ 罫線生成する
        public const string NotUseAlignment = "noalign";             // 横方向整列しない 2016.11.08
        public const string NotUseIndent = "noindent";               // 字下げしない 2017.06.21
        public const string MinVerticalLine = "minvline";            // 縦罫線の最小長さ 2019.11.26
        public const string MinHorizontalLine = "minhline";          // 横罫線の最小長さ 2019.11.26
        public const string NoImage = "noimg";                       // イメージ出力を抑止する 2021.03.02
        public const string RightIndent = "rightindent";             // 右インデント 2021.04.08
        public const string NoAdjustLineHeight = "noadjustlineh";    // 221.11.25
    }
}
