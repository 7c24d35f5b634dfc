/*
 * Wraps a PDF-to-spreadsheet conversion behind a set-then-run object. Callers store paths and
 * options through the Set methods, then DoConvert validates the paths, checks the license through
 * the native LoadLicense entry point and builds a TblOption that drives the pipeline. The pipeline
 * reads document info, optionally applies an XML option file with rotation and trimming, narrows
 * the pages, writes an intermediate catalog into a per-run temp folder and finally writes the
 * workbook. License bits fill in only options whose Set methods were never called. Failures
 * surface as PtCException thrown by IssueError, and SetEnvironment should run first so the license
 * path can be found.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;
using System.Collections.Generic;

namespace MiroRex
{
    // インターフェース本体
    public class PdfToCellsObj
    {
        /// <summary>
        /// Native license check. The path names the license file, the date struct goes in by
        /// pointer, and the five StringBuilder buffers receive license text. The flag bits and
        /// platform come back as out values, and the integer result is a status code that
        /// GetVersionString and CheckLicense map to errors.
        /// </summary>
        [DllImport("TblSupport11.dll", EntryPoint = "LoadLicense")]
        private static extern int LoadLicense(string path, out int flag, IntPtr pStructure, out int platform, string productType, int majorVersion, int minorVersion,
                  int usableperiod, StringBuilder SerialNumber, StringBuilder CompanyName, StringBuilder SectionName, StringBuilder UserName, StringBuilder MaintenanceLimit);

        /// <summary>
        /// Three-int date handed to LoadLicense by pointer; both callers fill it with the release
        /// date from Constants before copying it to unmanaged memory.
        /// </summary>
        public struct DateStruct
        {
            public int year;
            public int month;
            public int day;
        }


        /// <summary>
        /// Holds the fixed strings and numbers used here: environment variable names, license file
        /// name, product names, version text and release date.
        /// </summary>
        private readonly VersionResource Constants = new VersionResource();

        /// <summary>
        /// CheckLicense accepts only Constants.FormatTypeXlsx here, so with the empty default
        /// DoConvert fails unless SetFormatType was called with that value.
        /// </summary>
        private string FormatType { get; set; } = "";
        private string PdfPath { get; set; } = "";
        private string XlsxPath { get; set; } = "";
        /// <summary>
        /// Stays empty unless the two-argument SetDocumentPath is used; it is passed unchanged into
        /// TblOption.
        /// </summary>
        private string Password { get; set; } = "";
        private string XmlPath { get; set; } = "";
        /// <summary>
        /// An empty string means every page; any other value is parsed by PageRange.RangeCheck
        /// during DoConvert.
        /// </summary>
        private string PageRange { get; set; } = "";

        private bool IsConvFontW { get; set; } = true;
        private bool IsChangeWhiteTextColor { get; set; } = false;

        /// <summary>
        /// Replacement color for white text, white by default. These option properties are public
        /// and can be assigned directly, but only the Set methods raise the Used flag that stops
        /// SetOptionFromLicenseFile from overriding them.
        /// </summary>
        public int ChangeColorRed { get; set; } = 255;
        public int ChangeColorGreen { get; set; } = 255;
        public int ChangeColorBlue { get; set; } = 255;
        public bool IsClippingText { get; set; } = false;
        public bool IsClippingTextAndAdd { get; set; } = false;
        public bool IsNotUseAlignment { get; set; } = false;
        public bool IsNotUseIndent { get; set; } = false;
        public bool IsMinVlineLength { get; set; } = false;
        public bool IsMinHlineLength { get; set; } = false;
        public bool IsNoImage { get; set; } = false;
        public bool IsRightIndent { get; set; } = false;
        public bool IsNoAdjustLineHeight { get; set; } = false;
        /// <summary>
        /// The 3.0 default matches the value SetOptionFromLicenseFile writes when the license turns
        /// these limits on.
        /// </summary>
        public float MinVlineValue { get; set; } = 3.0f;
        public float MinHlineValue { get; set; } = 3.0f;

        /// <summary>
        /// Created fresh by each DoConvert run just after the option checks, so it holds only the
        /// latest run's warnings and stays null until a run gets that far.
        /// </summary>
        private List<WarningMessage> WarningList;

        /// <summary>
        /// Each flag is raised by its Set method and never cleared. SetOptionFromLicenseFile
        /// applies a license default only while the flag is false, so an explicit call, even one
        /// passing false, wins over the license for the lifetime of this object.
        /// </summary>
        private bool UsedChangeWhiteTextColor { get; set; } = false;
        private bool UsedSetClippingText { get; set; } = false;
        private bool UsedSetClippingTextAndAdd { get; set; } = false;
        private bool UsedSetSetNotUseAlignment { get; set; } = false;
        private bool UsedSetSetNotUseIndent { get; set; } = false;
        private bool UsedSetMinVerticalLineLength { get; set; } = false;
        private bool UsedSetMinHorizontalLineLength { get; set; } = false;
        private bool UsedSetNoImage { get; set; } = false;
        private bool UsedSetRightIndent { get; set; } = false;
        private bool UsedSetNoAdjustLineHeight { get; set; } = false;

        /// <summary>
        /// Both are stored by CheckLicense: LicenceOption holds the raw flag bits and LicenseError
        /// the LoadLicense status, where 4 later marks the run as evaluation.
        /// </summary>
        private int LicenceOption { get; set; }
        private int LicenseError { get; set; }

        /// <summary>
        /// Stores the folder under the variable named by Constants.HomePath, which GetLicensePath
        /// reads, and puts the folder and its lib_cplusplus subfolder in front of the process PATH.
        /// Only the current process environment changes.
        /// </summary>
        public void SetEnvironment(string binFolderPath)
        {
            Environment.SetEnvironmentVariable(Constants.HomePath, binFolderPath, EnvironmentVariableTarget.Process);
            var envPath = Environment.GetEnvironmentVariable(Constants.Path, EnvironmentVariableTarget.Process);
            // Example: folder C:\app gives "C:\app;C:\app\lib_cplusplus;" followed by the old
            // PATH, so both folders are searched before the existing entries.
            var path = binFolderPath + ";" + binFolderPath + "\\lib_cplusplus;" + envPath;
            Environment.SetEnvironmentVariable(Constants.Path, path, EnvironmentVariableTarget.Process);
        }

        /// <summary>
        /// Calls LoadLicense, then builds multi-line text from the product name for the reported
        /// platform, the version constants and the five license buffers. Status 0 or 4 returns the
        /// text. Statuses 1, 2, 3, 5 and 6 throw, and every one except 1 carries the text. Any
        /// other status returns null.
        /// </summary>
        public string GetVersionString()
        {
            DateStruct dateStruct = new DateStruct();
            dateStruct.year = Constants.ReleaseYear;
            dateStruct.month = Constants.ReleaseMonth;
            dateStruct.day = Constants.ReleaseDay;
            string retVersionInfo;
            // 256-character buffers that the native call fills; their contents are appended to the
            // version text below.
            StringBuilder serialNumber = new StringBuilder(256);
            serialNumber.Length = 0;
            serialNumber.Clear();
            StringBuilder companyName = new StringBuilder(256);
            companyName.Length = 0;
            companyName.Clear();
            StringBuilder sectionName = new StringBuilder(256);
            sectionName.Length = 0;
            sectionName.Clear();
            StringBuilder userName = new StringBuilder(256);
            userName.Length = 0;
            userName.Clear();
            StringBuilder maintenanceLimit = new StringBuilder(256);
            maintenanceLimit.Length = 0;
            maintenanceLimit.Clear();

            // The struct is copied into CoTaskMem so the native call gets a fixed pointer; the
            // memory is read back and freed right after the call.
            IntPtr pDate = Marshal.AllocCoTaskMem(Marshal.SizeOf(dateStruct));
            Marshal.StructureToPtr(dateStruct, pDate, false);

            int retErr;
            int licenseFlag;
            int platform;
            retErr = LoadLicense(GetLicensePath(), out licenseFlag, pDate, out platform, Constants.ProductType, Constants.MajorVersion, Constants.MinorVersion,
                    Constants.Usableperiod, serialNumber, companyName, sectionName, userName, maintenanceLimit);

            DateStruct stct = (DateStruct)Marshal.PtrToStructure(pDate, typeof(DateStruct));
            Marshal.FreeCoTaskMem(pDate);

            // A platform of 64 or 32 picks a specific product name; any other value falls back to
            // the generic one.
            string productName = GetProductName(platform);

            retVersionInfo = productName + " " + Constants.VersionNo + " " + Constants.ReleaseNo + " " + Constants.FileVersion + "\r\n";
            retVersionInfo += Constants.CopyRight + "\r\n";
            retVersionInfo += Constants.SerialNo + serialNumber + "\r\n";
            retVersionInfo += Constants.CompanyName + companyName + "\r\n";
            retVersionInfo += Constants.SectionName + sectionName + "\r\n";
            retVersionInfo += Constants.UserName + userName + "\r\n";
            retVersionInfo += Constants.MaintenanceLimit + maintenanceLimit + "\r\n";

            if (retErr == 0)
            {
                // Bit 0x01 of the flag adds the xlsx line. For example, flag 0x21 has that bit and
                // gets the line, while 0x20 does not.
                if ((licenseFlag & 0x01) > 0)
                {
                    retVersionInfo += Constants.AddStringXlsx + "\r\n";
                }
                return retVersionInfo;
            }
            else if (retErr == 2)
            {
                // IssueError always throws, so none of these error branches reach the final
                // return.
                IssueError(ErrorCode.IferrMaintenanceLimit, retVersionInfo);
            }
            else if (retErr == 1)
            {
                IssueError(ErrorCode.IferrInvalidlicense);
            }
            else if (retErr == 5)
            {
                IssueError(ErrorCode.IferrOtherPlatformLicense, retVersionInfo);
            }
            else if (retErr == 6)
            {
                IssueError(ErrorCode.iferrOtherVersionLicense, retVersionInfo);
            }
            else if (retErr == 3)
            {
                IssueError(ErrorCode.IferrExpirelicense, retVersionInfo);
            }
            else if (retErr == 4)
            {
                // Status 4 is handled like status 0 here; DoConvert passes the same status on as
                // IsEvaluation.
                if ((licenseFlag & 0x01) > 0)
                {
                    retVersionInfo += Constants.AddStringXlsx + "\r\n";
                }
                return retVersionInfo;
            }
            return null;
        }

        /// <summary>
        /// Sets both the input file and the password used to open it.
        /// </summary>
        public void SetDocumentPath(string fileName, string passWord)
        {
            PdfPath = fileName;
            Password = passWord;
        }

        /// <summary>
        /// Leaves any earlier password in place.
        /// </summary>
        public void SetDocumentPath(string fileName)
        {
            PdfPath = fileName;
        }

        public void SetOutputFilePath(string fileName)
        {
            XlsxPath = fileName;
        }

        public void SetFormatType(string formatType)
        {
            FormatType = formatType;
        }

        public void SetOptionFilePath(string fileName)
        {
            XmlPath = fileName;
        }

        public void SetPageRange(string page)
        {
            PageRange = page;
        }

        public void SetConvFontW(bool isConvFontW)
        {
            IsConvFontW = isConvFontW;
        }

        /// <summary>
        /// Turns white-text recoloring on or off and records the color. Because the call marks the
        /// option as used, a license-supplied recoloring to black no longer applies.
        /// </summary>
        public void ChangeWhiteTextColor(bool b, int red, int green, int blue)
        {
            IsChangeWhiteTextColor = b;
            ChangeColorRed = red;
            ChangeColorGreen = green;
            ChangeColorBlue = blue;
            UsedChangeWhiteTextColor = true;
        }

        public void SetClippingText(bool b)
        {
            IsClippingText = b;
            UsedSetClippingText = true;
        }

        public void SetClippingTextAndAdd(bool b)
        {
            IsClippingTextAndAdd = b;
            UsedSetClippingTextAndAdd = true;
        }

        public void SetNotUseAlignment(bool b)
        {
            IsNotUseAlignment = b;
            UsedSetSetNotUseAlignment = true;
        }

        public void SetNotUseIndent(bool b)
        {
            IsNotUseIndent = b;
            UsedSetSetNotUseIndent = true;
        }

        public void SetMinVerticalLineLength(bool b, float f)
        {
            IsMinVlineLength = b;
            MinVlineValue = f;
            UsedSetMinVerticalLineLength = true;
        }

        public void SetMinHorizontalLineLength(bool b, float f)
        {
            IsMinHlineLength = b;
            MinHlineValue = f;
            UsedSetMinHorizontalLineLength = true;
        }

        public void SetNoImage(bool b)
        {
            IsNoImage = b;
            UsedSetNoImage = true;
        }

        public void SetRightIndent(bool b)
        {
            IsRightIndent = b;
            UsedSetRightIndent = true;
        }

        public void SetNoAdjustLineHeight(bool b)
        {
            IsNoAdjustLineHeight = b;
            UsedSetNoAdjustLineHeight = true;
        }

        /// <summary>
        /// Appends the warnings of the last DoConvert run to the caller's list without clearing it.
        /// Call it only after a DoConvert run, because WarningList is created there.
        /// </summary>
        public void GetConvertingError(List<WarningMessage> list)
        {
            foreach (var item in WarningList)
            {
                list.Add(item);
            }
        }



        /// <summary>
        /// Runs the whole conversion and returns 0 on success. Any failure leaves as a
        /// PtCException. The steps run in a fixed order: path checks, license check, license
        /// defaults, option build, temp folder, document info, XML options with rotate and trim,
        /// page range, page removal, intermediate transform, workbook write, temp cleanup and
        /// warning collection.
        /// </summary>
        public int DoConvert()
        {
            // These input checks come before the license call. Because IssueError throws, the
            // first failing check ends the run.
            if (false == File.Exists(PdfPath))       // PDFファイルが存在するか。
            {
                IssueError(ErrorCode.IferrPdfInputFailed, PdfPath);
            }

            // Catches the output path naming the input file, which would otherwise overwrite the
            // source.
            if (PdfPath == XlsxPath)
            {
                IssueError(ErrorCode.IferrOutputInvalidFileName, XlsxPath);
            }

            // 出力Excelのパスが存在するか。
            string xDir = Path.GetDirectoryName(XlsxPath); // Returns path (without filename)
            // GetDirectoryName of a bare name such as "out.xlsx" is "", so an output written to
            // the working directory skips the directory-exists check.
            if (false == Directory.Exists(xDir) && "" != xDir)
            {
                IssueError(ErrorCode.IferrOutputPathNotexist, XlsxPath);
            }

            // 出力EXCELファイルが存在し、書込み禁止の場合
            if (File.Exists(XlsxPath) == true && new FileInfo(XlsxPath).IsReadOnly == true)
            {
                IssueError(ErrorCode.IferrOutputFileAccessdenied, XlsxPath);
            }

            // Rejects names with no characters before the extension, such as ".xlsx".
            string filename = Path.GetFileNameWithoutExtension(XlsxPath);
            if (filename == "")
            {
                IssueError(ErrorCode.IferrOutputInvalidFileName, XlsxPath);
            }
            else
            {
                // The loop stops at the first non-whitespace character, so the last character seen
                // is whitespace only when the name is all whitespace. "  " ends on ' ' and is
                // rejected, while " a" ends on 'a' and passes.
                char firstWhiteSpaceChar = ' ';
                foreach (var chr in filename)
                {
                    firstWhiteSpaceChar = chr;
                    if (!Char.IsWhiteSpace(chr))
                    {
                        break;
                    }
                }
                if (Char.IsWhiteSpace(firstWhiteSpaceChar))
                {
                    IssueError(ErrorCode.IferrOutputInvalidFileName, XlsxPath);
                }
            }

            // CheckLicense stores LicenceOption, which SetOptionFromLicenseFile reads, so this
            // order must be kept.
            CheckLicense();

            SetOptionFromLicenseFile();

            // Sheet merge, vertical cell merge and text box are fixed here. License bit 0x10
            // enables password input and bit 0x20 ignores copy protection. For example,
            // LicenceOption 0x30 sets both.
            TblOption opt = new TblOption()
            {
                IsSheetMerge = false,
                IsNoImage = IsNoImage,
                IsVerticalCellMerge = false,
                IsTextBox = true,
                IsEvaluation = (LicenseError == 4),
                PdfPath = PdfPath,
                XlsxPath = XlsxPath,
                Password = Password,
                XmlPath = XmlPath,
                RotateList = new List<OptRotate>(),
                TrimmingList = new List<OptTrimming>(),
                PagesList = new List<OptPages>(),
                WarningErrorList = new List<ErrorCode>(),
                IsInputPassword = ((LicenceOption & 0x10) > 0),
                IgnoreCopyProtect = ((LicenceOption & 0x20) > 0),
                IsSetPages = (PageRange != ""),
                IsConvFontW = IsConvFontW,
                IsClippingText = IsClippingText,
                IsClippingTextAndAdd = IsClippingTextAndAdd,
                IsNotUseAlignment = IsNotUseAlignment,
                IsNotUseIndent = IsNotUseIndent,
                IsChangeWhiteChar = IsChangeWhiteTextColor,
                Red = ChangeColorRed,
                Green = ChangeColorGreen,
                Blue = ChangeColorBlue,

                IsSetMinVlineLength = IsMinVlineLength,
                MinVlineValue = MinVlineValue,
                IsSetMinHlineLength = IsMinHlineLength,
                MinHlineValue = MinHlineValue,
                IsRightIndent = IsRightIndent,
                IsNoAdjustLineHeight = IsNoAdjustLineHeight
            };

            // Plain clipping and clipping-with-add cannot both be on. A license-driven
            // IsClippingText combined with an explicit SetClippingTextAndAdd(true) also fails
            // here.
            if (opt.IsClippingText && opt.IsClippingTextAndAdd)
            {
                IssueError(ErrorCode.IferrOptionValue);
            }


            // 正常時の警告メッセージ
            WarningList = new List<WarningMessage>();

            // 一時フォルダの作成
            try
            {
                // Each run gets its own folder named with a braced GUID under the system temp path
                // and Constants.TempFolder. CreateDirectory also creates the parent folders, and
                // any failure becomes IferrErrInterface.
                opt.TempFolder = Path.Combine(Path.GetTempPath(), Constants.TempFolder, "{" + Guid.NewGuid().ToString() + "}");
                Directory.CreateDirectory(opt.TempFolder);
            }
            catch (Exception)
            {
                IssueError(ErrorCode.IferrErrInterface);
            }


            // PDFファイルオープン
            DocInfo docInfo = new DocInfo();
            PdfTool pdfTool = new PdfTool();
            try
            {
                // Fills docInfo, which the XML analysis, range check, page steps and page count
                // all use.
                pdfTool.GetDocInfo(opt, docInfo);
            }
            catch (PtCException pe)
            {
                throw pe;
            }

            // オプションファイルの解析
            if (XmlPath != "")
            {
                // The option file is used only when a path was set, and a set path that does not
                // exist is an error.
                if (!File.Exists(XmlPath))       // オプションファイルがあるか
                {
                    IssueError(ErrorCode.IferrOptInputOpenFailed, XmlPath);
                }

                ReadXml xml = new ReadXml();
                try
                {
                    xml.AnalyzerXml(opt, docInfo);

                    // Checked again because AnalyzerXml can change both clipping options on opt.
                    if (opt.IsClippingText && opt.IsClippingTextAndAdd)
                    {
                        IssueError(ErrorCode.IferrOptionValue, XmlPath);
                    }
                }
                catch (PtCException pe)
                {
                    throw pe;
                }

                // Each page step may return a new file. When that file exists, opt.PdfPath points
                // to it, so the next step and the transform read the changed document. Rotation
                // runs before trimming, and both run before page removal.
                if (opt.RotateList.Count > 0)
                {
                    string pdfpathRot;
                    try
                    {
                        pdfpathRot = pdfTool.RotatePage(opt, docInfo);
                    }
                    catch (PtCException pe)
                    {
                        throw pe;
                    }

                    if (pdfpathRot != null && File.Exists(pdfpathRot))
                    {
                        opt.PdfPath = pdfpathRot;
                    }
                }

                if (opt.TrimmingList.Count > 0)
                {
                    string pdfpathTri;
                    try
                    {
                        pdfpathTri = pdfTool.TrimmingPage(opt, docInfo);
                    }
                    catch (PtCException pe)
                    {
                        throw pe;
                    }
                    if (pdfpathTri != null && File.Exists(pdfpathTri))
                    {
                        opt.PdfPath = pdfpathTri;
                    }
                }
            }

            // 対象ページのチェックと変換対象のリストを作成
            if (PageRange != "")
            {
                // RangeCheck parses the range against docInfo; the pages it accepts are copied
                // into opt.PagesList.
                PageRange range = new PageRange();
                range.PagesList = new List<OptPages>();
                try
                {
                    range.RangeCheck(opt, docInfo, PageRange);
                }
                catch (PtCException pe)
                {
                    throw pe;
                }
                for (int i = 0; i < range.PagesList.Count; i++)
                {
                    opt.PagesList.Add(range.PagesList[i]);
                }
            }

            // Runs whenever opt.PagesList has entries, whether they came from the range or were
            // already present.
            if (opt.PagesList.Count > 0)
            {
                string removePdfpath;
                try
                {
                    removePdfpath = pdfTool.RemovePages(opt, docInfo);
                }
                catch (PtCException pe)
                {
                    throw pe;
                }

                if (removePdfpath != null && File.Exists(removePdfpath))
                {
                    opt.PdfPath = removePdfpath;
                }
            }
            // 変換対象ページ数の取得
            if (opt.PagesList.Count > 0)
            {
                // For example, a range giving three entries yields PageCount 3; with no entries
                // the document's MaxPage is used.
                opt.PageCount = opt.PagesList.Count;
            }
            else
            {
                opt.PageCount = docInfo.MaxPage;
            }

            // Produces the intermediate catalog inside the run's temp folder; its path is handed
            // to P2XConverter below.
            Pdf2GalbeVanXmlsx pdf2ahXmlsx = new Pdf2GalbeVanXmlsx()
            {
                TempDir = opt.TempFolder
            };

            try
            {
                pdf2ahXmlsx.Transform(opt);
            }
            catch (PtCException pe)
            {
                throw pe;
            }
            catch (Exception e)
            {
                // A PtCException passes through unchanged, while any other exception becomes
                // IferrWorkfileNotOpenW with the full exception text attached.
                IssueError(ErrorCode.IferrWorkfileNotOpenW, e.ToString());
            }

            // Reads the catalog written by the previous step. The font-width option is inverted
            // because the converter takes a "not" flag.
            Pdf2XlsxConverter.P2XConverter p2x = new Pdf2XlsxConverter.P2XConverter()
            {
                XmlCatalogPath = pdf2ahXmlsx.GetCatalogXmlPath(),
                XlsxPath = XlsxPath,
                IsNotConvFontW = !opt.IsConvFontW,
                IsNotUseIndent = opt.IsNotUseIndent,
                IsRightIndent = opt.IsRightIndent
            };

            // Any exception from writing the workbook becomes IferrWorkfileNotOpenR without
            // further detail.
            try
            {
                p2x.Transform();
            }
            catch (ArgumentNullException)
            {
                IssueError(ErrorCode.IferrWorkfileNotOpenR);
            }
            catch (Exception)
            {
                IssueError(ErrorCode.IferrWorkfileNotOpenR);
            }

            // Removes the temp folder once the workbook has been written.
            pdf2ahXmlsx.RemoveTempFolder();

            // Codes collected in opt during the run become WarningMessage entries that
            // GetConvertingError hands out.
            if (opt.WarningErrorList.Count > 0)
            {
                ErrMessage errMessage = new ErrMessage();
                foreach (ErrorCode err in opt.WarningErrorList)
                {
                    WarningMessage w = new WarningMessage()
                    {
                        ErrCode = err,
                        ErrMessage = errMessage.CodeToMessage(err, "")
                    };

                    WarningList.Add(w);
                }
            }

            return 0;
        }

        public string GetProductName(int platform)
        {
            string retName = Constants.ProductName;

            if (platform == 64)
            {
                retName = Constants.ProductName64;
            }
            else if (platform == 32)
            {
                retName = Constants.ProductName86;
            }

            return retName;
        }

        /// <summary>
        /// Reads the variable named by Constants.HomePath from the process environment and joins it
        /// with the license file name. If the variable is unset, IssueError throws
        /// IferrEnvironmentValue, so the trailing return is never reached.
        /// </summary>
        private string GetLicensePath()
        {
            string envLocationPath = Environment.GetEnvironmentVariable(Constants.HomePath);
            if (envLocationPath != null)
            {
                return Path.Combine(envLocationPath, Constants.LicenseFile);
            }

            IssueError(ErrorCode.IferrEnvironmentValue);
            return null;
        }

        /// <summary>
        /// Same native call as GetVersionString, but used to gate DoConvert. It throws on statuses
        /// 1, 2, 3, 5 and 6, checks that the format is xlsx and that license bit 0x01 is set, and
        /// only then stores the flags and status.
        /// </summary>
        private void CheckLicense()
        {
            DateStruct dateStruct = new DateStruct();
            dateStruct.year = Constants.ReleaseYear;
            dateStruct.month = Constants.ReleaseMonth;
            dateStruct.day = Constants.ReleaseDay;
            StringBuilder serialNumber = new StringBuilder(256);
            serialNumber.Length = 0;
            serialNumber.Clear();
            StringBuilder companyName = new StringBuilder(256);
            companyName.Length = 0;
            companyName.Clear();
            StringBuilder sectionName = new StringBuilder(256);
            sectionName.Length = 0;
            sectionName.Clear();
            StringBuilder userName = new StringBuilder(256);
            userName.Length = 0;
            userName.Clear();
            StringBuilder maintenanceLimit = new StringBuilder(256);
            maintenanceLimit.Length = 0;
            maintenanceLimit.Clear();

            IntPtr pDate = Marshal.AllocCoTaskMem(Marshal.SizeOf(dateStruct));
            Marshal.StructureToPtr(dateStruct, pDate, false);

            int retErr;
            int licenseFlag;
            int platform;
            retErr = LoadLicense(GetLicensePath(), out licenseFlag, pDate, out platform, Constants.ProductType, Constants.MajorVersion, Constants.MinorVersion,
                    Constants.Usableperiod, serialNumber, companyName, sectionName, userName, maintenanceLimit);

            DateStruct stct = (DateStruct)Marshal.PtrToStructure(pDate, typeof(DateStruct));
            Marshal.FreeCoTaskMem(pDate);

            // Unlike GetVersionString, these errors carry no version text; statuses 2 and 3 carry
            // only the maintenance-limit line. Status 0, 4 or any other value continues to the
            // format check.
            if (retErr == 1)
            {
                IssueError(ErrorCode.IferrInvalidlicense);
            }
            else if (retErr == 5)
            {
                IssueError(ErrorCode.IferrOtherPlatformLicense);
            }
            else if (retErr == 6)
            {
                IssueError(ErrorCode.iferrOtherVersionLicense);
            }
            else if (retErr == 2)
            {
                string retMessage = "";
                retMessage += Constants.MaintenanceLimit + maintenanceLimit + "\r\n";
                IssueError(ErrorCode.IferrMaintenanceLimit, retMessage);
            }

            if (retErr == 3)
            {
                string retMessage = "";
                retMessage += Constants.MaintenanceLimit + maintenanceLimit + "\r\n";
                IssueError(ErrorCode.IferrExpirelicense, retMessage);
            }

            // A FormatType other than the xlsx constant always fails, even with a valid license.
            if (FormatType == Constants.FormatTypeXlsx)
            {
                if ((licenseFlag & 0x01) == 0)
                {
                    IssueError(ErrorCode.IferrInvalidlicenseFormat);
                }
            }
            else
            {
                IssueError(ErrorCode.IferrInvalidPrintername);
            }

            // Reached only when every check above passed, so the stored values always describe an
            // accepted license.
            LicenceOption = licenseFlag;
            LicenseError = retErr;
        }

        /// <summary>
        /// Applies license bits to options that were never set explicitly. Bit 0x40 turns off
        /// indent and alignment, 0x80 drops images, 0x100 turns on both minimum line lengths at
        /// 3.0, 0x200 recolors white text to black, and 0x400 turns on clipping. Clipping-with-add,
        /// right indent and line-height adjustment have no license bit here.
        /// </summary>
        private void SetOptionFromLicenseFile()
        {
            if (!UsedSetSetNotUseIndent)
            {
                // One bit, 0x40, drives both this option and alignment below; each one stays
                // independent because of its own Used flag.
                if ((LicenceOption & 0x40) > 0)
                {
                    IsNotUseIndent = true;
                }
            }

            if (!UsedSetSetNotUseAlignment)
            {
                if ((LicenceOption & 0x40) > 0)
                {
                    IsNotUseAlignment = true;
                }
            }

            if (!UsedSetNoImage)
            {
                if ((LicenceOption & 0x80) > 0)
                {
                    IsNoImage = true;
                }
            }

            if (!UsedSetMinVerticalLineLength)
            {
                if ((LicenceOption & 0x100) > 0)
                {
                    IsMinVlineLength = true;
                    MinVlineValue = 3.0f;
                }
            }

            if (!UsedSetMinHorizontalLineLength)
            {
                if ((LicenceOption & 0x100) > 0)
                {
                    IsMinHlineLength = true;
                    MinHlineValue = 3.0f;
                }
            }

            if (!UsedChangeWhiteTextColor)
            {
                // The license recolors white text to black (0, 0, 0), replacing the white default.
                if ((LicenceOption & 0x200) > 0)
                {
                    IsChangeWhiteTextColor = true;
                    ChangeColorRed = 0;
                    ChangeColorGreen = 0;
                    ChangeColorBlue = 0;
                }
            }

            if (!UsedSetClippingText)
            {
                if ((LicenceOption & 0x400) > 0)
                {
                    IsClippingText = true;
                }
            }
        }

        /// <summary>
        /// Always throws, so callers use it as a statement that ends the current method; the extra
        /// message travels with the error code.
        /// </summary>
        public void IssueError(ErrorCode errCode, string addMessage)
        {
            PtCException ex = new PtCException();
            ex.SetError(errCode, addMessage);
            throw ex;
        }

        public void IssueError(ErrorCode errCode)
        {
            PtCException ex = new PtCException();
            ex.SetError(errCode);
            throw ex;
        }
    }
}
