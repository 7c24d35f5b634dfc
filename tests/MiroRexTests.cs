/*
 * Calls the conversion's stages one at a time and checks their results and error codes. It covers
 * DoConvert's input checks, GetDocInfo's password and permission handling, and PdfTool's page
 * rewriting. It also covers PageRange parsing and ReadXml's option-file reading, each driven with
 * generated PDFs or inline XML. Errors are read through ErrorOf, and warnings through
 * opt.WarningErrorList, which these stages append to instead of throwing.
 */
using MiroRex;
using PdfSharp.Pdf.IO;
using static PdfToCells.Tests.TestFiles;

namespace PdfToCells.Tests
{
    /// <summary>MiroRex's stages behind the licence check, called as DoConvert calls them.</summary>
    public class MiroRexTests
    {
        /// <summary>
        /// Missing input gives 8020, output equal to input 8048, a missing output folder 8033, a
        /// read-only output 8047 and a blank output name 8048; only the valid pair reaches the
        /// licence and its 8010.
        /// </summary>
        [Theory]
        [InlineData("missing.pdf", "out.xlsx", 8020)]
        [InlineData("in.pdf", "in.pdf", 8048)]
        [InlineData("in.pdf", "none/out.xlsx", 8033)]
        [InlineData("in.pdf", "readonly.xlsx", 8047)]
        [InlineData("in.pdf", "  .xlsx", 8048)]
        [InlineData("in.pdf", "out.xlsx", 8010)]
        public void DoConvertChecksItsInputBeforeTheLicence(string pdf, string xlsx, int error)
        {
            string dir = NewDir();
            BlankPdf(dir, 1);
            File.WriteAllText(Path.Combine(dir, "readonly.xlsx"), "");
            // The read-only flag makes that output unwritable, which gives 8047.
            new FileInfo(Path.Combine(dir, "readonly.xlsx")).IsReadOnly = true;
            var ptc = new PdfToCellsObj();
            ptc.SetEnvironment(Bin);
            ptc.SetDocumentPath(Path.Combine(dir, pdf));
            ptc.SetOutputFilePath(Path.Combine(dir, xlsx));
            ptc.SetFormatType("@XLSX");
            Assert.Equal(error, ErrorOf(() => ptc.DoConvert()));
        }

        [Fact]
        public void GetDocInfoReadsPageCountAndPermissions()
        {
            string dir = NewDir();
            var opt = Option(BlankPdf(dir, 3));
            var info = new DocInfo();
            new PdfTool().GetDocInfo(opt, info);
            Assert.Equal(3, info.MaxPage);
            // An unencrypted blank PDF allows modification and trimming and is not copy-protected.
            Assert.True(info.IsModifyAllowed && info.IsTrimmingAllowed && !info.IsCopyProtect);

            File.WriteAllText(Path.Combine(dir, "bad.pdf"), "not a pdf");
            // Content that is not a PDF is reported as 8020, the same code as a missing file.
            Assert.Equal(8020, ErrorOf(() => new PdfTool().GetDocInfo(Option(Path.Combine(dir, "bad.pdf")), new DocInfo())));
        }

        [Fact]
        public void GetDocInfoNeedsTheRightPassword()
        {
            string pdf = BlankPdf(NewDir(), 2, doc => { doc.SecuritySettings.UserPassword = "user"; doc.SecuritySettings.OwnerPassword = "owner"; });
            // Both no password and a wrong one give 8021; the user password opens the file.
            Assert.Equal(8021, ErrorOf(() => new PdfTool().GetDocInfo(Option(pdf), new DocInfo())));
            Assert.Equal(8021, ErrorOf(() => new PdfTool().GetDocInfo(Option(pdf, password: "wrong"), new DocInfo())));
            var info = new DocInfo();
            new PdfTool().GetDocInfo(Option(pdf, password: "user"), info);
            Assert.Equal(2, info.MaxPage);
        }

