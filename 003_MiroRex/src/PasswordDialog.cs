/*
 * Asks the user for the password of a PDF in a modal dialog built in code. Input lays out a
 * Dialog1 form with the file name, a masked password box and OK/Cancel buttons, then blocks in
 * ShowDialog. Only a press of OK writes Password and sets Ok. Dialog1 paints the icon it is given
 * in its top-left corner.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.IO;

namespace MiroRex
{
    public class PasswordDialog
    {
        public string? Password { get; set; }
        /// <summary>
        /// Input sets this to true but never back to false, so after a cancel it keeps its earlier
        /// value.
        /// </summary>
        public bool Ok { get; set; }

        /// <param name="retry">agumentがtrueの場合は再度パスワードの入力。</param>
        public void Input(string PdfPath, bool retry)
        {

            Dialog1 form = new Dialog1();
            form.Text = "パスワード";
            form.ClientSize = new Size(400, 200);
            form.MaximizeBox = false;
            form.MinimizeBox = false;
            form.ShowInTaskbar = false;
            form.FormBorderStyle = FormBorderStyle.FixedSingle;
            form.StartPosition = FormStartPosition.CenterParent;
            // OnPaint draws this icon unconditionally, so it must be set before the form is shown.
            form.icon = Properties.Resources.info4;
            form.label3 = new Label();
            // The label starts at x=70 so its text sits to the right of the icon, which is drawn
            // at (25, 25).
            form.label3.Location = new Point(70, 20);
            form.label3.AutoSize = true;
            if (retry)
            {
                form.label3.Text = "パスワードに誤りがあります。\n文書を開くパスワードを入力してください。";
            }
            else
            {
                form.label3.Text = "パスワードが設定されています。\n文書を開くパスワードを入力してください。";
            }
            form.label0 = new Label();
            form.label0.Location = new Point(10, 90);
            form.label0.Text = "ファイル名：";
            form.textBox1 = new TextBox();
            form.textBox1.Location = new Point(110, 90);
            form.textBox1.Text = Path.GetFileName(PdfPath);
            form.textBox1.ReadOnly = true;
            form.textBox1.Width = 270;
            form.textBox1.BorderStyle = BorderStyle.Fixed3D;
            form.label2 = new Label();
            form.label2.Location = new Point(10, 120);
            form.label2.Text = "パスワード名：";
            form.textBox2 = new TextBox();
            form.textBox2.Location = new Point(110, 120);
            form.textBox2.Width = 220;
            form.textBox2.PasswordChar = '*';
            form.okButton = new Button();
            form.okButton.Text = "OK";
            form.okButton.DialogResult = DialogResult.OK;
            form.okButton.Location = new Point(60, 160);
            form.okButton.AutoSize = true;
            form.cancelButton = new Button();
            form.cancelButton.Text = "キャンセル(&C)";
            form.cancelButton.DialogResult = DialogResult.Cancel;
            form.cancelButton.Location = new Point(180, 160);
            form.cancelButton.AutoSize = true;


            form.Controls.AddRange(new Control[]
            {
                form.okButton, form.cancelButton, form.textBox1, form.textBox2,
                form.label0, form.label2, form.label3
            });
            // Pressing Enter triggers the OK button. Both buttons close the modal loop through
            // their DialogResult values.
            form.AcceptButton = form.okButton;

            form.Activate();
            // Gives the password box the focus so the user can type straight away.
            form.ActiveControl = form.textBox2;
            DialogResult ret = form.ShowDialog();

            if (ret == DialogResult.OK)
            {
                // The text is read before Dispose below, so the entered value is taken while the
                // form still exists.
                Password = form.textBox2.Text;
                Ok = true;
            }
            form.Dispose();
        }
    }
    /// <summary>
    /// A bare Form whose controls are assigned from outside. The fields are public so
    /// PasswordDialog.Input can fill and read them.
    /// </summary>
    internal class Dialog1 : Form
    {
        public Label? label0;
        public Label? label2;
        public Label? label3;
        public TextBox? textBox1;
        public TextBox? textBox2;
        public Button? okButton;
        public Button? cancelButton;
        public System.Drawing.Icon? icon;

        /// <summary>
        /// Paints the icon after the base paint, at a fixed position.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.DrawIcon(icon!, 25, 25);
        }
    }

}
