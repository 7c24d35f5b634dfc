/*
 * Stores a colour as three strings taken verbatim from the "c-name", "rgb" and "c-original"
 * attributes of an XML element, with no parsing or validation. Other classes embed one and call
 * load on a child element.
 */
using System.Xml;

namespace BraviNix
{
    public class EvsanoColor
    {
        private string m_name;
        private string m_rgb;
        private string m_original;
        public void dump(int level)
        {
            DumpHelper.dump(level, "EvsanoColor");
            DumpHelper.dump(level + 1, "m_name:" + m_name);
            DumpHelper.dump(level + 1, "m_rgb:" + m_rgb);
            DumpHelper.dump(level + 1, "m_original:" + m_original);
        }
        public EvsanoColor()
        {
            m_name = "";
            m_rgb = "";
            m_original = "";
        }
        public EvsanoColor(EvsanoColor val)
        {
            m_name = val.m_name;
            m_rgb = val.m_rgb;
            m_original = val.m_original;
        }
        public EvsanoColor Clone()
        {
            return (EvsanoColor)MemberwiseClone();
        }
        /// <summary>
        /// Every field is overwritten, so a missing attribute resets its field to the empty string
        /// rather than keeping an earlier value. This is why a later "color" child fully replaces
        /// an earlier one in classes that reload the same instance.
        /// </summary>
        public void load(System.Xml.XmlElement currentElem)
        {
            string attr;
            attr = currentElem.GetAttribute("c-name", currentElem.NamespaceURI);
            m_name = attr;
            attr = currentElem.GetAttribute("rgb", currentElem.NamespaceURI);
            m_rgb = attr;
            attr = currentElem.GetAttribute("c-original", currentElem.NamespaceURI);
            m_original = attr;
        }
        public string getName()
        {
            return m_name;
        }
        public string getRgb()
        {
            return m_rgb;
        }
        public string getOriginal()
        {
            return m_original;
        }
    }
}
