/*
 * Runs the native PDF-to-XML conversion into a work folder and gives paths to what it writes
 * there. Transform sets an environment variable and normalises TempDir. It then builds a CONVOPT
 * bit mask from TblOption, scales the minimum line lengths and calls AHPDFXXMLApi.Convert for
 * pages 1 to PageCount. A nonzero result becomes a PtCException. The path helpers and
 * RemoveTempFolder all build on TempDir, so they rely on the trailing separator that Transform
 * adds.
 */
using System;
using System.Text;
using System.IO;

namespace MiroRex
{
    public class Pdf2GalbeVanXmlsx
    {
        public string TempDir { get; set; } = "";
        private readonly VersionResource Constants = new VersionResource();

        /// <summary>
        /// Keeps the native return code. It is set even when Transform then throws, so callers can
        /// still read it.
        /// </summary>
        public int ExitCode { get; set; }

        public void Transform(TblOption tblOption)
        {

            try
            {
                // When the variable named by HomePath is set and not empty, its value is copied
                // into the variable named by FdbPath for this process only, before the native
                // call.
                string? home = Environment.GetEnvironmentVariable(Constants.HomePath);
                if ((home != null)&&(home.Length > 0))
                {
                    Environment.SetEnvironmentVariable(Constants.FdbPath, home, EnvironmentVariableTarget.Process);
                }

                // Adds a trailing separator so TempDir + prefix + "_catalog.xml" lands inside the
                // folder: "C:\w" becomes "C:\w\" on Windows. An empty TempDir stays empty.
                if ((TempDir.Length != 0) && TempDir[TempDir.Length - 1] != Path.DirectorySeparatorChar)
                {
                    TempDir += Path.DirectorySeparatorChar;
                }
                // This DirectoryInfo is never used after being created.
                DirectoryInfo tmpDir = new DirectoryInfo(TempDir);

                // CONVERT_EMF and USE_IDOGRAFICSPACE are always set; the rest come from tblOption.
                int option = 0;
                // The two bits are always set, so the smallest mask is 0x200 | 0x4000 = 0x4200.
                // Adding IsSheetMerge gives 0x4202.
                option |= (int)CONVOPT.CONVERT_EMF;
                option |= (int)CONVOPT.USE_IDOGRAFICSPACE;
                if (tblOption.IsSheetMerge)
                {
                    option |= (int)CONVOPT.SHEET_MERGE;
                }

                if (tblOption.IsNoImage)
                {
                    option |= (int)CONVOPT.NOT_CONVERT_SHAP;
                }
                if (tblOption.IsVerticalCellMerge)
                {
                    option |= (int)CONVOPT.MERGE_VERTICAL_CELL;
                }
                if (tblOption.IsTextBox)
                {
                    option |= (int)CONVOPT.CONVERT_VERTICALTEXT_TEXTBOX;
                }
                if (tblOption.IgnoreCopyProtect)
                {
                    option |= (int)CONVOPT.IGNORE_COPY_RROTECTION;
                }
                if (tblOption.IsClippingText)
                {
                    option |= (int)CONVOPT.CLIPPING_TEXT;
                }
                if (tblOption.IsClippingTextAndAdd)
                {
                    option |= (int)CONVOPT.CLIPPING_TEXT_AND_ADD;
                }

                if (tblOption.IsNotUseAlignment)
                {
                    option |= (int)CONVOPT.NOT_USE_ALIGNMENT;
                }
                if (tblOption.IsNotUseIndent)
                {
                    option |= (int)CONVOPT.NOT_USE_INDENT;
                }
                if (tblOption.IsNoAdjustLineHeight)
                {
                    option |= (int)CONVOPT.NO_ADJUST_LINE_HEIGHT;
                }


                // The minimum line lengths are multiplied by this before the call. For example, 10
                // becomes 28.3465.
                const float pixelPoint = 2.83465F;

                // The page range always runs from 1 to tblOption.PageCount. The PagesList chosen
                // by PageRange is not passed here.
                ExitCode = AHPDFXXMLApi.Convert(tblOption.PdfPath, TempDir,
                                 Constants.TmpPrefix, option, tblOption.Password,
                                 tblOption.IsChangeWhiteChar, tblOption.Red, tblOption.Green, tblOption.Blue, 
                                 tblOption.IsSetMinVlineLength ,tblOption.MinVlineValue * pixelPoint,
                                 tblOption.IsSetMinHlineLength, tblOption.MinHlineValue * pixelPoint,
                                 1, tblOption.PageCount);

                IssueError(ExitCode);
            }
            catch (PtCException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Each member is a separate bit, so any subset can be combined with OR into the option
        /// argument.
        /// </summary>
        public enum CONVOPT
        {
            PAGE_TO_SHEET = 0x00000001,
            SHEET_MERGE = 0x00000002,
            GRAPHIC_TO_DRAWING = 0x00000004,
            PAGEBREAKS = 0x00000010,
            NOT_USE_ALIGNMENT = 0x00000020,
            NOT_CONVERT_SHAP = 0x00000040,
            MERGE_VERTICAL_CELL = 0x00000080,
            CONVERT_VERTICALTEXT_TEXTBOX = 0x00000100,
            CONVERT_EMF = 0x00000200,
            IGNORE_COPY_RROTECTION = 0x00000400,
            CLIPPING_TEXT = 0x00000800,
            CLIPPING_TEXT_AND_ADD = 0x00001000,
            NOT_USE_INDENT = 0x00002000,
            USE_IDOGRAFICSPACE = 0x00004000,
            NO_ADJUST_LINE_HEIGHT = 0x00008000,
        }

        /// <summary>
        /// 作成した一時ディレクトリを削除
        /// </summary>
        public void RemoveTempFolder()
        {
            // An empty TempDir is skipped. Otherwise the folder is deleted with everything in it.
            if (TempDir.Length != 0)
            {
                DirectoryInfo tmpDir = new DirectoryInfo(TempDir);
                tmpDir.Delete(true);
            }
        }
        /// <summary>
        /// _catalog.xmlのフルパスを返す。
        /// </summary>
        /// <returns></returns>
        public string GetCatalogXmlPath()
        {
            // Plain concatenation, so TempDir must end in a separator, as Transform ensures. With
            // TempDir "C:\w\", the path is "C:\w\" + TmpPrefix + "_catalog.xml".
            return TempDir + Constants.TmpPrefix + "_catalog.xml";
        }

        /// <summary>
        /// _catalog.xml中にhref要素から中間XMLファイルへのパスを返す。
        /// </summary>
        /// <returns></returns>
        public string GetCatalogContentPath(string href)
        {
            // Also plain concatenation: href is taken as relative to TempDir.
            return TempDir + href;
        }

        /// <summary>
        /// エラーを投げる
        /// </summary>
        /// <param name="err"></param>
        /// <exception cref="PtCException"></exception>
        private void IssueError(int err)
        {

            // Every nonzero native result is reported as IferrWorkfileNotOpenW, whatever the value
            // was.
            if (err == 0)
            {
                return;
            }
            PtCException ex = new PtCException();
            ex.SetError(ErrorCode.IferrWorkfileNotOpenW);
            throw ex;
        }

    }
}
