/*
 * Models a table cell read from XML: its rectangle, data type, column and row span, style id and
 * the text runs it contains. load fills the rectangle from the cell element itself, then the
 * scalar attributes, then rebuilds the run list from direct "run" children, each loaded by its own
 * EvsanoRun. The getters expose the results, and dump prints them with nested objects one level
 * deeper.
 */
using System.Xml;
using System.Collections.Generic;

namespace BraviNix
{
    public class EvsanoCell
    {
        private EvsanoRect m_rect;
        private string m_data_type;
        private int m_start_column;
        private int m_end_column;
        private int m_start_row;
        private int m_end_row;
        private string m_sid;
        /// <summary>
        /// Holds the runs in document order; getRun indexes this list, so valid indices run from 0
        /// to getNumberOfRun() minus one.
        /// </summary>
        private List<EvsanoRun> m_runList;
        public void dump(int level)
        {
            DumpHelper.dump(level, "EvsanoCell");
            m_rect.dump(level + 1);
            DumpHelper.dump(level + 1, "m_data_type:" + m_data_type);
            DumpHelper.dump(level + 1, "m_start_column:" + m_start_column.ToString());
            DumpHelper.dump(level + 1, "m_end_column:" + m_end_column.ToString());
            DumpHelper.dump(level + 1, "m_start_column:" + m_start_column.ToString());
            DumpHelper.dump(level + 1, "m_start_row:" + m_start_row.ToString());
            DumpHelper.dump(level + 1, "m_end_row:" + m_end_row.ToString());
            DumpHelper.dump(level + 1, "m_sid:" + m_sid);
            DumpHelper.dump(level + 1, "m_runList.Count:" + m_runList.Count.ToString());
            for (int i = 0; i < m_runList.Count; i++) m_runList[i].dump(level + 1);
        }
        public EvsanoCell()
        {
            m_rect = new EvsanoRect();
            m_data_type = "";
            m_start_column = 0;
            m_end_column = 0;
            m_start_row = 0;
            m_end_row = 0;
            m_sid = "";
            m_runList = new List<EvsanoRun>();
        }
        public EvsanoCell(EvsanoCell val)
        {
            // The copy shares the rectangle and every run object with val; only the list holding
            // the runs is new, so adding to one cell's list does not change the other.
            m_rect = val.m_rect;
            m_data_type = val.m_data_type;
            m_start_column = val.m_start_column;
            m_end_column = val.m_end_column;
            m_start_row = val.m_start_row;
            m_end_row = val.m_end_row;
            m_sid = val.m_sid;
            m_runList = new List<EvsanoRun>();
            for (int i = 0; i < val.m_runList.Count; i++) m_runList.Add(val.m_runList[i]);
        }
        public EvsanoCell Clone()
        {
            // MemberwiseClone copies references only: the clone shares m_rect and the very same
            // run list, so a later load on either cell clears and refills the list both see.
            return (EvsanoCell)MemberwiseClone();
        }
        public void load(System.Xml.XmlElement currentElem)
        {
            NoExcptionParse noe = new NoExcptionParse();
            string attr;
            // The rectangle reads from this same element's attributes rather than from a child
            // element.
            m_rect.load(currentElem);
            attr = currentElem.GetAttribute("data-type", currentElem.NamespaceURI);
            m_data_type = attr;
            attr = currentElem.GetAttribute("start-column", currentElem.NamespaceURI);
            // Each number goes to NoExcptionParse.Parse with 0 as the second argument. A missing
            // attribute reaches it as the empty string, because GetAttribute returns "" when
            // nothing matches in the element's namespace URI.
            m_start_column = noe.Parse(attr, 0);
            attr = currentElem.GetAttribute("end-column", currentElem.NamespaceURI);
            m_end_column = noe.Parse(attr, 0);
            attr = currentElem.GetAttribute("start-row", currentElem.NamespaceURI);
            m_start_row = noe.Parse(attr, 0);
            attr = currentElem.GetAttribute("end-row", currentElem.NamespaceURI);
            m_end_row = noe.Parse(attr, 0);
            attr = currentElem.GetAttribute("s-id", currentElem.NamespaceURI);
            m_sid = attr;
            // Clearing first lets load run again on the same cell without keeping runs from an
            // earlier element.
            m_runList.Clear();
            System.Xml.XmlNode node = currentElem.FirstChild;
            // The null check inside the do-while covers an element with no children: node starts
            // null, the body does nothing and the loop ends.
            do
            {
                if (node != null)
                {
                    if (node is System.Xml.XmlElement elem)
                    {
                        if (elem.LocalName == "run")
                        {
                            EvsanoRun ru = new EvsanoRun();
                            ru.load(elem);
                            m_runList.Add(ru);
                        }
                    }
                    node = node.NextSibling;
                }
            } while (node != null);
        }
        public EvsanoRect getRect()
        {
            return m_rect;
        }
        public string getDataType()
        {
            return m_data_type;
        }
        public int getStartColumn()
        {
            return m_start_column;
        }
        public int getEndColumn()
        {
            return m_end_column;
        }
        public int getStartRow()
        {
            return m_start_row;
        }
        public int getEndRow()
        {
            return m_end_row;
        }
        public string getSid()
        {
            return m_sid;
        }
        public int getNumberOfRun()
        {
            return m_runList.Count;
        }
        public EvsanoRun getRun(int index)
        {
            return m_runList[index];
        }
    }
}
