namespace MiroRex.Properties
{
    /// <summary>
    /// MiroRexのリソース(Resources.resx)。info4はパスワード画面のアイコン(空白のプレースホルダー)。
    /// </summary>
    internal class Resources
    {
        private static System.Resources.ResourceManager resourceMan;

        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new System.Resources.ResourceManager("MiroRex.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static System.Drawing.Icon info4
        {
            get
            {
                return (System.Drawing.Icon)ResourceManager.GetObject("info4");
            }
        }
    }
}
