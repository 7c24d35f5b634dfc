/*
 * Represents the document root: metadata strings, a page count, and the sheets read from the
 * direct "sheet" children of one XML element. load copies the attributes, then rebuilds the sheet
 * list, handing each child to a new EvsanoSheet. Callers then walk the sheets by index with
 * getNumberOfSheet and getSheet, and dump prints the metadata and recurses into every sheet one
 * level deeper.
 */
using System.Xml;
using System.Collections.Generic;

namespace BraviNix
{
    public class EvsanoDocument
    {
        /// <summary>
        /// These strings stay null until load runs, because the default constructor sets only the
        /// list and the page count. After load, absent attributes are empty strings instead.
        /// </summary>
        private string m_title;
        private string m_author;
        private string m_subject;
        private string m_keyword;
        private string m_creator;
        private string m_producer;
        private string m_createDate;
        private string m_modifyDate;
        private int m_pageCount;
        private List<EvsanoSheet> m_sheetList;
        public void dump(int level)
        {
            DumpHelper.dump(level, "EvsanoDocument");
            DumpHelper.dump(level + 1, "m_title:" + m_title);
            DumpHelper.dump(level + 1, "m_author:" + m_author);
            DumpHelper.dump(level + 1, "m_subject:" + m_subject);
            DumpHelper.dump(level + 1, "m_keyword:" + m_keyword);
            DumpHelper.dump(level + 1, "m_creator:" + m_creator);
            DumpHelper.dump(level + 1, "m_producer:" + m_producer);
            DumpHelper.dump(level + 1, "m_createDate:" + m_createDate);
            DumpHelper.dump(level + 1, "m_modifyDate:" + m_modifyDate);
            DumpHelper.dump(level + 1, "m_pageCount:" + m_pageCount.ToString());
            DumpHelper.dump(level + 1, "m_sheetList.Count:" + m_sheetList.Count.ToString());
            for (int i = 0; i < m_sheetList.Count; i++) m_sheetList[i].dump(level + 1);
        }
        public EvsanoDocument()
        {
            m_sheetList = new System.Collections.Generic.List<EvsanoSheet>();
            m_pageCount = 0;
        }
        public EvsanoDocument(EvsanoDocument val)
        {
            m_title = val.m_title;
            m_author = val.m_author;
            m_subject = val.m_subject;
            m_keyword = val.m_keyword;
            m_creator = val.m_creator;
            m_producer = val.m_producer;
            m_createDate = val.m_createDate;
            m_modifyDate = val.m_modifyDate;
            m_pageCount = val.m_pageCount;
            m_sheetList = new System.Collections.Generic.List<EvsanoSheet>();
            // Copies the sheet references only; both documents end up sharing the same EvsanoSheet
            // objects.
            for (int i = 0; i < val.m_sheetList.Count; i++) m_sheetList.Add(val.m_sheetList[i]);
        }
        public EvsanoDocument Clone()
        {
            // MemberwiseClone keeps the same sheet list object, unlike the copy constructor, so
            // loading into the clone also replaces the original's sheets.
            return (EvsanoDocument)MemberwiseClone();
        }
        public void load(System.Xml.XmlElement currentElem)
        {
            NoExcptionParse noe = new NoExcptionParse();
            string attr;
            // Attributes are looked up in the element's own namespace URI. Dates stay as the raw
            // attribute text and are never parsed.
            attr = currentElem.GetAttribute("title", currentElem.NamespaceURI);
            m_title = attr;
            attr = currentElem.GetAttribute("author", currentElem.NamespaceURI);
            m_author = attr;
            attr = currentElem.GetAttribute("subject", currentElem.NamespaceURI);
            m_subject = attr;
            attr = currentElem.GetAttribute("keyword", currentElem.NamespaceURI);
            m_keyword = attr;
            attr = currentElem.GetAttribute("creator", currentElem.NamespaceURI);
            m_creator = attr;
            attr = currentElem.GetAttribute("producer", currentElem.NamespaceURI);
            m_producer = attr;
            attr = currentElem.GetAttribute("create-date", currentElem.NamespaceURI);
            m_createDate = attr;
            attr = currentElem.GetAttribute("modify-date", currentElem.NamespaceURI);
            m_modifyDate = attr;
            attr = currentElem.GetAttribute("page-count", currentElem.NamespaceURI);
            // The page count is stored as read and is not compared with the number of sheets
            // loaded below.
            m_pageCount = noe.Parse(attr, 0);
            // Clearing lets the same document be reloaded from another element without old sheets
            // surviving.
            m_sheetList.Clear();
            System.Xml.XmlNode node = currentElem.FirstChild;
            // Only direct children named "sheet" are loaded, in document order, so sheet index 0
            // is the first such child. Text, comments and other elements are skipped, and a
            // childless element leaves the list empty.
            do
            {
                if (node != null)
                {
                    if (node is System.Xml.XmlElement elem)
                    {
                        if (elem.LocalName == "sheet")
                        {
                            EvsanoSheet sheet = new EvsanoSheet();
                            sheet.load(elem);
                            m_sheetList.Add(sheet);
                        }
                    }
                    node = node.NextSibling;
                }
            } while (node != null);
        }
        public int getNumberOfSheet()
        {
            return m_sheetList.Count;
        }
        public EvsanoSheet getSheet(int index)
        {
            // Throws ArgumentOutOfRangeException for an index outside 0 to getNumberOfSheet()
            // minus one.
            return m_sheetList[index];
        }
        public string getTitle()
        {
            // Returns null if load has not been called.
            return m_title;
        }
        public string getAuthor()
        {
            return m_author;
        }
        public string getSubject()
        {
            return m_subject;
        }
        public string getKeyword()
        {
            return m_keyword;
        }
        public string getCreator()
        {
            return m_creator;
        }
        public string getProducer()
        {
            return m_producer;
        }
        public string getCreateDate()
        {
            return m_createDate;
        }
        public string getModifyDate()
        {
            return m_modifyDate;
        }
        public int getPageCount()
        {
            return m_pageCount;
        }
    }
}
