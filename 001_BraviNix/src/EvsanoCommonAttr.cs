/*
 * Holds the name, parent and style type strings copied straight from an XML element's attributes;
 * nothing is parsed or checked, and dump prints the three values under a heading.
 */
using System.Xml;

namespace BraviNix
{
    public class EvsanoCommonAttr
    {
        private string m_name;
        private string m_parent;
        private string m_styleType;
        public void dump(int level)
        {
            DumpHelper.dump(level, "EvsanoCommonAttr");
            DumpHelper.dump(level + 1, "m_name:" + m_name);
            DumpHelper.dump(level + 1, "m_parent:" + m_parent);
            DumpHelper.dump(level + 1, "m_styleType:" + m_styleType);
        }
        public EvsanoCommonAttr()
        {
            m_name = "";
            m_parent = "";
            m_styleType = "";
        }
        /// <summary>
        /// All fields are strings and the class has no setters, so the copy constructor and Clone
        /// both give objects that cannot affect the original.
        /// </summary>
        public EvsanoCommonAttr(EvsanoCommonAttr val)
        {
            m_name = val.m_name;
            m_parent = val.m_parent;
            m_styleType = val.m_styleType;
        }
        public EvsanoCommonAttr Clone()
        {
            return (EvsanoCommonAttr)MemberwiseClone();
        }
        /// <summary>
        /// Reads attributes in the element's own namespace URI. Any attribute that is absent comes
        /// back from GetAttribute as the empty string and replaces the old value.
        /// </summary>
        public void load(System.Xml.XmlElement currentElem)
        {
            string attr;
            attr = currentElem.GetAttribute("name", currentElem.NamespaceURI);
            m_name = attr;
            attr = currentElem.GetAttribute("parent", currentElem.NamespaceURI);
            m_parent = attr;
            attr = currentElem.GetAttribute("style-type", currentElem.NamespaceURI);
            m_styleType = attr;
        }
        public string getName()
        {
            return m_name;
        }
        public string getParent()
        {
            return m_parent;
        }
        public string getStyleType()
        {
            return m_styleType;
        }
    }
}
