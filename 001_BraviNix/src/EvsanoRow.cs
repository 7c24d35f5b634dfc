/*
 * Holds one table row: an s-id string, a page number, a rectangle and its cells in document order.
 * load reads the attributes, lets the rectangle read its l, r, t and b attributes from the same
 * row element, and builds a new EvsanoCell for each direct cell child. dump prints the fields, the
 * rectangle and then each cell one level deeper.
 */
using System.Collections.Generic;
using System.Xml;


namespace BraviNix
{
    public class EvsanoRow
    {
        private EvsanoRect m_rect;
        private string m_sid;
        private int m_pageno;
        private List<EvsanoCell> m_cellList;

        public void dump(int level)
        {
            DumpHelper.dump(level, "EvsanoRow");
            DumpHelper.dump(level + 1, "m_sid:" + m_sid);
            DumpHelper.dump(level + 1, "m_pageno:" + m_pageno.ToString());
            m_rect.dump(level + 1);
            DumpHelper.dump(level + 1, "m_cellList.Count:" + m_cellList.Count.ToString());
            for (int i = 0; i < m_cellList.Count; i++)
            {
                m_cellList[i].dump(level + 1);
            }
        }

        public EvsanoRow()
        {
            m_rect = new EvsanoRect();
            m_sid = "";
            m_pageno = 0;
            m_cellList = new List<EvsanoCell>();
        }

        /// <summary>
        /// The cell list is new but holds the same EvsanoCell objects, and the rectangle is shared
        /// outright.
        /// </summary>
        public EvsanoRow(EvsanoRow val)
        {
            this.m_rect = val.m_rect;
            this.m_sid = val.m_sid;
            this.m_pageno = val.m_pageno;
            m_cellList = new List<EvsanoCell>();
            for (int i = 0; i < val.m_cellList.Count; i++)
            {
                m_cellList.Add(val.m_cellList[i]);
            }
        }

        /// <summary>
        /// MemberwiseClone shares the list itself, so a later load on either object clears and
        /// refills the cells seen by both.
        /// </summary>
        public EvsanoRow Clone()
        {
            return (EvsanoRow)this.MemberwiseClone();
        }

        public void load(XmlElement currentElem)
        {
            NoExcptionParse parse = new NoExcptionParse();
            string strValue = currentElem.GetAttribute("s-id", currentElem.NamespaceURI);
            m_sid = strValue;
            strValue = currentElem.GetAttribute("page-no", currentElem.NamespaceURI);
            m_pageno = parse.Parse(strValue, 0);
            m_rect.load(currentElem);
            // Clearing first makes a repeated load replace the earlier cells instead of appending
            // to them.
            m_cellList.Clear();
            XmlNode currentNode = currentElem.FirstChild;
            do
            {
                if (currentNode == null)
                {
                    break;
                }
                XmlElement subElem = currentNode as XmlElement;
                if (subElem != null && subElem.LocalName == "cell")
                {
                    //处理：单元格
                    EvsanoCell cell = new EvsanoCell();
                    cell.load(subElem);
                    m_cellList.Add(cell);
                }
                currentNode = currentNode.NextSibling;
            } while (true);
        }

        public EvsanoRect getRect()
        {
            return m_rect;
        }

        public string getSid()
        {
            return m_sid;
        }

        public int getPageNo()
        {
            return m_pageno;
        }

        public int getNumberOfCell()
        {
            return m_cellList.Count;
        }

        /// <summary>
        /// index must be from 0 to getNumberOfCell() minus 1; List throws
        /// ArgumentOutOfRangeException otherwise.
        /// </summary>
        public EvsanoCell getCell(int index)
        {
            return m_cellList[index];
        }
    }
}
