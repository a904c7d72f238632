/*
 * Builds a right-click edit menu tied to one SyntaxRichTextBox. The constructor adds eight
 * entries, two of them separators, and each handler forwards to the box. OnPopup turns each entry
 * on or off from the box's current state just before the menu shows.
 */
using System;
using System.Windows.Forms;

namespace KeyboardOverdrive.Classes
{
    public class RtbContextMenu : ContextMenu
    {
        private Controls.SyntaxRichTextBox mBox;

        public RtbContextMenu(Controls.SyntaxRichTextBox mBox)
        {
            this.mBox = mBox;

            MenuItems.Add("Undo", Undo);
            MenuItems.Add("-");
            MenuItems.Add("Cut", Cut);
            MenuItems.Add("Copy", Copy);
            MenuItems.Add("Paste", Paste);
            MenuItems.Add("Delete", Delete);
            MenuItems.Add("-");
            MenuItems.Add("Select all", SelectAll);
        }

        protected override void OnPopup(EventArgs e)
        {
            // The indexes count the separators too: 1 and 6 are the "-" entries, so 2 to 5 are
            // Cut, Copy, Paste and Delete, and 7 is Select all. Reordering the Add calls in the
            // constructor means renumbering these lines.
            MenuItems[0].Enabled = mBox.CanUndo;
            MenuItems[2].Enabled = (mBox.SelectedText.Length > 0);
            MenuItems[3].Enabled = (mBox.SelectedText.Length > 0);
            // Paste depends only on whether the clipboard holds text, not on the box's selection
            // or content.
            MenuItems[4].Enabled = (Clipboard.ContainsText());
            MenuItems[5].Enabled = (mBox.SelectedText.Length > 0);
            MenuItems[7].Enabled = (mBox.Text.Length > 0);

            base.OnPopup(e);
        }

        private void Undo(object sender, EventArgs e)
        {
            mBox.Undo();
        }

        private void Cut(object sender, EventArgs e)
        {
            mBox.Cut();
        }

        private void Copy(object sender, EventArgs e)
        {
            mBox.Copy();
        }

        private void Paste(object sender, EventArgs e)
        {
            mBox.Paste();
        }

        private void Delete(object sender, EventArgs e)
        {
            mBox.Delete();
        }

        private void SelectAll(object sender, EventArgs e)
        {
            // Selects everything by setting a range that starts at 0 and spans the whole text. For
            // a 12-character text the selection covers positions 0 through 11.
            mBox.SelectionStart = 0;
            mBox.SelectionLength = mBox.Text.Length;
        }
    }
}
