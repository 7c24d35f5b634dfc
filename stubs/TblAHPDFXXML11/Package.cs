// Part of the stand-in for the native PDF-to-XML engine: the intermediate XML package that it writes
// (<prefix>_catalog.xml, <prefix>_style.xml, <prefix>_document.xml and the image files).
using System.Globalization;
using System.Xml.Linq;

namespace TblAHPDFXXML11Engine
{
    class Package
    {
        /// <summary>The xlsx converter draws image ids up to 40 only.</summary>
        private const int MaxImages = 40;

        private readonly string folder;
        private readonly string prefix;
        private readonly Dictionary<string, string> runStyles = new Dictionary<string, string>();
        private readonly XElement styles = new XElement("styles");
        private readonly List<XElement> sheets = new List<XElement>();
        private readonly List<XElement> images = new List<XElement>();

        public Package(string folder, string prefix)
        {
            this.folder = folder;
            this.prefix = prefix;
            foreach (bool ruled in new[] { false, true })
            {
                foreach (bool right in new[] { false, true })
                {
                    var style = new XElement("style", new XAttribute("style-type", "cell"), new XAttribute("name", CellStyle(ruled, right)),
                        new XAttribute("align", right ? "right" : "left"), new XAttribute("vertical-align", "center"));
                    if (ruled)
                    {
                        foreach (string side in new[] { "t", "b", "l", "r" })
                        {
                            style.Add(new XElement("border-" + side, new XAttribute("border-type", "single"), new XAttribute("width", "0.5"), Color("#000000")));
                        }
                    }
                    styles.Add(style);
                }
            }
        }

        public static string CellStyle(bool ruled, bool right) => "c" + ((ruled ? 1 : 0) + (right ? 2 : 0));

        public static string Number(double value) => Math.Round(value, 2).ToString("0.##", CultureInfo.InvariantCulture);

        private static XElement Color(string rgb) => new XElement("color", new XAttribute("rgb", rgb));

        /// <summary>The name of the run style for this font and colour, added on first use.</summary>
        public string RunStyle(string font, double size, bool bold, bool italic, string rgb)
        {
            string key = string.Join("|", font, Number(size), bold, italic, rgb);
            if (!runStyles.TryGetValue(key, out string? name))
            {
                name = "r" + runStyles.Count;
                runStyles.Add(key, name);
                styles.Add(new XElement("style", new XAttribute("style-type", "run"), new XAttribute("name", name),
                    new XElement("font", new XAttribute("name", font), new XAttribute("size", Number(size)),
                        new XAttribute("bold", bold ? "true" : "false"), new XAttribute("italic", italic ? "true" : "false"), Color(rgb))));
            }
            return name;
        }

        /// <summary>Writes the image file and returns its catalog id, or null past the converter's limit.</summary>
        public string? AddImage(byte[] bytes, bool png)
        {
            if (images.Count >= MaxImages)
            {
                return null;
            }
            string id = "I" + (images.Count + 1);
            string href = prefix + "_" + id + (png ? ".png" : ".jpg");
            File.WriteAllBytes(Path.Combine(folder, href), bytes);
            images.Add(new XElement("content", new XAttribute("href", href), new XAttribute("file-type", png ? "png" : "jpeg"), new XAttribute("id", id)));
            return id;
        }

        public void AddSheet(XElement sheet) => sheets.Add(sheet);

        public void Save(string? title, string? author)
        {
            Directory.CreateDirectory(folder);
            var document = new XElement("document", new XAttribute("page-count", sheets.Count), sheets);
            if (!string.IsNullOrEmpty(title))
            {
                document.SetAttributeValue("title", title);
            }
            if (!string.IsNullOrEmpty(author))
            {
                document.SetAttributeValue("author", author);
            }
            var catalog = new XElement("contents",
                new XElement("content", new XAttribute("href", prefix + "_style.xml"), new XAttribute("file-type", "STYLE"), new XAttribute("id", "S0")),
                new XElement("content", new XAttribute("href", prefix + "_document.xml"), new XAttribute("file-type", "DOCUMENT"), new XAttribute("id", "D0")),
                images);
            Write(styles, "_style.xml");
            Write(document, "_document.xml");
            Write(catalog, "_catalog.xml");
        }

        private void Write(XElement root, string suffix)
        {
            new XDocument(new XDeclaration("1.0", "UTF-8", null), root).Save(Path.Combine(folder, prefix + suffix), SaveOptions.DisableFormatting);
        }
    }
}
