/*
 * Loads an outline tree from an XML file into an EvsanoOutlines object that callers read back with
 * getOutlines. load parses the file through XmlStreamHelper and passes the root element on only
 * when its local name is outlines; any other root changes nothing. Failures are rethrown as a
 * plain Exception carrying only the prefixed message.
 */
using System;
using System.Xml;

namespace BraviNix
{
    public class OutlineXml
    {
        private EvsanoOutlines m_outlines;

        public OutlineXml()
        {
            this.m_outlines = new EvsanoOutlines();
        }

        public OutlineXml(OutlineXml val)
        {
            this.m_outlines = val.m_outlines;
        }

        public OutlineXml Clone() => (OutlineXml)MemberwiseClone();

        public void load(string path)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                XmlStreamHelper.GetDocument(path, ref xmlDoc);

                XmlElement xmlRoot = xmlDoc.DocumentElement;

                if (xmlRoot.LocalName == "outlines")
                {
                    this.m_outlines.load(xmlRoot);
                }

            }
            catch (Exception err)
            {
                throw new Exception("OutlineXml.load exception:" + err.Message);
            }

        }

        public EvsanoOutlines getOutlines()
        {
            return (this.m_outlines);
        }
    }
}
