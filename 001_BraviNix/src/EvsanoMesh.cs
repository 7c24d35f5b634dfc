/*
 * Holds a mesh description: a type string, an integer depth and two EvsanoColor objects, one for
 * mesh-color and one for mesh-back-color. load reads type and depth from attributes, with depth
 * falling back to 0, and then passes each matching direct child to the corresponding color's own
 * load. dump prints type and depth and then has each color print itself one level deeper.
 */
using System;
using System.Xml;


namespace BraviNix
{
    public class EvsanoMesh
    {
        private String m_type;
        private int m_depth;
        private EvsanoColor m_color;
        private EvsanoColor m_back_color;

        public void dump(int level)
        {
            DumpHelper.dump(level, "EvsanoMesh");
            DumpHelper.dump(level + 1, "m_type:" + m_type);
            DumpHelper.dump(level + 1, "m_depth:" + m_depth.ToString());
            m_color.dump(level + 1);
            m_back_color.dump(level + 1);
        }

        public EvsanoMesh()
        {
            m_type = "";
            m_depth = 0;
            m_color = new EvsanoColor();
            m_back_color = new EvsanoColor();
        }

        /// <summary>
        /// Only references are copied, so the new mesh and val share both color objects; the
        /// MemberwiseClone in Clone shares them the same way.
        /// </summary>
        public EvsanoMesh(EvsanoMesh val)
        {
            this.m_type = val.m_type;
            this.m_depth = val.m_depth;
            this.m_color = val.m_color;
            this.m_back_color = val.m_back_color;
        }

        public EvsanoMesh Clone()
        {
            return (EvsanoMesh)this.MemberwiseClone();
        }

        public void load(XmlElement currentElem)
        {
            NoExcptionParse parse = new NoExcptionParse();
            string strValue = currentElem.GetAttribute("mesh-type", currentElem.NamespaceURI);
            m_type = strValue;
            strValue = currentElem.GetAttribute("mesh-depth", currentElem.NamespaceURI);
            m_depth = parse.Parse(strValue, 0);
            // Walks direct children only, and the colors are not reset first, so a color with no
            // matching child keeps its earlier values.
            XmlNode currentNode = currentElem.FirstChild;
            do
            {
                if (currentNode == null)
                {
                    break;
                }
                XmlElement subElem = currentNode as XmlElement;
                if (subElem != null)
                {
                    string localName = subElem.LocalName;
                    // Other element names and non-element nodes are skipped.
                    if (localName == "mesh-color")
                    {
                        m_color.load(subElem);
                    }
                    else if (localName == "mesh-back-color")
                    {
                        m_back_color.load(subElem);
                    }
                    else
                    {
                    }
                }
                currentNode = currentNode.NextSibling;
            } while (true);
        }

        public String getType()
        {
            return m_type;
        }

        public int getdepth()
        {
            return m_depth;
        }

        public EvsanoColor getColor()
        {
            return m_color;
        }

        public EvsanoColor getBackColor()
        {
            return m_back_color;
        }
    }
}