        [Fact]
        public void CopyProtectedPdfIsRefusedUnlessIgnoredAndBlocksRotationAndTrimming()
        {
            string pdf = BlankPdf(NewDir(), 1, doc =>
            {
                doc.SecuritySettings.OwnerPassword = "owner";
                doc.SecuritySettings.PermitExtractContent = false;
                doc.SecuritySettings.PermitModifyDocument = false;
            });
            // Denying content extraction makes the file copy-protected, refused with 8022 unless
            // IgnoreCopyProtect is set, in which case GetDocInfo records the flags instead.
            Assert.Equal(8022, ErrorOf(() => new PdfTool().GetDocInfo(Option(pdf), new DocInfo())));

            var opt = Option(pdf);
            opt.IgnoreCopyProtect = true;
            var info = new DocInfo();
            new PdfTool().GetDocInfo(opt, info);
            Assert.True(info.IsCopyProtect && !info.IsModifyAllowed && !info.IsTrimmingAllowed);

            opt.RotateList.Add(new OptRotate { PageNo = 1, Angle = 90 });
            opt.TrimmingList.Add(new OptTrimming { PageNo = 1, Top = 10 });
            // Each call returns null and adds one warning: rotation adds IferrModifyNotAllowed and
            // trimming IferrPdfCannotTrimming; with IsTrimmingAllowed forced true, trimming still
            // fails and adds IferrTrimmingNotAllowed.
            Assert.Null(new PdfTool().RotatePage(opt, info));
            Assert.Null(new PdfTool().TrimmingPage(opt, info));
            info.IsTrimmingAllowed = true;
            Assert.Null(new PdfTool().TrimmingPage(opt, info));
            Assert.Equal(new[] { ErrorCode.IferrModifyNotAllowed, ErrorCode.IferrPdfCannotTrimming, ErrorCode.IferrTrimmingNotAllowed }, opt.WarningErrorList.ToArray());
        }

        [Fact]
        public void RotateTrimAndRemovePagesWriteNewPdfs()
        {
            var opt = Option(BlankPdf(NewDir(), 3));
            var info = new DocInfo();
            var tool = new PdfTool();
            tool.GetDocInfo(opt, info);

            opt.RotateList.Add(new OptRotate { PageNo = 2, Angle = 90 });
            // Each step writes a new file whose path becomes the input of the next, so removal
            // sees both the rotation and the trim.
            opt.PdfPath = tool.RotatePage(opt, info);
            opt.TrimmingList.Add(new OptTrimming { PageNo = 3, Top = 10, Bottom = 20, Left = 5, Right = 1 });
            opt.PdfPath = tool.TrimmingPage(opt, info);
            // Pages are kept in the order listed, 3 then 2, so the trimmed page 3 comes first in
            // the result.
            opt.PagesList.Add(new OptPages { PageNo = 3 });
            opt.PagesList.Add(new OptPages { PageNo = 2 });
            string result = tool.RemovePages(opt, info)!;

            Assert.StartsWith(opt.TempFolder!, result);
            using (var doc = PdfReader.Open(result, PdfDocumentOpenMode.Import))
            {
                Assert.Equal(2, doc.PageCount);
                Assert.Equal(300, doc.Pages[0].MediaBox.Width);
                var crop = doc.Pages[0].CropBox;
                // Margins are millimetres at 2.83465 points each; on a 300 by 800 page, left 5
                // gives X1 14.173, bottom 20 gives Y1 56.693, right 1 gives X2 297.165 and top 10
                // gives Y2 771.654.
                Assert.Equal(new[] { 5 * 2.83465, 20 * 2.83465, 300 - 2.83465, 800 - 10 * 2.83465 },
                    new[] { crop.X1, crop.Y1, crop.X2, crop.Y2 }.Select(v => Math.Round(v, 3)).ToArray(), new RoundedComparer());
                Assert.Equal(0, doc.Pages[0].Rotate);
                Assert.Equal(200, doc.Pages[1].MediaBox.Width);
                Assert.Equal(90, doc.Pages[1].Rotate);
            }
        }

