/*
 * Loads style definitions from an XML file into an EvsanoStyles object that callers read back with
 * getStyles. load parses the file through XmlStreamHelper and passes the root element on only when
 * its local name is styles; any other root changes nothing. Failures are rethrown as a plain
 * Exception carrying only the prefixed message.
 */
using System;
using System.Xml;

namespace BraviNix
{
    public class StyleXml
    {
        private EvsanoStyles m_styles;

        public StyleXml()
        {
            this.m_styles = new EvsanoStyles();
        }

        public StyleXml(StyleXml val)
        {
            this.m_styles = val.m_styles;
        }

        public StyleXml Clone() => (StyleXml)MemberwiseClone();

        public void load(string path)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                XmlStreamHelper.GetDocument(path, ref xmlDoc);

                XmlElement xmlRoot = xmlDoc.DocumentElement;

                if (xmlRoot.LocalName == "styles")
                {
                    this.m_styles.load(xmlRoot);
                }

            }
            catch (Exception err)
            {
                throw new Exception("StyleXml.load exception:" + err.Message);
            }

        }

        public EvsanoStyles getStyles()
        {
            return (this.m_styles);
        }
    }
}
