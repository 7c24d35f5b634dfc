namespace MiroRex.Properties
{
    /// <summary>
    /// MiroRexのリソース。info4はパスワード画面のアイコン(空白のプレースホルダー)。
    /// </summary>
    internal class Resources
    {
        internal static System.Drawing.Icon info4
        {
            get
            {
                using (var stream = typeof(Resources).Assembly.GetManifestResourceStream("MiroRex.Properties.info4.ico"))
                {
                    return new System.Drawing.Icon(stream);
                }
            }
        }
    }
}