        /// <summary>
        /// With MaxPage 5, lists keep their written order and spaces are ignored; 0 alone becomes
        /// page 1 and 0-0 means all pages. A reversed range is put in order and an end past 5 is
        /// cut to 5, each with a warning. A range wholly past the end, bad text, three parts or an
        /// overflowing number all fall back to all pages with a warning.
        /// </summary>
        [Theory]
        [InlineData("3,1-2", "3,1,2", false)]
        [InlineData(" 2 , 0", "2,1", false)]
        [InlineData("0-0", "1,2,3,4,5", false)]
        [InlineData("4-2", "2,3,4", true)]
        [InlineData("4-9", "4,5", true)]
        [InlineData("7-9", "1,2,3,4,5", true)]
        [InlineData("9", "5", true)]
        [InlineData("1,x", "1,2,3,4,5", true)]
        [InlineData("1-2-3", "1,2,3,4,5", true)]
        [InlineData("2,99999999999", "1,2,3,4,5", true)]
        [InlineData("2-99999999999", "1,2,3,4,5", true)]
        public void PageRangeSelectsPagesInTheOrderWritten(string range, string pages, bool warned)
        {
            var opt = Option("");
            var pageRange = new PageRange { PagesList = new List<OptPages>() };
            // MaxPage is given directly, so no PDF is read.
            pageRange.RangeCheck(opt, new DocInfo { MaxPage = 5 }, range);
            Assert.Equal(pages, string.Join(",", pageRange.PagesList.Select(p => p.PageNo)));
            Assert.Equal(warned ? new[] { ErrorCode.IferrIllegalPageno } : new ErrorCode[0], opt.WarningErrorList.ToArray());
        }

        [Fact]
        public void OptionFileSetsOptionsTrimmingAndRotation()
        {
            var opt = Option("");
            opt.XmlPath = Path.Combine(Bin, "data", "options.xml");
            new ReadXml().AnalyzerXml(opt, new DocInfo { MaxPage = 4 });

            Assert.Equal("2,3", string.Join(",", opt.PagesList.Select(p => p.PageNo)));
            Assert.True(opt.IsNoImage && opt.IsClippingText && opt.IsNotUseIndent && opt.IsChangeWhiteChar && opt.IsSetMinVlineLength && opt.IsRightIndent);
            Assert.False(opt.IsConvFontW || opt.IsClippingTextAndAdd || opt.IsTextBox || opt.IsSetMinHlineLength);
            Assert.Equal((10, 20, 30), (opt.Red, opt.Green, opt.Blue));
            // MinHlineValue is 2 while IsSetMinHlineLength is false, so a value can be read
            // without its switch being set.
            Assert.Equal((4.5f, 2f), (opt.MinVlineValue, opt.MinHlineValue));
            Assert.Equal("1:5,6,7,8|2:5,6,7,8", string.Join("|", opt.TrimmingList.Select(t => t.PageNo + ":" + t.Top + "," + t.Bottom + "," + t.Left + "," + t.Right)));
            Assert.Equal("3:90|4:90", string.Join("|", opt.RotateList.Select(r => r.PageNo + ":" + r.Angle)));
        }

        /// <summary>
        /// The rows give two xlsx-option elements, a wrong root, a rotate with no page number, a
        /// non-numeric colour, truncated XML and, for null, no file at all; each is error 8070.
        /// </summary>
        [Theory]
        [InlineData("<tbl-interface><xlsx-option/><xlsx-option/></tbl-interface>")]
        [InlineData("<other/>")]
        [InlineData("<tbl-interface><rotations num=\"1\"><rotate angle=\"90\"/></rotations></tbl-interface>")]
        [InlineData("<tbl-interface><xlsx-option><chwcolor r=\"x\" g=\"0\" b=\"0\"/></xlsx-option></tbl-interface>")]
        [InlineData("<tbl-interface><xlsx-option>")]
        [InlineData(null)]
        public void MalformedOptionFileIsAnInputError(string? xml)
        {
            var opt = Option("");
            opt.XmlPath = Path.Combine(NewDir(), "opt.xml");
            if (xml != null)
            {
                File.WriteAllText(opt.XmlPath, xml);
            }
            Assert.Equal(8070, ErrorOf(() => new ReadXml().AnalyzerXml(opt, new DocInfo { MaxPage = 4 })));
        }

        /// <summary>
        /// Treats values within 0.01 as equal, absorbing rounding in the crop box; the constant
        /// hash keeps values that compare equal in the same bucket.
        /// </summary>
        private class RoundedComparer : IEqualityComparer<double>
        {
            public bool Equals(double a, double b) => Math.Abs(a - b) < 0.01;
            public int GetHashCode(double d) => 0;
        }
    }
}
