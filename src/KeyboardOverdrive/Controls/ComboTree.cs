using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace KeyboardOverdrive.Controls
{
    /// <summary>
    /// A combo box whose drop-down is a tree of inputs with modifier check boxes; picking a
    /// leaf (double click or Enter) sets Text. This one offers keyboard keys with Shift, Ctrl
    /// and Alt, and its Text is a hot key such as "Ctrl-Alt-Z". The drop-down is shown on the
    /// surface of the control given to InitializeParent.
    /// </summary>
    public class ComboTree : UserControl
    {
        #region Fields

        private readonly TextBox textBox = new TextBox();
        private readonly Button dropDownButton = new Button();
        private readonly Panel dropDown = new Panel();
        private readonly FlowLayoutPanel modifierPanel = new FlowLayoutPanel();
        private readonly List<CheckBox> modifierBoxes = new List<CheckBox>();
        private readonly ExpandingTreeView tree = new ExpandingTreeView();
        private Control surface;

        #endregion

        public ComboTree()
        {
            textBox.ReadOnly = true;
            textBox.BorderStyle = BorderStyle.None;
            textBox.Dock = DockStyle.Fill;
            textBox.Click += DropDownButton_Click;
            dropDownButton.Dock = DockStyle.Right;
            dropDownButton.Width = 17;
            dropDownButton.Text = "v";
            dropDownButton.Click += DropDownButton_Click;
            Controls.Add(textBox);
            Controls.Add(dropDownButton);

            tree.Dock = DockStyle.Fill;
            tree.NodeMouseDoubleClick += Tree_NodeMouseDoubleClick;
            tree.KeyDown += Tree_KeyDown;
            tree.PreviewKeyDown += Tree_PreviewKeyDown;
            modifierPanel.Dock = DockStyle.Top;
            modifierPanel.AutoSize = true;
            dropDown.BorderStyle = BorderStyle.FixedSingle;
            dropDown.Size = new Size(141, 125);
            dropDown.Visible = false;
            dropDown.Controls.Add(tree);
            dropDown.Controls.Add(modifierPanel);
        }

        #region Properties

        public int DropDownHeight
        {
            get { return dropDown.Height; }
            set { dropDown.Height = value; }
        }

        public int DropDownWidth
        {
            get { return dropDown.Width; }
            set { dropDown.Width = value; }
        }

        public override string Text
        {
            get { return base.Text; }
            set
            {
                textBox.Text = value;
                base.Text = value;
            }
        }

        /// <summary>
        /// Whether the drop-down tree is open.
        /// </summary>
        public bool DroppedDown
        {
            get { return dropDown.Visible; }
            set
            {
                if (value && surface != null)
                {
                    LoadTree();
                    dropDown.Location = surface.PointToClient(PointToScreen(new Point(0, Height)));
                    dropDown.BringToFront();
                    dropDown.Visible = true;
                    tree.Focus();
                }
                else
                {
                    dropDown.Visible = false;
                }
            }
        }

        /// <summary>
        /// The modifiers offered, in the order they are written.
        /// </summary>
        protected virtual string[] ModifierNames
        {
            get { return new string[] { "Shift", "Ctrl", "Alt" }; }
        }

        #endregion

        /// <summary>
        /// The drop-down goes with the control from the surface it is shown on.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                dropDown.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Public methods

        /// <summary>
        /// Sets the control on whose surface the drop-down is shown.
        /// </summary>
        public void InitializeParent(Control parent)
        {
            if (surface != parent)
            {
                surface = parent;
                parent.Controls.Add(dropDown);
            }
        }

        #endregion

        #region Tree

        /// <summary>
        /// Adds the tree's nodes: a leaf's Tag is its text, where {0} stands for the modifiers.
        /// </summary>
        protected virtual void LoadNodes(TreeNodeCollection nodes)
        {
            foreach (string key in KeyNames())
            {
                nodes.Add(new TreeNode(key) { Tag = "{0}" + key });
            }
        }

        /// <summary>
        /// The names of the keyboard keys that can be picked.
        /// </summary>
        protected static IEnumerable<string> KeyNames()
        {
            string[] leftOut = { "None", "LButton", "RButton", "MButton", "XButton1", "XButton2", "ShiftKey", "ControlKey", "Menu", "KeyCode", "Modifiers", "Shift", "Control", "Alt" };
            List<string> names = new List<string>();
            foreach (Keys key in Enum.GetValues(typeof(Keys)))
            {
                string name = key.ToString();
                if (Array.IndexOf(leftOut, name) < 0 && !names.Contains(name) && !name.StartsWith("IME") && !name.EndsWith("Mode"))
                {
                    names.Add(name);
                }
            }
            return names;
        }

        /// <summary>
        /// Sets Text to the picked leaf's text with the checked modifiers, and closes the drop-down.
        /// </summary>
        protected virtual void Pick(TreeNode node)
        {
            if (node == null || node.Tag == null)
            {
                return;
            }

            string modifiers = "";
            foreach (CheckBox box in modifierBoxes)
            {
                if (box.Checked)
                {
                    modifiers += box.Text + "-";
                }
            }
            Text = string.Format((string)node.Tag, modifiers);
            DroppedDown = false;
        }

        /// <summary>
        /// Builds the modifiers and the tree anew, so that it follows what the inputs are now.
        /// </summary>
        private void LoadTree()
        {
            if (modifierBoxes.Count == 0)
            {
                foreach (string name in ModifierNames)
                {
                    CheckBox box = new CheckBox();
                    box.Text = name;
                    box.AutoSize = true;
                    modifierBoxes.Add(box);
                    modifierPanel.Controls.Add(box);
                }
            }

            tree.BeginUpdate();
            tree.Nodes.Clear();
            LoadNodes(tree.Nodes);
            tree.EndUpdate();
        }

        private void DropDownButton_Click(object sender, EventArgs e)
        {
            DroppedDown = !DroppedDown;
        }

        private void Tree_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            Pick(e.Node);
        }

        /// <summary>
        /// Enter and Escape go to the tree, not to the form or grid it is shown on.
        /// </summary>
        private void Tree_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            e.IsInputKey = e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape;
        }

        private void Tree_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                Pick(tree.SelectedNode);
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Escape)
            {
                DroppedDown = false;
                e.Handled = true;
            }
        }

        #endregion
    }
}
