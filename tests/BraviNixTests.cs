/*
 * Exercises three parts of the BraviNix reading code directly, without running a conversion. It
 * checks the parser that returns a default instead of throwing, the helper that loads an XML file
 * into a document passed by reference, and the copy constructors and Clone of loaded style and
 * font objects. Element builds throwaway elements from inline XML so load can be fed without
 * files. The font test works on the shared FontService.Instance.
 */
using System.Xml;
using BraviNix;
using static PdfToCells.Tests.TestFiles;

namespace PdfToCells.Tests
{
    /// <summary>The rules under 001's reading of the package: attribute parsing, file opening and copies of what was read.</summary>
    public class BraviNixTests
    {
        /// <summary>
        /// Parses the literal into a fresh document and returns its root, so each load call gets an
        /// element with no package around it; malformed XML throws from LoadXml and fails the test.
        /// </summary>
        private static XmlElement Element(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc.DocumentElement!;
        }

        [Fact]
        public void NumbersThatDoNotFitTheTypeGiveTheDefault()
        {
            var parse = new NoExcptionParse();
            // Fractional text and a value past Int32.MaxValue both yield the supplied default 7,
            // while "12" parses normally; no exception escapes.
            Assert.Equal((7, 7, 12), (parse.Parse("1.5", 7), parse.Parse("3000000000", 7), parse.Parse("12", 7)));
            // A negative for uint and 40000, above Int16.MaxValue, for short also give back the
            // default, so the other overloads reject out-of-range text the same way.
            Assert.Equal((7u, (short)7), (parse.Parse("-1", 7u), parse.Parse("40000", (short)7)));
        }

        [Fact]
        public void PackageFileIsReadWhileAnotherReaderHoldsIt()
        {
            string path = Path.Combine(Bin, "data", "pkg", "style.xml");
            // This stream holds the file open with FileShare.Read, so GetDocument has to open it
            // with a compatible share mode or an IOException would fail the test here.
            using (new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                var xml = new XmlDocument();
                XmlStreamHelper.GetDocument(path, ref xml);
                Assert.NotNull(xml.DocumentElement);
            }
        }

        [Fact]
        public void CopiesOfLoadedStylesKeepTheirValues()
        {
            var pageNo = new EvsanoStylePageNo();
            pageNo.load(Element("<style name='pn' parent='base' start-no='3' no-type='roman' no-format='- # -'/>"));
            var copy = new EvsanoStylePageNo(pageNo);
            Assert.Equal(("pn", "base", 3, "roman", "- # -"),
                (copy.getCommonAttr().getName(), copy.getCommonAttr().getParent(), copy.getStartNo(), copy.getNoType(), copy.getNoFormat()));

            var outlines = new EvsanoOutlines();
            outlines.load(Element("<outlines><outline outline-id='1'/></outlines>"));
            // Loading two outlines into the clone must leave the original at one, so Clone cannot
            // share its outline list with the source.
            outlines.Clone().load(Element("<outlines><outline outline-id='2'/><outline outline-id='3'/></outlines>"));
            Assert.Equal(1, outlines.getNumberOfOutline());
        }

        [Fact]
        public void CopiedFontServiceKeepsTheSelectedFamily()
        {
            var font = new EvsanoFont();
            font.load(Element("<font name='DejaVu Sans' size='10'/>"));
            // Selects on the process-wide instance, and the copy below is compared with whatever
            // family and character set this selection left there.
            FontService.Instance.selectAliasFont(font);
            var copy = new FontService(FontService.Instance);
            Assert.Equal((FontService.Instance.getFamilyName(), FontService.Instance.getCharSet()), (copy.getFamilyName(), copy.getCharSet()));
        }
    }
}
