/*
 * Base for the style types: it owns one EvsanoCommonAttr, which styleLoad fills from an element
 * and styleDump prints one level below the level it is given.
 */
using System.Xml;


namespace BraviNix
{
    public class EvsanoStyle
    {
        //共通属性
        private EvsanoCommonAttr m_commonAttr;

        public void styleDump(int level)
        {
            m_commonAttr.dump(level + 1);
        }

        public EvsanoStyle()
        {
            m_commonAttr = new EvsanoCommonAttr();
        }

        public EvsanoStyle(EvsanoStyle val)
        {
            this.m_commonAttr = val.m_commonAttr;
        }

        /// <summary>
        /// This clone and the copy constructor both share m_commonAttr with the original.
        /// </summary>
        public EvsanoStyle styleClone()
        {
            return (EvsanoStyle)this.MemberwiseClone();
        }

        public void styleLoad(XmlElement currentElem)
        {
            m_commonAttr.load(currentElem);
        }

        public EvsanoCommonAttr getCommonAttr()
        {
            return m_commonAttr;
        }
    }
}
