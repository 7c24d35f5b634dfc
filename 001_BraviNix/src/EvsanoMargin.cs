/*
 * Holds four float margins for left, right, top and bottom, which load reads from the margin-l,
 * margin-r, margin-t and margin-b attributes of one element. Each value falls back to 0 when its
 * attribute is missing or not numeric. The getters return the stored floats, and dump prints them
 * one level below its heading.
 */
using System.Xml;


namespace BraviNix
{
    public class EvsanoMargin
    {
        private float m_l;
        private float m_r;
        private float m_t;
        private float m_b;

        public void dump(int level)
        {
            DumpHelper.dump(level, "EvsanoMargin");
            DumpHelper.dump(level + 1, "m_l:" + m_l.ToString());
            DumpHelper.dump(level + 1, "m_r:" + m_r.ToString());
            DumpHelper.dump(level + 1, "m_t:" + m_t.ToString());
            DumpHelper.dump(level + 1, "m_b:" + m_b.ToString());
        }

        public EvsanoMargin()
        {
            m_l = 0.0f;
            m_r = 0.0f;
            m_t = 0.0f;
            m_b = 0.0f;
        }

        /// <summary>
        /// All four fields are floats, so this copy and the MemberwiseClone in Clone both give a
        /// fully independent object.
        /// </summary>
        public EvsanoMargin(EvsanoMargin val)
        {
            this.m_l = val.m_l;
            this.m_r = val.m_r;
            this.m_t = val.m_t;
            this.m_b = val.m_b;
        }

        public EvsanoMargin Clone()
        {
            return (EvsanoMargin)this.MemberwiseClone();
        }

        /// <summary>
        /// Each attribute is looked up by local name in the element's own namespace URI;
        /// margin-l="12" gives 12, while margin-l="auto" gives 0.
        /// </summary>
        public void load(XmlElement currentElem)
        {
            NoExcptionParse parse = new NoExcptionParse();
            string strValue = currentElem.GetAttribute("margin-l", currentElem.NamespaceURI);
            m_l = parse.Parse(strValue, 0.0f);
            strValue = currentElem.GetAttribute("margin-r", currentElem.NamespaceURI);
            m_r = parse.Parse(strValue, 0.0f);
            strValue = currentElem.GetAttribute("margin-t", currentElem.NamespaceURI);
            m_t = parse.Parse(strValue, 0.0f);
            strValue = currentElem.GetAttribute("margin-b", currentElem.NamespaceURI);
            m_b = parse.Parse(strValue, 0.0f);
        }

        public float getL()
        {
            return m_l;
        }

        public float getR()
        {
            return m_r;
        }

        public float getT()
        {
            return m_t;
        }

        public float getB()
        {
            return m_b;
        }
    }
}
