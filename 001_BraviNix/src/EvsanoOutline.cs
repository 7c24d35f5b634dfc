/*
 * Holds one outline entry as flat data: an id, a title, a child count and integer ids that point
 * at its parent, its previous and next siblings and its first and last children. The links are
 * only numbers, so following one means resolving the id elsewhere, for example through
 * EvsanoOutlines.getOutlineUseId. load fills every field from attributes, and dump prints them one
 * per line.
 */
using System;
using System.Xml;


namespace BraviNix
{
    public class EvsanoOutline
    {
        private int m_id;
        private int m_child_count;
        private int m_child_first;
        private int m_child_last;
        /// <summary>
        /// A link of 0 looks the same as a missing attribute, since both the constructor and the
        /// fallback in load use 0.
        /// </summary>
        private int m_parent;
        private int m_previous;
        private int m_next;
        private String m_title;

        public void dump(int level)
        {
            DumpHelper.dump(level, "EvsanoOutline");
            DumpHelper.dump(level + 1, "m_id:" + m_id.ToString());
            DumpHelper.dump(level + 1, "m_child_count:" + m_child_count.ToString());
            DumpHelper.dump(level + 1, "m_child_first:" + m_child_first.ToString());
            DumpHelper.dump(level + 1, "m_child_last:" + m_child_last.ToString());
            DumpHelper.dump(level + 1, "m_parent:" + m_parent.ToString());
            DumpHelper.dump(level + 1, "m_previous:" + m_previous.ToString());
            DumpHelper.dump(level + 1, "m_next:" + m_next.ToString());
            DumpHelper.dump(level + 1, "m_title:" + m_title);
        }

        public EvsanoOutline()
        {
            m_id = 0;
            m_child_count = 0;
            m_child_first = 0;
            m_child_last = 0;
            m_parent = 0;
            m_previous = 0;
            m_next = 0;
            m_title = "";
        }

        /// <summary>
        /// Every field is an int or an immutable string, so this copy and the MemberwiseClone in
        /// Clone both behave as independent objects.
        /// </summary>
        public EvsanoOutline(EvsanoOutline val)
        {
            this.m_id = val.m_id;
            this.m_child_count = val.m_child_count;
            this.m_child_first = val.m_child_first;
            this.m_child_last = val.m_child_last;
            this.m_parent = val.m_parent;
            this.m_previous = val.m_previous;
            this.m_next = val.m_next;
            this.m_title = val.m_title;
        }

        public EvsanoOutline Clone()
        {
            return (EvsanoOutline)this.MemberwiseClone();
        }

        /// <summary>
        /// Each numeric attribute goes through NoExcptionParse with default 0, so child-count="abc"
        /// or a missing parent gives 0 instead of throwing; the title is stored exactly as
        /// GetAttribute returns it.
        /// </summary>
        public void load(XmlElement currentElem)
        {
            NoExcptionParse parse = new NoExcptionParse();
            // outline-id becomes the key under which EvsanoOutlines stores this entry.
            string strValue = currentElem.GetAttribute("outline-id", currentElem.NamespaceURI);
            m_id = parse.Parse(strValue, 0);
            strValue = currentElem.GetAttribute("child-count", currentElem.NamespaceURI);
            m_child_count = parse.Parse(strValue, 0);
            strValue = currentElem.GetAttribute("child-first", currentElem.NamespaceURI);
            m_child_first = parse.Parse(strValue, 0);
            strValue = currentElem.GetAttribute("child-last", currentElem.NamespaceURI);
            m_child_last = parse.Parse(strValue, 0);
            strValue = currentElem.GetAttribute("parent", currentElem.NamespaceURI);
            m_parent = parse.Parse(strValue, 0);
            strValue = currentElem.GetAttribute("previous", currentElem.NamespaceURI);
            m_previous = parse.Parse(strValue, 0);
            strValue = currentElem.GetAttribute("next", currentElem.NamespaceURI);
            m_next = parse.Parse(strValue, 0);
            strValue = currentElem.GetAttribute("title", currentElem.NamespaceURI);
            m_title = strValue;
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

        public int getParent()
        {
            return m_parent;
        }

        public int getPrevious()
        {
            return m_previous;
        }

        public int getNext()
        {
            return m_next;
        }

        public String getTitle()
        {
            return m_title;
        }
    }
}
