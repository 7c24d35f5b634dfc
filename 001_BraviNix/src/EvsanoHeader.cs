/*
 * Reads a header area from one XML element: the rectangle from the element's own attributes, the
 * style id, and a frame for each direct "frame" child in document order. After load, callers count
 * frames with getNumberOfFrame and fetch each one with getFrame. dump prints the id, the rectangle
 * and every frame one level deeper.
 */
using System.Collections.Generic;
using System.Xml;

namespace BraviNix
{
    /// <summary>
    /// Header area, built the same way as EvsanoFooter: a rectangle, style id and frames.
    /// </summary>
    public class EvsanoHeader
    {
        private EvsanoRect m_rect;
        private string m_sid;
        private List<EvsanoFrame> m_frameList;
        public void dump(int level)
        {
            DumpHelper.dump(level, "EvsanoHeader");
            DumpHelper.dump(level + 1, "m_sid:" + m_sid);
            m_rect.dump(level + 1);
            DumpHelper.dump(level + 1, "m_frameList.Count:" + m_frameList.Count.ToString());
            for (int i = 0; i < m_frameList.Count; i++) m_frameList[i].dump(level + 1);
        }
        public EvsanoHeader()
        {
            m_rect = new EvsanoRect();
            m_sid = "";
            m_frameList = new System.Collections.Generic.List<EvsanoFrame>();
        }
        /// <summary>
        /// New list, shared contents: the rectangle and every frame object are the same instances
        /// as in val, whereas Clone also shares the list.
        /// </summary>
        public EvsanoHeader(EvsanoHeader val)
        {
            m_rect = val.m_rect;
            m_sid = val.m_sid;
            m_frameList = new System.Collections.Generic.List<EvsanoFrame>();
            for (int i = 0; i < val.m_frameList.Count; i++) m_frameList.Add(val.m_frameList[i]);
        }
        public EvsanoHeader Clone()
        {
            return (EvsanoHeader)MemberwiseClone();
        }
        public void load(System.Xml.XmlElement currentElem)
        {
            m_rect.load(currentElem);
            string attr;
            attr = currentElem.GetAttribute("s-id", currentElem.NamespaceURI);
            m_sid = attr;
            // Clearing before the scan makes load repeatable: a second call replaces the frames
            // instead of appending, and frame objects still held elsewhere are left as they were.
            m_frameList.Clear();
            System.Xml.XmlNode node = currentElem.FirstChild;
            do
            {
                if (node != null)
                {
                    if (node is System.Xml.XmlElement elem)
                    {
                        if (elem.LocalName == "frame")
                        {
                            EvsanoFrame frame = new EvsanoFrame();
                            frame.load(elem);
                            m_frameList.Add(frame);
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
        public string getSid()
        {
            return m_sid;
        }
        public int getNumberOfFrame()
        {
            return m_frameList.Count;
        }
        public EvsanoFrame getFrame(int index)
        {
            // Throws ArgumentOutOfRangeException for an index outside the loaded range.
            return m_frameList[index];
        }
    }
}
