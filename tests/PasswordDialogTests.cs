/*
 * Drives the password dialog that PdfTool.GetDocInfo shows for an encrypted PDF when
 * IsInputPassword is set. Answer starts a WinForms timer before the blocking call. On each tick
 * the timer records the dialog's message, file name and button captions, types the next answer and
 * presses OK or Cancel. The tests check the retry after a wrong password and the error code
 * returned on cancel.
 */
using System.Windows.Forms;
using MiroRex;
using static PdfToCells.Tests.TestFiles;

namespace PdfToCells.Tests
{
    /// <summary>The password screen that GetDocInfo shows when password input is allowed (runs under Xvfb).</summary>
    public class PasswordDialogTests
    {
        /// <summary>Answers each dialog that opens with the next answer (null presses Cancel) and records what it showed.</summary>
        private static List<string> Answer(Action run, params string?[] answers)
        {
            var shown = new List<string>();
            int next = 0;
            // A WinForms timer ticks through the message loop, and the modal dialog shown inside
            // run() pumps that loop, so ticks arrive while GetDocInfo is blocked.
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // The list is copied first because clicking a button closes the form and changes
                // OpenForms during the loop.
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    var controls = form.Controls.Cast<Control>().ToList();
                    var password = controls.OfType<TextBox>().First(t => t.PasswordChar == '*');
                    shown.Add(controls.OfType<Label>().First(l => l.Text.Contains("文書")).Text + "|" + controls.OfType<TextBox>().First(t => t.ReadOnly).Text
                        + "|" + string.Join("|", controls.OfType<Button>().Select(b => b.Text)));
                    // Answers are used strictly in order, one for each dialog that appears.
                    string? answer = answers[next++];
                    password.Text = answer ?? "";
                    // A null answer clicks the button whose DialogResult is Cancel, and any other
                    // answer clicks the OK button.
                    controls.OfType<Button>().First(b => b.DialogResult == (answer == null ? DialogResult.Cancel : DialogResult.OK)).PerformClick();
                }
            };
            timer.Start();
            try
            {
                run();
            }
            finally
            {
                // Stopping the timer in finally keeps it from clicking dialogs in later tests,
                // even when run throws.
                timer.Stop();
            }
            return shown;
        }

        [Fact]
        public void PasswordIsAskedAgainUntilItOpensThePdf()
        {
            string pdf = BlankPdf(NewDir(), 2, doc => doc.SecuritySettings.UserPassword = "secret");
            var opt = Option(pdf);
            opt.IsInputPassword = true;
            var info = new DocInfo();

            // The first answer, "wrong", brings the dialog back with the wrong-password message,
            // and "secret" then opens the two-page PDF.
            var shown = Answer(() => new PdfTool().GetDocInfo(opt, info), "wrong", "secret");

            Assert.Equal(2, info.MaxPage);
            // The accepted password is written back into the options.
            Assert.Equal("secret", opt.Password);
            Assert.Equal(new[]
            {
                "パスワードが設定されています。\n文書を開くパスワードを入力してください。|in.pdf|OK|キャンセル(&C)",
                "パスワードに誤りがあります。\n文書を開くパスワードを入力してください。|in.pdf|OK|キャンセル(&C)",
            }, shown);
        }

        [Fact]
        public void CancelGivesTheInvalidPasswordError()
        {
            var opt = Option(BlankPdf(NewDir(), 1, doc => doc.SecuritySettings.UserPassword = "secret"));
            opt.IsInputPassword = true;
            int error = 0;
            // The single null answer cancels the first dialog, and ErrorOf then reads the code
            // from the PtCException that GetDocInfo throws.
            var shown = Answer(() => error = ErrorOf(() => new PdfTool().GetDocInfo(opt, new DocInfo())), (string?)null);
            Assert.Single(shown);
            Assert.Equal(8021, error);
        }
    }
}
