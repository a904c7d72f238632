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
            : this(title, "", initialText)
        {
        }

        protected TextDialog(string title, string prompt, string initialText)
        {
            Label labelPrompt = new Label();
            Button buttonOk = new Button();
            Button buttonCancel = new Button();

            labelPrompt.Text = prompt;
            labelPrompt.Location = new Point(12, 12);
            labelPrompt.AutoSize = true;
            textBox.Text = initialText;
            textBox.Location = new Point(12, 32);
            textBox.Size = new Size(260, 20);
            buttonOk.Text = "OK";
            buttonOk.DialogResult = DialogResult.OK;
            buttonOk.Location = new Point(116, 64);
            buttonCancel.Text = "Cancel";
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Location = new Point(197, 64);

            Text = title;
            ClientSize = new Size(284, 99);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AcceptButton = buttonOk;
            CancelButton = buttonCancel;
            Controls.AddRange(new Control[] { labelPrompt, textBox, buttonOk, buttonCancel });
        }

        public string InputText
        {
            get { return textBox.Text; }
        }
    }
}
