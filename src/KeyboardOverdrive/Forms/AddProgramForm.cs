using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using KeyboardOverdrive.Macros.Serialized;

namespace KeyboardOverdrive.Forms
{
    /// <summary>
    /// Adds a program to a scope, or edits one: matched by its module name, or by its window
    /// title, exactly or as a part of the title.
    /// </summary>
    public class AddProgramForm : Form
    {
        private readonly TextBox textBoxName = new TextBox();
        private readonly TextBox textBoxTitle = new TextBox();
        private readonly RadioButton radioMatchName = new RadioButton();
        private readonly RadioButton radioMatchTitle = new RadioButton();
        private readonly CheckBox checkBoxWildcard = new CheckBox();
        private readonly Button buttonOk = new Button();

        public AddProgramForm()
        {
            Label labelName = new Label();
            Label labelTitle = new Label();
            Button buttonCancel = new Button();

            labelName.Text = "Program name (e.g. notepad):";
            labelName.Location = new Point(12, 12);
            labelName.AutoSize = true;
            textBoxName.Location = new Point(12, 30);
            textBoxName.Size = new Size(300, 20);
            radioMatchName.Text = "Match the program name";
            radioMatchName.Location = new Point(12, 58);
            radioMatchName.AutoSize = true;
            radioMatchName.Checked = true;
            radioMatchTitle.Text = "Match the window title";
            radioMatchTitle.Location = new Point(12, 80);
            radioMatchTitle.AutoSize = true;
            labelTitle.Text = "Window title:";
            labelTitle.Location = new Point(30, 104);
            labelTitle.AutoSize = true;
            textBoxTitle.Location = new Point(30, 122);
            textBoxTitle.Size = new Size(282, 20);
            checkBoxWildcard.Text = "The title only has to contain it";
            checkBoxWildcard.Location = new Point(30, 148);
            checkBoxWildcard.AutoSize = true;
            buttonOk.Text = "OK";
            buttonOk.DialogResult = DialogResult.OK;
            buttonOk.Location = new Point(156, 180);
            buttonCancel.Text = "Cancel";
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Location = new Point(237, 180);

            textBoxName.TextChanged += Input_Changed;
            textBoxTitle.TextChanged += Input_Changed;
            radioMatchName.CheckedChanged += Input_Changed;

            Text = "Program";
            ClientSize = new Size(324, 215);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AcceptButton = buttonOk;
            CancelButton = buttonCancel;
            Controls.AddRange(new Control[] { labelName, textBoxName, radioMatchName, radioMatchTitle, labelTitle, textBoxTitle, checkBoxWildcard, buttonOk, buttonCancel });
            Input_Changed(this, EventArgs.Empty);
        }

        public AddProgramForm(ProgramScope scope)
            : this()
        {
            textBoxName.Text = scope.Name;
            textBoxTitle.Text = scope.Title;
            radioMatchTitle.Checked = !scope.IsMatchName;
            checkBoxWildcard.Checked = scope.UseWildcardMatch;
        }

        /// <summary>
        /// The program as entered; its name is the program's module name without .exe.
        /// </summary>
        public ProgramScope Scope
        {
            get
            {
                string name = Path.GetFileName(textBoxName.Text.Trim());
                if (name.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
                {
                    name = name.Substring(0, name.Length - 4);
                }
                return new ProgramScope(name, textBoxTitle.Text, radioMatchName.Checked, checkBoxWildcard.Checked);
            }
        }

        private void Input_Changed(object sender, EventArgs e)
        {
            textBoxTitle.Enabled = checkBoxWildcard.Enabled = radioMatchTitle.Checked;
            buttonOk.Enabled = textBoxName.Text.IndexOfAny(Path.GetInvalidPathChars()) < 0 && Scope.Name.Length > 0 && (radioMatchName.Checked || textBoxTitle.Text.Length > 0);
        }
    }
}
