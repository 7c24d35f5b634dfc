/*
 * Describes external content entries, each with an href, file type and id, and a collection that
 * loads them from the direct "content" children of one XML element. EvsanoContents keeps them in
 * document order and offers access by index plus lookups by file type or id. A lookup that finds
 * nothing returns a shared empty placeholder instead of null, so callers can read its fields
 * without a null check.
 */
using System.Collections.Generic;
using System.Xml;

namespace BraviNix
{
    public class EvsanoContent
    {
        private string m_href;
        private string m_fileType;
        private string m_id;
        public void dump(int level)
        {
            DumpHelper.dump(level, "EvsanoContent");
            DumpHelper.dump(level + 1, "m_href:" + m_href);
            DumpHelper.dump(level + 1, "m_fileType:" + m_fileType);
            DumpHelper.dump(level + 1, "m_id:" + m_id);
        }
        public EvsanoContent()
        {
            m_href = "";
            m_fileType = "";
            m_id = "";
        }
        public EvsanoContent(EvsanoContent val)
        {
            m_href = val.m_href;
            m_fileType = val.m_fileType;
            m_id = val.m_id;
        }
        public EvsanoContent Clone()
        {
            return (EvsanoContent)MemberwiseClone();
        }
        public void load(System.Xml.XmlElement currentElem)
        {
            string attr;
            attr = currentElem.GetAttribute("href", currentElem.NamespaceURI);
            m_href = attr;
            attr = currentElem.GetAttribute("file-type", currentElem.NamespaceURI);
            m_fileType = attr;
            attr = currentElem.GetAttribute("id", currentElem.NamespaceURI);
            m_id = attr;
        }
        public string getHref()
        {
            return m_href;
        }
        public string getFileType()
        {
            return m_fileType;
        }
        public string getId()
        {
            return m_id;
        }
    }
    public class EvsanoContents
    {
        private List<EvsanoContent> m_contentList;
        /// <summary>
        /// Placeholder returned by failed lookups, with every field an empty string. The same
        /// instance is returned on each miss, so a reference comparison tells a miss apart from a
        /// real entry whose fields are also empty.
        /// </summary>
        private EvsanoContent m_null_content;
        public void dump(int level)
        {
            DumpHelper.dump(level, "EvsanoContents");
            DumpHelper.dump(level + 1, "m_contentList.Count:" + m_contentList.Count.ToString());
            for (int i = 0; i < m_contentList.Count; i++) m_contentList[i].dump(level + 1);
        }
        public EvsanoContents()
        {
            m_contentList = new System.Collections.Generic.List<EvsanoContent>();
            m_null_content = new EvsanoContent();
        }
        /// <summary>
        /// The copy gets its own list and its own placeholder but shares the EvsanoContent objects
        /// with val.
        /// </summary>
        public EvsanoContents(EvsanoContents val)
        {
            m_contentList = new System.Collections.Generic.List<EvsanoContent>();
            m_null_content = new EvsanoContent();
            for (int i = 0; i < val.m_contentList.Count; i++) m_contentList.Add(val.m_contentList[i]);
        }
        public EvsanoContents Clone()
        {
            // MemberwiseClone shares the list and the placeholder with the original, so a later
            // load on either one clears and refills both.
            return (EvsanoContents)MemberwiseClone();
        }
        public void load(System.Xml.XmlElement currentElem)
        {
            // Clearing first means a second load replaces the entries instead of appending to
            // them; non-element nodes and elements with other names are skipped.
            m_contentList.Clear();
            System.Xml.XmlNode node = currentElem.FirstChild;
            do
            {
                if (node != null)
                {
                    if (node is System.Xml.XmlElement elem)
                    {
                        if (elem.LocalName == "content")
                        {
                            EvsanoContent content = new EvsanoContent();
                            content.load(elem);
                            m_contentList.Add(content);
                        }
                    }
                    node = node.NextSibling;
                }
            } while (node != null);
        }
        public int getNumberOfContents()
        {
            return m_contentList.Count;
        }
        public EvsanoContent getContent(int index)
        {
            return m_contentList[index];
        }
        public EvsanoContent getContentFileType(string type)
        {
            // Linear scan that returns the first entry in document order whose file type equals
            // type exactly, using case-sensitive ordinal comparison. For example, with types "a",
            // "b", "a", a search for "a" returns the entry at index 0.
            for (int i = 0; i < m_contentList.Count; i++)
            {
                if (m_contentList[i].getFileType() == type) return m_contentList[i];
            }
            return m_null_content;
        }
        /// <summary>
        /// Uses the same first-match rule, keyed on the id attribute.
        /// </summary>
        public EvsanoContent getContentFileId(string id)
        {
            for (int i = 0; i < m_contentList.Count; i++)
            {
                if (m_contentList[i].getId() == id) return m_contentList[i];
            }
            return m_null_content;
        }
    }
}
