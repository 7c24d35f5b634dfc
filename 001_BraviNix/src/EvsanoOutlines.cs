/*
 * Reads an outline root element: its own id, child count and first and last child ids, plus every
 * direct outline child, stored in a dictionary keyed by that child's outline-id. The ids held in
 * each EvsanoOutline can be resolved through getOutlineUseId, which returns a shared placeholder
 * with all-zero fields for an unknown id instead of throwing. load rebuilds the dictionary on each
 * call. dump prints the root fields and then every stored outline in the dictionary's enumeration
 * order.
 */
using System.Collections.Generic;
using System.Xml;


namespace BraviNix
{
    public class EvsanoOutlines
    {
        private int m_id;
        private int m_child_count;
        private int m_child_first;
        private int m_child_last;
        private Dictionary<int, EvsanoOutline> m_outlineDic;
        /// <summary>
        /// Every lookup miss returns this same instance, built once per object.
        /// </summary>
        private EvsanoOutline m_null_outline;

        public void dump(int level)
        {
            DumpHelper.dump(level, "EvsanoOutlines");
            DumpHelper.dump(level + 1, "m_id:" + m_id.ToString());
            DumpHelper.dump(level + 1, "m_child_count:" + m_child_count.ToString());
            DumpHelper.dump(level + 1, "m_child_first:" + m_child_first.ToString());
            DumpHelper.dump(level + 1, "m_child_last:" + m_child_last.ToString());
            DumpHelper.dump(level + 1, "m_outlineDic.Count:" + m_outlineDic.Count.ToString());
            foreach (EvsanoOutline outlineVal in m_outlineDic.Values)
            {
                outlineVal.dump(level + 1);
            }
        }

        public EvsanoOutlines()
        {
            m_id = 0;
            m_child_count = 0;
            m_child_first = 0;
            m_child_last = 0;
            m_outlineDic = new Dictionary<int, EvsanoOutline>();
            m_null_outline = new EvsanoOutline();
        }

        /// <summary>
        /// The entries themselves are not copied: both objects hold the same EvsanoOutline
        /// instances.
        /// </summary>
        public EvsanoOutlines(EvsanoOutlines val)
        {
            this.m_id = val.m_id;
            this.m_child_count = val.m_child_count;
            this.m_child_first = val.m_child_first;
            this.m_child_last = val.m_child_last;
            this.m_null_outline = new EvsanoOutline();
            m_outlineDic = new Dictionary<int, EvsanoOutline>();
            foreach (KeyValuePair<int, EvsanoOutline> pair in val.m_outlineDic)
            {
                m_outlineDic.Add(pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// The clone gets its own dictionary, so loading the clone leaves the original's entries.
        /// </summary>
        public EvsanoOutlines Clone()
        {
            return new EvsanoOutlines(this);
        }

        public void load(XmlElement currentElem)
        {
            NoExcptionParse parse = new NoExcptionParse();
            #region 处理自己的属性
            string strValue = currentElem.GetAttribute("outline-id", currentElem.NamespaceURI);
            m_id = parse.Parse(strValue, 0);
            strValue = currentElem.GetAttribute("child-count", currentElem.NamespaceURI);
            m_child_count = parse.Parse(strValue, 0);
            strValue = currentElem.GetAttribute("child-first", currentElem.NamespaceURI);
            m_child_first = parse.Parse(strValue, 0);
            strValue = currentElem.GetAttribute("child-last", currentElem.NamespaceURI);
            m_child_last = parse.Parse(strValue, 0);
            #endregion
            // Clearing first makes a second load replace, not merge with, the entries of the
            // first.
            m_outlineDic.Clear();
            XmlNode currentNode = currentElem.FirstChild;
            do
            {
                if (currentNode == null)
                {
                    break;
                }
                XmlElement subElem = currentNode as XmlElement;
                // Only direct children with local name outline are read; elements nested deeper
                // are not visited.
                if (subElem != null && subElem.LocalName == "outline")
                {
                    //处理子元素：outline
                    EvsanoOutline outlineVal = new EvsanoOutline();
                    outlineVal.load(subElem);
                    // Dictionary.Add throws ArgumentException on a duplicate key, so two outlines
                    // with the same outline-id, or two whose id is missing and so both 0, end the
                    // load with only the entries read so far.
                    m_outlineDic.Add(outlineVal.getId(), outlineVal);
                }
                currentNode = currentNode.NextSibling;
            } while (true);
        }

        public int getId()
        {
            return m_id;
        }

        public int getChildCount()
        {
            return m_child_count;
        }

        public int getChildFirst()
        {
            return m_child_first;
        }

        public int getChildLast()
        {
            return m_child_last;
        }

        public int getNumberOfOutline()
        {
            return m_outlineDic.Count;
        }

        public EvsanoOutline getOutlineUseId(int id)
        {
            // getOutlineUseId(5) returns the child loaded with outline-id 5; an id with no entry,
            // such as a 0 link when no outline has id 0, returns m_null_outline.
            if(m_outlineDic.ContainsKey(id)){
                return m_outlineDic[id];
            }
            return m_null_outline;
        }
    }
}
