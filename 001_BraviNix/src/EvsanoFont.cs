/*
 * Holds a font description read from one XML element: name, encoding and pitch as raw strings;
 * size, scaling percentages and character spacing as numbers; style flags; and a foreground and a
 * background colour. load fills the scalar fields from attributes, then updates the two colour
 * objects from direct "color" and "back-color" children. The getters return the stored values, the
 * colours by reference, and dump prints everything with both colours one level deeper.
 */
using System.Xml;

namespace BraviNix
{
    public class EvsanoFont
    {
        private string m_name;
        private string m_encoding;
        private string m_pitch;
        private float m_size;
        /// <summary>
        /// Stored as parsed integers, with nothing here clamping them to a range.
        /// </summary>
        private int m_horizontal_percent;
        private int m_vertical_percent;
        private float m_space_character;
        private bool m_bold;
        private bool m_italic;
        private bool m_serif;
        /// <summary>
        /// Both colour objects are created by the constructor and reused by load, never replaced,
        /// so references obtained from getColor or getBackColor stay attached to this font across
        /// reloads.
        /// </summary>
        private EvsanoColor m_color;
        private EvsanoColor m_back_color;
        public void dump(int level)
        {
            DumpHelper.dump(level, "EvsanoFont");
            DumpHelper.dump(level + 1, "m_name:" + m_name);
            DumpHelper.dump(level + 1, "m_encoding:" + m_encoding);
            DumpHelper.dump(level + 1, "m_pitch:" + m_pitch);
            DumpHelper.dump(level + 1, "m_size:" + m_size.ToString());
            DumpHelper.dump(level + 1, "m_horizontal_percent:" + m_horizontal_percent.ToString());
            DumpHelper.dump(level + 1, "m_vertical_percent:" + m_vertical_percent.ToString());
            DumpHelper.dump(level + 1, "m_space_character:" + m_space_character.ToString());
            DumpHelper.dump(level + 1, "m_bold:" + m_bold.ToString());
            DumpHelper.dump(level + 1, "m_italic:" + m_italic.ToString());
            DumpHelper.dump(level + 1, "m_serif:" + m_serif.ToString());
            m_color.dump(level + 1);
            m_back_color.dump(level + 1);
        }
        public EvsanoFont()
        {
            m_name = "";
            m_encoding = "";
            m_pitch = "";
            m_size = 0.0f;
            m_horizontal_percent = 0;
            m_vertical_percent = 0;
            m_space_character = 0.0f;
            m_bold = false;
            m_italic = false;
            m_serif = false;
            m_color = new EvsanoColor();
            m_back_color = new EvsanoColor();
        }
        /// <summary>
        /// The copy shares the two EvsanoColor objects with val, so a later load on either font
        /// changes the colours both report.
        /// </summary>
        public EvsanoFont(EvsanoFont val)
        {
            m_name = val.m_name;
            m_encoding = val.m_encoding;
            m_pitch = val.m_pitch;
            m_size = val.m_size;
            m_horizontal_percent = val.m_horizontal_percent;
            m_vertical_percent = val.m_vertical_percent;
            m_space_character = val.m_space_character;
            m_bold = val.m_bold;
            m_italic = val.m_italic;
            m_serif = val.m_serif;
            m_color = val.m_color;
            m_back_color = val.m_back_color;
        }
        public EvsanoFont Clone()
        {
            // MemberwiseClone gives the same sharing as the copy constructor: scalars are copied
            // and the colour objects are shared.
            return (EvsanoFont)MemberwiseClone();
        }
        public void load(System.Xml.XmlElement currentElem)
        {
            NoExcptionParse noe = new NoExcptionParse();
            string attr;
            attr = currentElem.GetAttribute("name", currentElem.NamespaceURI);
            m_name = attr;
            attr = currentElem.GetAttribute("encoding", currentElem.NamespaceURI);
            m_encoding = attr;
            attr = currentElem.GetAttribute("pitch", currentElem.NamespaceURI);
            m_pitch = attr;
            attr = currentElem.GetAttribute("size", currentElem.NamespaceURI);
            // Numbers and flags go through NoExcptionParse.Parse with a second argument matching
            // the field's type (0.0f, 0 or false). GetAttribute returns "" when the attribute is
            // absent in the element's namespace URI.
            m_size = noe.Parse(attr, 0.0f);
            attr = currentElem.GetAttribute("horizontal-percent", currentElem.NamespaceURI);
            m_horizontal_percent = noe.Parse(attr, 0);
            attr = currentElem.GetAttribute("vertical-percent", currentElem.NamespaceURI);
            m_vertical_percent = noe.Parse(attr, 0);
            attr = currentElem.GetAttribute("space-character", currentElem.NamespaceURI);
            m_space_character = noe.Parse(attr, 0.0f);
            attr = currentElem.GetAttribute("bold", currentElem.NamespaceURI);
            m_bold = noe.Parse(attr, false);
            attr = currentElem.GetAttribute("italic", currentElem.NamespaceURI);
            m_italic = noe.Parse(attr, false);
            attr = currentElem.GetAttribute("serif", currentElem.NamespaceURI);
            m_serif = noe.Parse(attr, false);
            // Unlike the lists in the sibling classes, the colours are not reset first. Without a
            // matching child they keep their earlier values, and with several matching children
            // the last one wins, because EvsanoColor.load overwrites all three fields.
            System.Xml.XmlNode node = currentElem.FirstChild;
            do
            {
                if (node != null)
                {
                    if (node is System.Xml.XmlElement elem)
                    {
                        // Child elements with any other name fall through the switch and are
                        // ignored.
                        switch (elem.LocalName)
                        {
                            case "color":
                                m_color.load(elem);
                                break;
                            case "back-color":
                                m_back_color.load(elem);
                                break;
                        }
                    }
                    node = node.NextSibling;
                }
            } while (node != null);
        }
        public string getName()
        {
            return m_name;
        }
        public string getEncoding()
        {
            return m_encoding;
        }
        public string getPitch()
        {
            return m_pitch;
        }
        public float getSize()
        {
            return m_size;
        }
        public int getHorizontalPercent()
        {
            return m_horizontal_percent;
        }
        public int getVerticalPercent()
        {
            return m_vertical_percent;
        }
        public float getSpaceCharacter()
        {
            return m_space_character;
        }
        public bool getBold()
        {
            return m_bold;
        }
        public bool getItalic()
        {
            return m_italic;
        }
        public bool getSerif()
        {
            return m_serif;
        }
        public EvsanoColor getColor()
        {
            // Returns the live colour object, not a copy, so loading into it changes this font's
            // colour.
            return m_color;
        }
        public EvsanoColor getBackColor()
        {
            return m_back_color;
        }
    }
}
