/*
 * Holds one sheet: its size, margins, page range and s-id, the widths of its table columns, its
 * rows and frames, and one header and one footer. load reads the scalar attributes and the margins
 * from the sheet element and then walks its direct children in order. It appends a width for each
 * table-column, a new EvsanoRow for each row and a new EvsanoFrame for each frame, and passes
 * header and footer children to the existing objects. Rows, frames and column widths keep document
 * order and are read back by index. dump prints the scalars, margin, header and footer, then each
 * list with its count.
 */
using System;
using System.Collections.Generic;
using System.Xml;


namespace BraviNix
{
    public class EvsanoSheet
    {
        private float m_width;
        private float m_height;
        private EvsanoMargin m_margin;
        /// <summary>
        /// The declared counts from the attributes are stored separately and are not compared with
        /// getNumberOfColumn or getNumberOfRow, which count the children actually read.
        /// </summary>
        private int m_table_column_count;
        private int m_table_row_count;
        private int m_start_page_no;
        private int m_end_page_no;
        private String m_sid;
        /// <summary>
        /// One width per table-column child, in the order the children appear.
        /// </summary>
        private List<float> m_table_columnList;
        private List<EvsanoRow> m_rowList;
        private List<EvsanoFrame> m_frameList;
        /// <summary>
        /// Header and footer are single objects loaded in place: each header or footer child is
        /// passed to the same object's load in turn.
        /// </summary>
        private EvsanoHeader m_header;
        private EvsanoFooter m_footer;

        public void dump(int level)
        {
            DumpHelper.dump(level, "EvsanoSheet");
            DumpHelper.dump(level + 1, "m_width:" + m_width.ToString());
            DumpHelper.dump(level + 1, "m_height:" + m_height.ToString());
            DumpHelper.dump(level + 1, "m_table_column_count:" + m_table_column_count.ToString());
            DumpHelper.dump(level + 1, "m_table_row_count:" + m_table_row_count.ToString());
            DumpHelper.dump(level + 1, "m_start_page_no:" + m_start_page_no.ToString());
            DumpHelper.dump(level + 1, "m_end_page_no:" + m_end_page_no.ToString());
            DumpHelper.dump(level + 1, "m_sid:" + m_sid);
            m_margin.dump(level + 1);
            m_header.dump(level + 1);
            m_footer.dump(level + 1);
            DumpHelper.dump(level + 1, "m_table_columnList.Count:" + m_table_columnList.Count.ToString());
            for (int i = 0; i < m_table_columnList.Count; i++)
            {
                DumpHelper.dump(level + 1, "m_table_column:" + m_table_columnList[i].ToString());
            }
            DumpHelper.dump(level + 1, "m_rowList.Count:" + m_rowList.Count.ToString());
            for (int i = 0; i < m_rowList.Count; i++)
            {
                m_rowList[i].dump(level + 1);
            }
            DumpHelper.dump(level + 1, "m_frameList.Count:" + m_frameList.Count.ToString());
            for (int i = 0; i < m_frameList.Count; i++)
            {
                m_frameList[i].dump(level + 1);
            }
        }

        public EvsanoSheet()
        {
            m_width = 0.0f;
            m_height = 0.0f;
            m_margin = new EvsanoMargin();
            m_table_column_count = 0;
            m_table_row_count = 0;
            m_start_page_no = 0;
            m_end_page_no = 0;
            m_sid = "";
            m_table_columnList = new List<float>();
            m_rowList = new List<EvsanoRow>();
            m_frameList = new List<EvsanoFrame>();
            m_header = new EvsanoHeader();
            m_footer = new EvsanoFooter();
        }

        /// <summary>
        /// The three lists are new, so adding to one copy's lists leaves the other's alone, but
        /// they hold the same row and frame objects; margin, header and footer are shared outright,
        /// so loading them through either sheet changes both.
        /// </summary>
        public EvsanoSheet(EvsanoSheet val)
        {
            this.m_width = val.m_width;
            this.m_height = val.m_height;
            this.m_margin = val.m_margin;
            this.m_table_column_count = val.m_table_column_count;
            this.m_table_row_count = val.m_table_row_count;
            this.m_start_page_no = val.m_start_page_no;
            this.m_end_page_no = val.m_end_page_no;
            this.m_sid = val.m_sid;
            this.m_header = val.m_header;
            this.m_footer = val.m_footer;
            m_table_columnList = new List<float>();
            for (int i = 0; i < val.m_table_columnList.Count; i++)
            {
                m_table_columnList.Add(val.m_table_columnList[i]);
            }
            m_rowList = new List<EvsanoRow>();
            for (int i = 0; i < val.m_rowList.Count; i++)
            {
                m_rowList.Add(val.m_rowList[i]);
            }
            m_frameList = new List<EvsanoFrame>();
            for (int i = 0; i < val.m_frameList.Count; i++)
            {
                m_frameList.Add(val.m_frameList[i]);
            }
        }

