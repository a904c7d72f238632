using System.Drawing;
using System.Windows.Forms;

namespace KeyboardOverdrive.Forms
{
    /// <summary>
    /// Asks for one line of text.
    /// </summary>
    public class TextDialog : Form
    {
        private readonly TextBox textBox = new TextBox();

        public TextDialog(string title)
            : this(title, "")
        {
        }

        public TextDialog(string title, string initialText)
        {
            Button buttonOk = new Button();
            Button buttonCancel = new Button();

            textBox.Location = new Point(12, 12);
            textBox.Size = new Size(260, 20);
            textBox.Text = initialText;
            buttonOk.Text = "OK";
            buttonOk.DialogResult = DialogResult.OK;
            buttonOk.Location = new Point(116, 44);
            buttonCancel.Text = "Cancel";
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Location = new Point(197, 44);

            Text = title;
            ClientSize = new Size(284, 79);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AcceptButton = buttonOk;
            CancelButton = buttonCancel;
            Controls.AddRange(new Control[] { textBox, buttonOk, buttonCancel });
        }

        public string InputText
        {
            get { return textBox.Text; }
        }
    }
}
