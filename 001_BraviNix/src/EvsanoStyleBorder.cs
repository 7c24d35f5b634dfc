/*
 * Extends EvsanoStyle with four EvsanoBorder objects for the top, bottom, left and right edges.
 * borderLoad first lets the base read the common attributes from the element. It then passes each
 * direct border-t, border-b, border-l or border-r child to the matching border's load and ignores
 * other children. borderDump prints the common attributes through styleDump and then each border
 * under a label line.
 */
using System.Xml;


namespace BraviNix
{
    public class EvsanoStyleBorder : EvsanoStyle
    {
        //边框
        private EvsanoBorder m_border_t; //边框（上）
        private EvsanoBorder m_border_b; //边框（下）
        private EvsanoBorder m_border_l; //边框（左）
        private EvsanoBorder m_border_r; //边框（右）

        /// <summary>
        /// styleDump adds a level itself, so the common attributes print at level plus 2, while
        /// each border label and border print at level plus 1.
        /// </summary>
        public void borderDump(int level)
        {
            styleDump(level + 1);
            DumpHelper.dump(level + 1, "m_border_t:");
            m_border_t.dump(level + 1);
            DumpHelper.dump(level + 1, "m_border_b:");
            m_border_b.dump(level + 1);
            DumpHelper.dump(level + 1, "m_border_l:");
            m_border_l.dump(level + 1);
            DumpHelper.dump(level + 1, "m_border_r:");
            m_border_r.dump(level + 1);
        }

        /// <summary>
        /// The implicit base constructor runs first and creates the common attribute object, so
        /// each new instance starts with five fresh objects.
        /// </summary>
        public EvsanoStyleBorder()
        {
            m_border_t = new EvsanoBorder();
            m_border_b = new EvsanoBorder();
            m_border_l = new EvsanoBorder();
            m_border_r = new EvsanoBorder();
        }

        /// <summary>
        /// The base copy constructor runs first and takes the source's common attribute object.
        /// </summary>
        public EvsanoStyleBorder(EvsanoStyleBorder val) : base(val)
        {
            //边框
            this.m_border_t = val.m_border_t; //边框（上）
            this.m_border_b = val.m_border_b; //边框（下）
            this.m_border_l = val.m_border_l; //边框（左）
            this.m_border_r = val.m_border_r; //边框（右）
        }

        /// <summary>
        /// The returned copy shares the common attribute object and all four borders with this one,
        /// since MemberwiseClone copies references.
        /// </summary>
        public EvsanoStyleBorder borderClone()
        {
            styleClone();
           return (EvsanoStyleBorder)this.MemberwiseClone();
        }

        public void borderLoad(XmlElement currentElem)
        {
            // Common attributes are read from the same element before the borders, and the borders
            // are not reset, so a border with no matching child keeps its earlier values.
            styleLoad(currentElem);
            //处理：边框（上、下、左、右）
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
                    // Names are compared by local name, so any namespace prefix on the border
                    // elements is accepted.
                    if (localName == "border-t")
                    {
                        m_border_t.load(subElem);
                    }
                    else if (localName == "border-b")
                    {
                        m_border_b.load(subElem);
                    }
                    else if (localName == "border-l")
                    {
                        m_border_l.load(subElem);
                    }
                    else if (localName == "border-r")
                    {
                        m_border_r.load(subElem);
                    }
                    else
                    {
                    }
                }
                currentNode = currentNode.NextSibling;
            } while (true);
        }

        public EvsanoBorder getBorderT()
        {
            return m_border_t;
        }

        public EvsanoBorder getBorderB()
        {
            return m_border_b;
        }

        public EvsanoBorder getBorderL()
        {
            return m_border_l;
        }

        public EvsanoBorder getBorderR()
        {
            return m_border_r;
        }
    }
}
