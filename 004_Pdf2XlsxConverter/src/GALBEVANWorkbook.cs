/*
 * Loads an XML catalog through EvsanoXMLReader and exposes its document, styles and contents.
 * XMLCatalogPath must be set and Transform called before the other accessors are used, since they
 * read the fields Transform fills. Load errors are written to the console and rethrown. The Find
 * methods are plain aliases for the matching Get methods.
 */
using System;
using BraviNix;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;


namespace Pdf2XlsxConverter
{
    public class GALBEVANWorkbook
    {
        public string XMLCatalogPath { get; set; }
        public EvsanoXMLReader XMLReader { get; set; }
        public EvsanoDocument Document { get; set; }
        public EvsanoStyles Styles { get; set; }
        public EvsanoContents CatalogContents { get; set; }

        public GALBEVANWorkbook()
        {
            XMLReader = new EvsanoXMLReader();
        }

        public void Transform()
        {
            // Checked before loading so a missing path fails with its own name rather than inside
            // the reader.
            if (this.XMLCatalogPath == null)
                throw new ArgumentNullException(nameof(XMLCatalogPath));
            try
            {
                this.XMLReader.load(XMLCatalogPath);//Xmlファイルを読み込み
                this.Document = this.XMLReader.getDocument();
                this.Styles = this.XMLReader.getStyles();
                this.CatalogContents = this.XMLReader.getContents();
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.Message);
                // A bare throw keeps the original stack trace after logging.
                throw;
            }
        }

        public int GetNumberOfSheets()
        {
            return this.Document.getNumberOfSheet();
        }

        public EvsanoSheet GetSheetAt(int i)
        {
            return this.Document.getSheet(i);
        }

        public int GetNumberOfCatalogContents()
        {
            return this.CatalogContents.getNumberOfContents();
        }

        public EvsanoContent GetCatalogContent(int index)
        {
            return this.CatalogContents.getContent(index);
        }

        public EvsanoStyleRun GetRunStyle(string id)
        {
            return this.Styles.getRun(id);
        }

        public EvsanoStyleCell GetCellStyle(string id)
        {
            return this.Styles.getCell(id);
        }

        /// <summary>
        /// Resolves a content href against the catalog's folder with the platform's separator; when
        /// the path has no parent the result begins with the separator.
        /// </summary>
        public string GetCatalogContentPath(string href)
        {
            // The catalog file path is treated as a directory entry so Parent yields its folder;
            // e.g. path data/catalog.xml with href page1.xml gives data/page1.xml on a "/"
            // platform.
            System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo(this.XMLCatalogPath);
            string s = dir.Parent?.ToString();
            return s + System.IO.Path.DirectorySeparatorChar + href;
        }

        public EvsanoDocument GetDocument()
        {
            return this.Document;
        }

        public EvsanoStyleCell FindCellStyle(string styleID)
        {
            return this.GetCellStyle(styleID);
        }

        public EvsanoStyleRun FindRunStyle(string styleID)
        {
            return this.GetRunStyle(styleID);
        }
    }
}
