/*
 * Reads a PDF's page count and permission flags into a DocInfo, and writes rotated, cropped or
 * page-selected copies into opt.TempFolder. The three page operations decide from the flags
 * GetDocInfo fills whether to run, and they open the source with opt.Password, which GetDocInfo
 * may replace with one typed into the dialog. Every operation goes through WritePdf, which opens
 * the source in import mode, lets a delegate fill a new document and saves it under a fixed name.
 * CopyPages adds a callback for each page. Read failures throw PtCException through IssueError,
 * while a missing permission only records a warning code and returns null.
 */
using System;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace MiroRex
{
    /// <summary>
    /// PDFの情報取得とページの操作(回転、トリミング、ページ抽出)。
    /// 操作は一時フォルダに新しいPDFを書き出し、そのパスを返す。権限がない場合は警告を追加してnullを返す。
    /// </summary>
    public class PdfTool
    {
        // ミリメートルからポイントへの換算値(罫線の最小長さと同じ)
        private const float pixelPoint = 2.83465F;

        /// <summary>
        /// PDFを開いてページ数と権限を取得する。パスワード入力が有効な場合は開けるまで入力を求める。
        /// </summary>
        public void GetDocInfo(TblOption opt, DocInfo docInfo)
        {
            // Passed to the dialog to mark a repeated attempt; it becomes true once the user has
            // entered a password.
            bool retry = false;
            while (true)
            {
                // Only the password callback sets this, so a failure with it still false is a read
                // error, not a password problem.
                bool needPassword = false;
                PdfDocument? doc = null;
                try
                {
                    doc = PdfReader.Open(opt.PdfPath, opt.Password, PdfDocumentOpenMode.Import,
                        args => { needPassword = true; args.Abort = true; }, null);
                }
                catch (Exception)
                {
                    // For any error other than the password, IssueError throws and the loop ends;
                    // otherwise doc stays null and control falls to the password branch below.
                    if (!needPassword)
                    {
                        IssueError(ErrorCode.IferrPdfInputFailed, opt.PdfPath!);
                    }
                }

                if (doc != null)
                {
                    // The document is used only for counts and flags, and it is disposed before
                    // the copy-protect check can throw.
                    using (doc)
                    {
                        docInfo.MaxPage = doc.PageCount;
                        docInfo.IsModifyAllowed = doc.SecuritySettings.PermitModifyDocument;
                        docInfo.IsTrimmingAllowed = doc.SecuritySettings.PermitExtractContent;
                        // IsCopyProtect is always the inverse of IsTrimmingAllowed, since both
                        // come from the extract-content permission.
                        docInfo.IsCopyProtect = !doc.SecuritySettings.PermitExtractContent;
                    }
                    // コピー禁止のPDFは変換しない(コピー保護を無視する場合を除く)
                    if (docInfo.IsCopyProtect && !opt.IgnoreCopyProtect)
                    {
                        IssueError(ErrorCode.IferrPdfCannotCopy, opt.PdfPath!);
                    }
                    return;
                }

                // パスワードが違う、または未指定
                if (!opt.IsInputPassword)
                {
                    // With password entry turned off, a wrong or missing password throws at once
                    // instead of opening the dialog.
                    IssueError(ErrorCode.IferrPdfInvalidPassw, opt.PdfPath!);
                }
                PasswordDialog dialog = new PasswordDialog();
                dialog.Input(opt.PdfPath!, retry);
                // Cancelling the dialog throws the same invalid-password error, which is the only
                // way out of the loop besides success.
                if (!dialog.Ok)
                {
                    IssueError(ErrorCode.IferrPdfInvalidPassw, opt.PdfPath!);
                }
                // The typed password is stored on opt so that the next pass and later WritePdf
                // calls open the file with it.
                opt.Password = dialog.Password;
                retry = true;
            }
        }

        /// <summary>
        /// RotateListのページを指定角度だけ回転したPDFを作成する。
        /// </summary>
        public string? RotatePage(TblOption opt, DocInfo docInfo)
        {
            if (!docInfo.IsModifyAllowed)
            {
                AddWarning(opt, ErrorCode.IferrModifyNotAllowed);
                return null;
            }
            return CopyPages(opt, "rotate.pdf", (page, pageNo) =>
            {
                foreach (OptRotate rotate in opt.RotateList)
                {
                    if (rotate.PageNo == pageNo)
                    {
                        // Angles add modulo 360, so a page at 270 turned by 180 ends at 90.
                        // Several entries for the same page each add their angle.
                        page.Rotate = (page.Rotate + rotate.Angle) % 360;
                    }
                }
            });
        }

        /// <summary>
        /// TrimmingListのページのトリミング枠を、ページから上下左右の余白(mm)を除いた範囲にしたPDFを作成する。
        /// </summary>
        public string? TrimmingPage(TblOption opt, DocInfo docInfo)
        {
            // Both permissions are needed. When both are missing, only IferrPdfCannotTrimming is
            // recorded, because this check comes first.
            if (!docInfo.IsTrimmingAllowed)
            {
                AddWarning(opt, ErrorCode.IferrPdfCannotTrimming);
                return null;
            }
            if (!docInfo.IsModifyAllowed)
            {
                AddWarning(opt, ErrorCode.IferrTrimmingNotAllowed);
                return null;
            }
            return CopyPages(opt, "trimming.pdf", (page, pageNo) =>
            {
                foreach (OptTrimming trim in opt.TrimmingList)
                {
                    if (trim.PageNo == pageNo)
                    {
                        // Margins are measured from the media box, not from any existing crop box.
                        // For example, Left = 10 mm moves X1 right by 28.3465 points. If several
                        // entries name the same page, the last one wins.
                        PdfRectangle box = page.MediaBox;
                        page.CropBox = new PdfRectangle(
                            new XPoint(box.X1 + trim.Left * pixelPoint, box.Y1 + trim.Bottom * pixelPoint),
                            new XPoint(box.X2 - trim.Right * pixelPoint, box.Y2 - trim.Top * pixelPoint));
                    }
                }
            });
        }

        /// <summary>
        /// PagesListのページだけを、その順に並べたPDFを作成する。
        /// </summary>
        public string? RemovePages(TblOption opt, DocInfo docInfo)
        {
            if (!docInfo.IsModifyAllowed)
            {
                AddWarning(opt, ErrorCode.IferrModifyNotAllowed);
                return null;
            }
            return WritePdf(opt, "pages.pdf", (src, dst) =>
            {
                foreach (OptPages pages in opt.PagesList)
                {
                    // PageNo is 1-based, so entry 1 copies src.Pages[0]. Pages that are not listed
                    // are left out of the result.
                    dst.AddPage(src.Pages[pages.PageNo - 1]);
                }
            });
        }

        /// <summary>
        /// 全ページをコピーし、各ページ(ページ番号は1から)にchangeを適用したPDFを一時フォルダに保存する。
        /// </summary>
        private string CopyPages(TblOption opt, string fileName, Action<PdfPage, int> change)
        {
            return WritePdf(opt, fileName, (src, dst) =>
            {
                for (int i = 0; i < src.PageCount; i++)
                {
                    // AddPage returns the page as imported into dst, so change edits the copy.
                    // Adding 1 turns the index into the page number.
                    change(dst.AddPage(src.Pages[i]), i + 1);
                }
            });
        }

        /// <summary>
        /// opt.PdfPathを読み込み、新しいPDFを組み立てて一時フォルダに保存する。
        /// </summary>
        private string WritePdf(TblOption opt, string fileName, Action<PdfDocument, PdfDocument> build)
        {
            // The fixed name means a second call of the same operation overwrites the earlier
            // file.
            string path = Path.Combine(opt.TempFolder!, fileName);
            using (PdfDocument src = PdfReader.Open(opt.PdfPath, opt.Password, PdfDocumentOpenMode.Import))
            using (PdfDocument dst = new PdfDocument())
            {
                build(src, dst);
                // Saving inside both using blocks keeps both documents open until the file is
                // written.
                dst.Save(path);
            }
            return path;
        }

        private void AddWarning(TblOption opt, ErrorCode errorCode)
        {
            // Each warning code is kept once, however many operations report it.
            if (!opt.WarningErrorList.Contains(errorCode))
            {
                opt.WarningErrorList.Add(errorCode);
            }
        }

        private void IssueError(ErrorCode errCode, string addMessage)
        {
            // Always throws, so callers in GetDocInfo treat a call as the end of the method.
            PtCException ex = new PtCException();
            ex.SetError(errCode, addMessage);
            throw ex;
        }
    }
}
