/*
 * Describes one frame: its rectangle and margin, both read from the frame element itself;
 * identifiers and a name; a type string; three numbered attributes; a link; rotation; flip flags;
 * stacking order; a writing-mode flag; and the text runs from its direct "run" children. load
 * fills all of these in order and rebuilds the run list each time, and the getters then hand them
 * out. The header and footer create one frame per "frame" child and load it. dump prints the
 * scalars first, then the rectangle, margin and every run one level deeper.
 */
using System.Collections.Generic;
using System.Xml;

namespace BraviNix
{
    public class EvsanoFrame
    {
        /// <summary>
        /// Both are constructed once and loaded in place, so references returned by getRect and
        /// getMargin stay attached to this frame across reloads.
        /// </summary>
        private EvsanoRect m_rect;
        private EvsanoMargin m_margin;
        private string m_sid;
        private string m_fileid;
        private string m_frame_type;
        /// <summary>
        /// Raw integers from page-no, str-no and ope-no; nothing here checks them against any page
        /// or list.
        /// </summary>
        private int m_pageno;
        private int m_strno;
        private int m_openo;
        private string m_name;
        private string m_hlink;
        /// <summary>
        /// Rotation is kept as an integer exactly as parsed, with no normalisation to a range.
        /// </summary>
        private int m_rotation;
        private bool m_flip_horizontal;
        private bool m_flip_vertical;
        /// <summary>
        /// Stored only; these classes do not sort frames by it, so frames keep document order in
        /// the lists that hold them.
        /// </summary>
        private int m_zorder;
        private bool m_writing_mode;
        private List<EvsanoRun> m_runList;
        public void dump(int level)
        {
            DumpHelper.dump(level, "EvsanoFrame");
            DumpHelper.dump(level + 1, "m_sid:" + m_sid);
            DumpHelper.dump(level + 1, "m_fileid:" + m_fileid);
            DumpHelper.dump(level + 1, "m_frame_type:" + m_frame_type);
            DumpHelper.dump(level + 1, "m_pageno:" + m_pageno.ToString());
            DumpHelper.dump(level + 1, "m_strno:" + m_strno.ToString());
            DumpHelper.dump(level + 1, "m_openo:" + m_openo.ToString());
            DumpHelper.dump(level + 1, "m_name:" + m_name);
            DumpHelper.dump(level + 1, "m_hlink:" + m_hlink);
            DumpHelper.dump(level + 1, "m_rotation:" + m_rotation.ToString());
            DumpHelper.dump(level + 1, "m_flip_horizontal:" + m_flip_horizontal.ToString());
            DumpHelper.dump(level + 1, "m_flip_vertical:" + m_flip_vertical.ToString());
            DumpHelper.dump(level + 1, "m_zorder:" + m_zorder.ToString());
            DumpHelper.dump(level + 1, "m_writing_mode:" + m_writing_mode.ToString());
            m_rect.dump(level + 1);
            m_margin.dump(level + 1);
            DumpHelper.dump(level + 1, "m_runList.Count:" + m_runList.Count.ToString());
            for (int i = 0; i < m_runList.Count; i++) m_runList[i].dump(level + 1);
        }
        public EvsanoFrame()
        {
            m_rect = new EvsanoRect();
            m_margin = new EvsanoMargin();
            m_sid = "";
            m_fileid = "";
            m_frame_type = "";
            m_pageno = 0;
            m_strno = 0;
            m_openo = 0;
            m_name = "";
            m_hlink = "";
            m_rotation = 0;
            m_flip_horizontal = false;
            m_flip_vertical = false;
            m_zorder = 0;
            m_writing_mode = false;
            m_runList = new System.Collections.Generic.List<EvsanoRun>();
        }
        /// <summary>
        /// Scalars are copied, but the rectangle, the margin and each run object are shared with
        /// val; only the run list itself is new.
        /// </summary>
        public EvsanoFrame(EvsanoFrame val)
        {
            m_rect = val.m_rect;
            m_margin = val.m_margin;
            m_sid = val.m_sid;
            m_fileid = val.m_fileid;
            m_frame_type = val.m_frame_type;
            m_pageno = val.m_pageno;
            m_strno = val.m_strno;
            m_openo = val.m_openo;
            m_name = val.m_name;
            m_hlink = val.m_hlink;
            m_rotation = val.m_rotation;
            m_flip_horizontal = val.m_flip_horizontal;
            m_flip_vertical = val.m_flip_vertical;
            m_zorder = val.m_zorder;
            m_writing_mode = val.m_writing_mode;
            m_runList = new System.Collections.Generic.List<EvsanoRun>();
            for (int i = 0; i < val.m_runList.Count; i++) m_runList.Add(val.m_runList[i]);
        }
        public EvsanoFrame Clone()
        {
            // MemberwiseClone shares the run list too, so a load on the clone clears the runs the
            // original reports.
            return (EvsanoFrame)MemberwiseClone();
        }
        public void load(System.Xml.XmlElement currentElem)
        {
            NoExcptionParse noe = new NoExcptionParse();
            // Rectangle and margin read their values from this frame element's own attributes, not
            // from child elements, and they are read before the frame's own attributes.
            m_rect.load(currentElem);
            m_margin.load(currentElem);
            string attr;
            attr = currentElem.GetAttribute("s-id", currentElem.NamespaceURI);
            m_sid = attr;
            attr = currentElem.GetAttribute("file-id", currentElem.NamespaceURI);
            m_fileid = attr;
            attr = currentElem.GetAttribute("frame-type", currentElem.NamespaceURI);
            m_frame_type = attr;
            attr = currentElem.GetAttribute("page-no", currentElem.NamespaceURI);
            // Integer and boolean attributes pass through NoExcptionParse.Parse with 0 or false as
            // the second argument; an absent attribute arrives from GetAttribute as the empty
            // string.
            m_pageno = noe.Parse(attr, 0);
            attr = currentElem.GetAttribute("str-no", currentElem.NamespaceURI);
            m_strno = noe.Parse(attr, 0);
            attr = currentElem.GetAttribute("ope-no", currentElem.NamespaceURI);
            m_openo = noe.Parse(attr, 0);
            attr = currentElem.GetAttribute("name", currentElem.NamespaceURI);
            // Strings are kept verbatim; an absent name or hlink becomes the empty string rather
            // than null.
            m_name = attr;
            attr = currentElem.GetAttribute("hlink", currentElem.NamespaceURI);
            m_hlink = attr;
            attr = currentElem.GetAttribute("rotation", currentElem.NamespaceURI);
            m_rotation = noe.Parse(attr, 0);
            attr = currentElem.GetAttribute("flip-horizontal", currentElem.NamespaceURI);
            m_flip_horizontal = noe.Parse(attr, false);
            attr = currentElem.GetAttribute("flip-vertical", currentElem.NamespaceURI);
            m_flip_vertical = noe.Parse(attr, false);
            attr = currentElem.GetAttribute("z-order", currentElem.NamespaceURI);
            m_zorder = noe.Parse(attr, 0);
            attr = currentElem.GetAttribute("writing-mode", currentElem.NamespaceURI);
            m_writing_mode = noe.Parse(attr, false);
            // Runs are rebuilt from scratch so repeated loads do not pile up. Only direct "run"
            // children count, in document order.
            m_runList.Clear();
            System.Xml.XmlNode node = currentElem.FirstChild;
            // The null test inside the do-while lets a frame with no child nodes pass through
            // without touching node.NextSibling.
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
        public EvsanoMargin getMargin()
        {
            return m_margin;
        }
        public string getSid()
        {
            return m_sid;
        }
        public string getFileId()
        {
            return m_fileid;
        }
        public string getFrameType()
        {
            return m_frame_type;
        }
        public int getPageNo()
        {
            return m_pageno;
        }
        public int getStrNo()
        {
            return m_strno;
        }
        public int getOpeNo()
        {
            return m_openo;
        }
        public string getName()
        {
            return m_name;
        }
        public string getHlink()
        {
            return m_hlink;
        }
        public int getRotation()
        {
            return m_rotation;
        }
        public bool getFlipHorizontal()
        {
            return m_flip_horizontal;
        }
        public bool getFlipVertical()
        {
            return m_flip_vertical;
        }
        public int getZorder()
        {
            return m_zorder;
        }
        public bool getWritingMode()
        {
            return m_writing_mode;
        }
        public int getNumberOfRun()
        {
            return m_runList.Count;
        }
        public EvsanoRun getRun(int index)
        {
            // Indexes the run list directly, so an index outside 0 to getNumberOfRun() minus one
            // throws ArgumentOutOfRangeException.
            return m_runList[index];
        }
    }
}
