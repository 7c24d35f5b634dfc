/*
 * Holds a rectangle as left, right, top and bottom float edges, which load reads from the l, r, t
 * and b attributes of an element, using 0 for any that is missing or not numeric. Width is right
 * minus left and height is bottom minus top. The overloads taking a bool return the plain edges
 * for true. For false they take left from t, right from b, top from r and bottom from l.
 */
using System.Xml;


namespace BraviNix
{
    public class EvsanoRect
    {
        private float m_l;
        private float m_r;
        private float m_t;
        private float m_b;

        public void dump(int level)
        {
            DumpHelper.dump(level, "EvsanoRect");
            DumpHelper.dump(level + 1, "m_l:" + m_l.ToString());
            DumpHelper.dump(level + 1, "m_r:" + m_r.ToString());
            DumpHelper.dump(level + 1, "m_t:" + m_t.ToString());
            DumpHelper.dump(level + 1, "m_b:" + m_b.ToString());
        }

        /// <summary>
        /// The floats keep the language default of 0 until load runs.
        /// </summary>
        public EvsanoRect()
        {
        }

        public EvsanoRect(EvsanoRect val)
        {
            this.m_l = val.m_l;
            this.m_r = val.m_r;
            this.m_t = val.m_t;
            this.m_b = val.m_b;
        }

        public EvsanoRect Clone()
        {
            return (EvsanoRect)this.MemberwiseClone();
        }

        public void load(XmlElement currentElem)
        {
            NoExcptionParse parse = new NoExcptionParse();
            string strValue = currentElem.GetAttribute("l", currentElem.NamespaceURI);
            m_l = parse.Parse(strValue, 0.0f);
            strValue = currentElem.GetAttribute("r", currentElem.NamespaceURI);
            m_r = parse.Parse(strValue, 0.0f);
            strValue = currentElem.GetAttribute("t", currentElem.NamespaceURI);
            m_t = parse.Parse(strValue, 0.0f);
            strValue = currentElem.GetAttribute("b", currentElem.NamespaceURI);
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

        public float getWidth()
        {
            return getR() - getL();
        }

        /// <summary>
        /// For t=10 and b=50 the height is 40; it is positive only when b exceeds t.
        /// </summary>
        public float getHeight()
        {
            return getB() - getT();
        }

        /// <summary>
        /// With horizontal false the left edge is t and, through getR(false), the right edge is b.
        /// </summary>
        public float getL(bool horizontal)
        {
            if (horizontal)
            {
                return getL();
            }
            else
            {
                return getT();
            }
        }

        public float getR(bool horizontal)
        {
            if (horizontal)
            {
                return getR();
            }
            else
            {
                return getB();
            }
        }

        public float getT(bool horizontal)
        {
            if (horizontal)
            {
                return getT();
            }
            else
            {
                return getR();
            }
        }

        public float getB(bool horizontal)
        {
            if (horizontal)
            {
                return getB();
            }
            else
            {
                return getL();
            }
        }

        /// <summary>
        /// Both edges come from the bool overloads, so getWidth(true) equals getWidth() and
        /// getWidth(false) equals getHeight(); with t=10 and b=50, getWidth(false) is 40.
        /// </summary>
        public float getWidth(bool horizontal)
        {
            return getR(horizontal) - getL(horizontal);
        }

        public float getHeight(bool horizontal)
        {
            return getB(horizontal) - getT(horizontal);
        }
    }
}
