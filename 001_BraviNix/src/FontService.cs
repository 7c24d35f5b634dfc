/*
 * Resolves a source font description into an installed font and measures text with it.
 * selectAliasFont copies the attributes of an EvsanoFont and maps its name through an alias table,
 * which is read from a properties file on first use. It also records the GDI character set and
 * family name that System.Drawing reports for the resolved name. getTextWidth then draws with the
 * stored name and bold and italic flags, and converts pixel widths to points using the DPI
 * captured at construction. The shared Instance keeps this state between calls, so each
 * selectAliasFont call replaces what the previous one set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace BraviNix
{
    /// <summary>
    /// Singleton class
    /// </summary>
    public sealed class FontService
    {
        private string srcName = "";
        private bool bold;
        private string encoding = "";

        private int horizontalPercent = 100;
        private bool italic;
        private string fontName = "";

        private string pitch = "";
        private bool serif;
        private double size;

        private double spaceCharacter;

        private int verticalPercent = 100;

        private EvsanoColor color;
        private EvsanoColor backColor;
        private Dictionary<string, string> bundles;
        private byte charSet;

        private string familyName = "";
        /// <summary>
        /// Pixels per inch used by getTextWidth to turn pixel widths into points; it stays 96
        /// unless the private constructor measures another value.
        /// </summary>
        private float displayDpi = 96;

        private static FontService instance = new FontService();

        private FontService()
        {
            this.color = new EvsanoColor();
            this.backColor = new EvsanoColor();

            this.bundles = null;
            // Reads the horizontal resolution from a Graphics made over a throwaway bitmap, then
            // releases both.
            Bitmap dummyImage = new Bitmap(10, 10);
            Graphics g = Graphics.FromImage(dummyImage);
            displayDpi = g.DpiX;
            dummyImage.Dispose();
            g.Dispose();
        }

        public FontService(FontService val)
        {
            this.srcName = val.srcName;
            this.bold = val.bold;
            this.encoding = val.encoding;
            this.horizontalPercent = val.horizontalPercent;
            this.italic = val.italic;
            this.fontName = val.fontName;
            this.pitch = val.pitch;
            this.serif = val.serif;
            this.size = val.size;
            this.spaceCharacter = val.spaceCharacter;
            this.verticalPercent = val.verticalPercent;
            this.color = val.color;
            this.backColor = val.backColor;
            this.charSet = val.charSet;
            this.familyName = val.familyName;
            this.displayDpi = val.displayDpi;

            // Builds a separate dictionary with the same entries, so changing one copy's aliases
            // does not affect the other; a null table stays null and is loaded later on demand.
            if (val.bundles != null)
            {
                this.bundles = new Dictionary<string, string>();

                foreach (KeyValuePair<string, string> d in val.bundles)
                {
                    this.bundles.Add(d.Key, d.Value);
                }
            }
        }

        public static FontService Instance => instance;

        /// <summary>
        /// Shallow copy: unlike the copy constructor, the clone and its source refer to the same
        /// bundles dictionary.
        /// </summary>
        public FontService Clone() => (FontService)MemberwiseClone();

        private void loadFdb()
        {
            // The table is created before the path check, so when PDF2OOXML_FDB is unset or the
            // file can't be read it ends up empty or partly filled rather than null, and
            // selectAliasFont does not load it again.
            this.bundles = new Dictionary<string, string>();
            String fdb = Environment.GetEnvironmentVariable("PDF2OOXML_FDB");

            if (fdb != null && fdb.Length > 0)
            {
                try
                {
                    StreamReader stream = new StreamReader(Path.Combine(fdb, "pdf2ooxml.properties"));
                    string strLine;

                    while ((strLine = stream.ReadLine()) != null)
                    {
                        // Only the first two pieces are used: a line "a=b=c" maps a to b, and a
                        // line without '=' is skipped. A repeated key keeps the value from its
                        // last line.
                        String[] nameValue = strLine.Split(new[] { "=" }, StringSplitOptions.None);

                        if (nameValue.Length > 1)
                        {
                            if (this.bundles.ContainsKey(nameValue[0]))
                            {
                                this.bundles[nameValue[0]] = nameValue[1];
                            }
                            else
                            {
                                this.bundles.Add(nameValue[0], nameValue[1]);
                            }
                        }
                    }

                    stream.Close();
                }
                catch (FileNotFoundException e)
                {
                    e.ToString();
                }
                catch (IOException e)
                {
                    e.ToString();
                }
            }
        }

        public void selectAliasFont(EvsanoFont ahfont)
        {
            this.srcName = ahfont.getName();
            this.fontName = this.srcName;

            // The '@' is dropped from the name used for drawing, but the alias lookup below uses
            // srcName with it kept, and a found alias replaces this name entirely.
            this.fontName = this.fontName.Replace("@", "");

            if (this.bundles is null)
            {
                this.loadFdb();
            }

            if (this.bundles != null && this.bundles.ContainsKey(this.srcName))
            {
                this.fontName = this.bundles[this.srcName];
            }

            this.bold = ahfont.getBold();
            this.encoding = ahfont.getEncoding();
            this.horizontalPercent = ahfont.getHorizontalPercent();
            this.italic = ahfont.getItalic();
            this.pitch = ahfont.getPitch();
            this.serif = ahfont.getSerif();
            this.size = ahfont.getSize();
            this.spaceCharacter = ahfont.getSpaceCharacter();
            this.verticalPercent = ahfont.getVerticalPercent();
            this.color = ahfont.getColor();
            this.backColor = ahfont.getBackColor();

            FontStyle style = FontStyle.Regular;

            float sizeF = 10;

            // A fixed 10-point regular font is created only to read the GDI character set for the
            // name, then disposed.
            Font font = new Font(this.fontName, sizeF, style, GraphicsUnit.Point);

            this.charSet = font.GdiCharSet;
            font.Dispose();

            FontFamily fontFamily;
            try
            {
                // When this constructor throws for the name, the generic sans-serif family's name
                // is stored instead.
                fontFamily = new FontFamily(this.fontName);
            }
            catch
            {
                fontFamily = FontFamily.GenericSansSerif;
            }
            this.familyName = fontFamily.Name;
        }

        public int getTextWidth(string testStr, float emSize)
        {
            // The layout box is sized from the string length (counted as at least 1) so that
            // measurement has room; for "ab" at 10 points the box is 120 by 60.
            int strLen = testStr.Length > 1 ? testStr.Length : 1;
            float width = emSize * (strLen + 1) * 4;
            float height = emSize * (strLen + 1) * 2;

            FontStyle style = FontStyle.Regular;

            if (this.getBold())
            {
                style |= FontStyle.Bold;
            }

            if (this.getItalic())
            {
                style |= FontStyle.Italic;
            }

            Font font = new Font(this.fontName, emSize, style, GraphicsUnit.Point);

            Size mesureSize = new Size((int)width, (int)height);
            double width1 = TextRenderer.MeasureText(testStr, font, mesureSize, TextFormatFlags.NoPadding).Width;
            font.Dispose();
            // MeasureText reports pixels; scaling by 72 over the DPI gives points, e.g. 96 px at
            // 96 DPI becomes 72, and the cast truncates any fraction.
            double width2 = (width1 * 72 / displayDpi);
            return (int)width2;
        }

        public bool getBold()
        {
            return this.bold;
        }

        public string getEncoding()
        {
            return this.encoding;
        }

        public int getHorizontalPercent()
        {
            return this.horizontalPercent;
        }

        public bool getItalic()
        {
            return this.italic;
        }

        public string getName()
        {
            return this.fontName;
        }

        public string getPitch()
        {
            return this.pitch;
        }

        public bool getSerif()
        {
            return this.serif;
        }

        public double getSize()
        {
            return this.size;
        }

        public double getSpaceCharacter()
        {
            return this.spaceCharacter;
        }

        public int getVerticalPercent()
        {
            return this.verticalPercent;
        }

        public EvsanoColor getColor()
        {
            return this.color;
        }

        public EvsanoColor getBackColor()
        {
            return this.backColor;
        }

        public byte getCharSet()
        {
            return this.charSet;
        }

        public string getFamilyName()
        {
            return this.familyName;
        }
    }
}
