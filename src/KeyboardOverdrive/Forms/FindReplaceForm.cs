using System;
using System.Drawing;
using System.Windows.Forms;

namespace KeyboardOverdrive.Forms
{
    /// <summary>
    /// Finds and replaces text in the studio's editor.
    /// </summary>
    public class FindReplaceForm : Form
    {
        private readonly LuaNetStudio owner;
        private readonly TextBox textBoxFind = new TextBox();
        private readonly TextBox textBoxReplace = new TextBox();
        private readonly CheckBox checkBoxMatchCase = new CheckBox();

        public FindReplaceForm(LuaNetStudio owner)
        {
            this.owner = owner;
            Label labelFind = new Label();
            Label labelReplace = new Label();
            Button buttonFind = new Button();
            Button buttonReplace = new Button();
            Button buttonReplaceAll = new Button();
            Button buttonClose = new Button();

            labelFind.Text = "Find:";
            labelFind.Location = new Point(12, 15);
            labelFind.AutoSize = true;
            textBoxFind.Location = new Point(80, 12);
            textBoxFind.Size = new Size(200, 20);
            labelReplace.Text = "Replace with:";
            labelReplace.Location = new Point(12, 41);
            labelReplace.AutoSize = true;
            textBoxReplace.Location = new Point(80, 38);
            textBoxReplace.Size = new Size(200, 20);
            checkBoxMatchCase.Text = "Match case";
            checkBoxMatchCase.Location = new Point(80, 64);
            checkBoxMatchCase.AutoSize = true;
            buttonFind.Text = "Find Next";
            buttonFind.Location = new Point(292, 10);
            buttonFind.Click += (sender, e) => FindNext();
            buttonReplace.Text = "Replace";
            buttonReplace.Location = new Point(292, 36);
            buttonReplace.Click += (sender, e) => Replace();
            buttonReplaceAll.Text = "Replace All";
            buttonReplaceAll.Location = new Point(292, 62);
            buttonReplaceAll.Click += (sender, e) => ReplaceAll();
            buttonClose.Text = "Close";
            buttonClose.DialogResult = DialogResult.Cancel;
            buttonClose.Location = new Point(292, 88);

            Text = "Find and Replace";
            ClientSize = new Size(379, 121);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AcceptButton = buttonFind;
            CancelButton = buttonClose;
            Controls.AddRange(new Control[] { labelFind, textBoxFind, labelReplace, textBoxReplace, checkBoxMatchCase, buttonFind, buttonReplace, buttonReplaceAll, buttonClose });
        }

        private StringComparison Comparison
        {
            get { return checkBoxMatchCase.Checked ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase; }
        }

        /// <summary>
        /// Selects the next match after the selection, going round to the top.
        /// </summary>
        /// <returns>False when the text holds no match.</returns>
        private bool FindNext()
        {
            RichTextBox editor = owner.Editor;
            string find = textBoxFind.Text;
            if (find.Length == 0)
            {
                return false;
            }

            int start = Math.Min(editor.SelectionStart + editor.SelectionLength, editor.Text.Length);
            int index = editor.Text.IndexOf(find, start, Comparison);
            if (index < 0)
            {
                index = editor.Text.IndexOf(find, 0, Comparison);
            }
            if (index >= 0)
            {
                editor.Select(index, find.Length);
                editor.ScrollToCaret();
            }
            return index >= 0;
        }

        /// <summary>
        /// Replaces the selected match, then selects the next one.
        /// </summary>
        private void Replace()
        {
            RichTextBox editor = owner.Editor;
            if (editor.SelectedText.Equals(textBoxFind.Text, Comparison) && textBoxFind.Text.Length > 0)
            {
                editor.SelectedText = textBoxReplace.Text;
            }
            FindNext();
        }

        private void ReplaceAll()
        {
            RichTextBox editor = owner.Editor;
            editor.Select(0, 0);
            int end = 0;
            while (FindNext() && editor.SelectionStart >= end)
            {
                editor.SelectedText = textBoxReplace.Text;
                end = editor.SelectionStart;
            }
        }
    }
}
