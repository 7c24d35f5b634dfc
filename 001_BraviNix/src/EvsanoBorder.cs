/*
 * Holds one border's type, width and colour, read from an XML element's attributes and its direct
 * "color" children. Callers build it, call load, then read the values through the getters; dump
 * prints them and hands the nested colour one level deeper.
 */
using System.Xml;

namespace BraviNix
{
    public class EvsanoBorder
    {
        private string m_type;
        private float m_width;
        private EvsanoColor m_color;
        public void dump(int level)
        {
            DumpHelper.dump(level, "EvsanoBorder");
            DumpHelper.dump(level + 1, "m_type:" + m_type);
            DumpHelper.dump(level + 1, "m_width:" + m_width.ToString());
            m_color.dump(level + 1);
        }
        public EvsanoBorder()
        {
            m_type = "";
            m_width = 0.0f;
            m_color = new EvsanoColor();
        }
        public EvsanoBorder(EvsanoBorder val)
        {
            m_type = val.m_type;
            m_width = val.m_width;
            // The colour object is shared, not copied, so a later load on either border's colour
            // changes what both report.
            m_color = val.m_color;
        }
        public EvsanoBorder Clone()
        {
            return (EvsanoBorder)MemberwiseClone();
        }
        public void load(System.Xml.XmlElement currentElem)
        {
            NoExcptionParse noe = new NoExcptionParse();
            string attr;
            attr = currentElem.GetAttribute("border-type", currentElem.NamespaceURI);
            m_type = attr;
            attr = currentElem.GetAttribute("width", currentElem.NamespaceURI);
            m_width = noe.Parse(attr, 0.0f);
            // Only direct children are scanned. A "color" child reloads m_color in place, so when
            // several appear the last one's attributes win, and with none the colour keeps
            // whatever it held before.
            System.Xml.XmlNode node = currentElem.FirstChild;
            do
            {
                if (node != null)
                {
                    if (node is System.Xml.XmlElement elem)
                    {
                        if (elem.LocalName == "color")
                        {
                            m_color.load(elem);
                        }
                    }
                    node = node.NextSibling;
                }
            } while (node != null);
        }
        public string getType()
        {
            return m_type;
        }
        public float getWidth()
        {
            return m_width;
        }
        public EvsanoColor getColor()
        {
            return m_color;
        }
    }
}