        /// <summary>
        /// MemberwiseClone shares the lists too, so a later load on the clone clears and refills
        /// the lists seen by the original as well.
        /// </summary>
        public EvsanoSheet Clone()
        {
            return (EvsanoSheet)this.MemberwiseClone();
        }

        public void load(XmlElement currentElem)
        {
            NoExcptionParse parse = new NoExcptionParse();
            string strValue = currentElem.GetAttribute("width", currentElem.NamespaceURI);
            m_width = parse.Parse(strValue, 0.0f);
            strValue = currentElem.GetAttribute("height", currentElem.NamespaceURI);
            m_height = parse.Parse(strValue, 0.0f);
            strValue = currentElem.GetAttribute("table-column-count", currentElem.NamespaceURI);
            m_table_column_count = parse.Parse(strValue, 0);
            strValue = currentElem.GetAttribute("table-row-count", currentElem.NamespaceURI);
            m_table_row_count = parse.Parse(strValue, 0);
            strValue = currentElem.GetAttribute("start-page-no", currentElem.NamespaceURI);
            m_start_page_no = parse.Parse(strValue, 0);
            strValue = currentElem.GetAttribute("end-page-no", currentElem.NamespaceURI);
            m_end_page_no = parse.Parse(strValue, 0);
            strValue = currentElem.GetAttribute("s-id", currentElem.NamespaceURI);
            m_sid = strValue;
            // The margins come from margin-l, margin-r, margin-t and margin-b on this same sheet
            // element, not from a child.
            m_margin.load(currentElem);
            // Clearing the lists first makes a repeated load replace their content; header and
            // footer are not reset, so they keep earlier values when the new element has no header
            // or footer child.
            m_table_columnList.Clear();
            m_rowList.Clear();
            m_frameList.Clear();
            XmlNode currentNode = currentElem.FirstChild;
            do
            {
                if (currentNode == null)
                {
                    break;
                }
                XmlElement subElem = currentNode as XmlElement;
                // Text, comment and other non-element nodes fail the cast and are skipped, as are
                // elements with names not listed below.
                if (subElem != null)
                {
                    string localName = subElem.LocalName;
                    if (localName == "table-column")
                    {
                        //处理子元素：table-column
                        strValue = subElem.GetAttribute("width", subElem.NamespaceURI);
                        // A table-column without a readable width still adds 0, so the list keeps
                        // one entry per column element; widths 120, x and 80 give 120, 0 and 80.
                        m_table_columnList.Add(parse.Parse(strValue, 0.0f));
                    }
                    else if (localName == "header")
                    {
                        //处理子元素：header
                        m_header.load(subElem);
                    }
                    else if (localName == "footer")
                    {
                        //处理子元素：footer
                        m_footer.load(subElem);
                    }
                    else if (localName == "row")
                    {
                        //处理：行
                        EvsanoRow row = new EvsanoRow();
                        // A new row object per child keeps earlier rows intact; frames below are
                        // handled the same way.
                        row.load(subElem);
                        m_rowList.Add(row);
                    }
                    else if (localName == "frame")
                    {
                        //处理：框
                        EvsanoFrame frame = new EvsanoFrame();
                        frame.load(subElem);
                        m_frameList.Add(frame);
                    }
                    else
                    {
                    }
                }
                currentNode = currentNode.NextSibling;
            } while (true);
        }

        public float getWidth()
        {
            return m_width;
        }

        public float getHeight()
        {
            return m_height;
        }

        public EvsanoMargin getMargin()
        {
            return m_margin;
        }

        /// <summary>
        /// Returns the table-column-count attribute as read, not the number of table-column
        /// children; getNumberOfColumn gives that.
        /// </summary>
        public int getTableColumnCount()
        {
            return m_table_column_count;
        }

        public int getTableRowCount()
        {
            return m_table_row_count;
        }

        public int getStartPageNo()
        {
            return m_start_page_no;
        }

        public int getEndPageNo()
        {
            return m_end_page_no;
        }

        public String getSid()
        {
            return m_sid;
        }

        public int getNumberOfColumn()
        {
            return m_table_columnList.Count;
        }

        /// <summary>
        /// index must be from 0 to getNumberOfColumn() minus 1, or List throws
        /// ArgumentOutOfRangeException; getRow and getFrame follow the same rule with their own
        /// counts.
        /// </summary>
        public float getColumn(int index)
        {
            return m_table_columnList[index];
        }

        public int getNumberOfRow()
        {
            return m_rowList.Count;
        }

        public EvsanoRow getRow(int index)
        {
            return m_rowList[index];
        }

        public int getNumberOfFrame()
        {
            return m_frameList.Count;
        }

        public EvsanoFrame getFrame(int index)
        {
            return m_frameList[index];
        }

        public EvsanoHeader getHeader()
        {
            return m_header;
        }

        public EvsanoFooter getFooter()
        {
            return m_footer;
        }
    }
}
