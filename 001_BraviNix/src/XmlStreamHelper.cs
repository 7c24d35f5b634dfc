using System.IO;
using System.Text;
using System.Xml;

namespace BraviNix
{
    public static class XmlStreamHelper
    {
        public static void GetDocument(string path, ref XmlDocument xml)
        {
            // Whitespace is kept so text nodes with spacing survive the load.
            xml.PreserveWhitespace = true;
            using FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
            using MemoryStream ms = new MemoryStream();
            // The whole file is buffered in memory, so the file handle is released before parsing,
            // and the reader decodes it as UTF-8.
            fs.CopyTo(ms);
            // Rewind stream to the beginning
            ms.Position = 0;
            // Move the memory stream into the XML stream reader to create the XML reader
            using StreamReader sr = new StreamReader(ms, Encoding.UTF8);
            xml.Load(sr);
        }
    }
}
