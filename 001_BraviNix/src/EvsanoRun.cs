/*
 * Holds one run of text with its position and identifiers: the characters, a rectangle, page,
 * str-no and ope-no numbers, s-id and c-id strings, a z-order, two flags, and format-string, name,
 * dest and hlink strings. load takes the characters from the element's text and every other field
 * from attributes of the same element. Numbers default to 0 and flags to false when their
 * attribute is missing or unreadable. The getters return the stored values, including the
 * rectangle object itself, and dump prints each field and then the rectangle.
 */
using System.Xml;


namespace BraviNix
{
    public class EvsanoRun
    {
        /// <summary>
        /// Holds the element's InnerText, which joins the text of all its descendants, so markup
        /// nested inside the run is flattened into one string.
        /// </summary>
        private string m_characters;
        private EvsanoRect m_rect;
        private int m_pageno;
        private int m_strno;
        private int m_openo;
        private string m_sid;
        private string m_cid;
        /// <summary>
        /// Both flags use the bool overload of NoExcptionParse: true or false in any letter case, 0
        /// as false and any other numeric text as true.
        /// </summary>
        private bool m_addspace;
        private int m_zorder;
        private bool m_changed_space;
        private string m_format_string;
        private string m_name;
        private string m_dest;
        private string m_hlink;

        public void dump(int level)
        {
            DumpHelper.dump(level, "EvsanoRun");
            DumpHelper.dump(level + 1, "m_characters:" + m_characters);
            DumpHelper.dump(level + 1, "m_pageno:" + m_pageno.ToString());
            DumpHelper.dump(level + 1, "m_strno:" + m_strno.ToString());
            DumpHelper.dump(level + 1, "m_openo:" + m_openo.ToString());
            DumpHelper.dump(level + 1, "m_sid:" + m_sid);
            DumpHelper.dump(level + 1, "m_cid:" + m_cid);
            DumpHelper.dump(level + 1, "m_addspace:" + m_addspace.ToString());
            DumpHelper.dump(level + 1, "m_zorder:" + m_zorder.ToString());
            DumpHelper.dump(level + 1, "m_changed_space:" + m_changed_space.ToString());
            DumpHelper.dump(level + 1, "m_format_string:" + m_format_string);
            DumpHelper.dump(level + 1, "m_name:" + m_name);
            DumpHelper.dump(level + 1, "m_dest:" + m_dest);
            DumpHelper.dump(level + 1, "m_hlink:" + m_hlink);
            m_rect.dump(level + 1);
        }

        /// <summary>
        /// Every string starts empty and the rectangle is created here, so the getters return
        /// non-null values before load.
        /// </summary>
        public EvsanoRun()
        {
            m_rect = new EvsanoRect();
            m_pageno = 0;
            m_strno = 0;
            m_openo = 0;
            m_sid = "";
            m_cid = "";
            m_addspace = false;
            m_zorder = 0;
            m_changed_space = false;
            m_format_string = "";
            m_name = "";
            m_dest = "";
            m_hlink = "";
            m_characters = "";
        }

        /// <summary>
        /// Copies every field, but m_rect is a reference, so the copy and val share one EvsanoRect
        /// and a later load on either rewrites its edges for both.
        /// </summary>
        public EvsanoRun(EvsanoRun val)
        {
            this.m_rect = val.m_rect;
            this.m_pageno = val.m_pageno;
            this.m_strno = val.m_strno;
            this.m_openo = val.m_openo;
            this.m_sid = val.m_sid;
            this.m_cid = val.m_cid;
            this.m_addspace = val.m_addspace;
            this.m_zorder = val.m_zorder;
            this.m_changed_space = val.m_changed_space;
            this.m_format_string = val.m_format_string;
            this.m_name = val.m_name;
            this.m_dest = val.m_dest;
            this.m_hlink = val.m_hlink;
            this.m_characters = val.m_characters;
        }

        /// <summary>
        /// MemberwiseClone shares m_rect in the same way as the copy constructor.
        /// </summary>
        public EvsanoRun Clone()
        {
            return (EvsanoRun)this.MemberwiseClone();
        }

        public void load(XmlElement currentElem)
        {
            NoExcptionParse parse = new NoExcptionParse();
            m_characters = currentElem.InnerText;
            // The rectangle reads l, r, t and b from this same run element, so the run's geometry
            // and its identifiers sit on one element.
            m_rect.load(currentElem);
            string strValue = currentElem.GetAttribute("page-no", currentElem.NamespaceURI);
            // page-no="-2" gives -2, since any value that int accepts is kept as is.
            m_pageno = parse.Parse(strValue, 0);
            strValue = currentElem.GetAttribute("str-no", currentElem.NamespaceURI);
            m_strno = parse.Parse(strValue, 0);
            strValue = currentElem.GetAttribute("ope-no", currentElem.NamespaceURI);
            m_openo = parse.Parse(strValue, 0);
            strValue = currentElem.GetAttribute("s-id", currentElem.NamespaceURI);
            m_sid = strValue;
            strValue = currentElem.GetAttribute("c-id", currentElem.NamespaceURI);
            m_cid = strValue;
            strValue = currentElem.GetAttribute("add-space", currentElem.NamespaceURI);
            // For example add-space="True" or "2" gives true, "0" gives false, and "yes" keeps the
            // default false.
            m_addspace = parse.Parse(strValue, false);
            strValue = currentElem.GetAttribute("z-order", currentElem.NamespaceURI);
            m_zorder = parse.Parse(strValue, 0);
            strValue = currentElem.GetAttribute("changed-space", currentElem.NamespaceURI);
            m_changed_space = parse.Parse(strValue, false);
            strValue = currentElem.GetAttribute("format-string", currentElem.NamespaceURI);
            m_format_string = strValue;
            strValue = currentElem.GetAttribute("name", currentElem.NamespaceURI);
            m_name = strValue;
            strValue = currentElem.GetAttribute("dest", currentElem.NamespaceURI);
            m_dest = strValue;
            strValue = currentElem.GetAttribute("hlink", currentElem.NamespaceURI);
            m_hlink = strValue;
        }

        public string getCharacters()
        {
            return m_characters;
        }

        public EvsanoRect getRect()
        {
            return m_rect;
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

        public string getSid()
        {
            return m_sid;
        }

        public string getCid()
        {
            return m_cid;
        }

        public bool getAddSpace()
        {
            return m_addspace;
        }

        public int getZorder()
        {
            return m_zorder;
        }

        public bool getChangedSpace()
        {
            return m_changed_space;
        }

        public string getFormatString()
        {
            return m_format_string;
        }

        public string getName()
        {
            return m_name;
        }

        public string getDest()
        {
            return m_dest;
        }

        public string getHlink()
        {
            return m_hlink;
        }
    }
}
