namespace MiroRex
{
    /// <summary>
    /// MaxPage bounds every page selection in PageRange. When it is 0, the all-pages fallback list
    /// is empty.
    /// </summary>
    public class DocInfo
    {
        /// <summary>
        /// PDFファイル総ページ数
        /// </summary>
        public int MaxPage { get; set; }
        /// <summary>
        /// 変更許可
        /// </summary>
        public bool IsModifyAllowed { get; set; }
        /// <summary>
        /// 抽出の許可
        /// </summary>
        public bool IsTrimmingAllowed { get; set; }
        /// <summary>
        /// 抽出の許可（アクセシビリティのみ）
        /// </summary>
        public bool IsCopyProtect { get; set; }
    }
}
