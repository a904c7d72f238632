using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using KeyboardOverdrive.Common.Controls;
using KeyboardOverdrive.Controls;

namespace WindowsApplicationTest.Controls
{
    /// <summary>
    /// A grid column whose cells hold a device input, such as "Keyboard [Ctrl-Alt-A]",
    /// "Mouse [Left Button]", "Controller [Button 3]", "Controller [POV Up]",
    /// "Controller [X Axis]", "Nothing" or "Script", picked from a drop-down tree that
    /// follows the grid's UseDigitalDevices, UseAnalogDevices, HideGameControllerDevices
    /// and ButtonCount.
    /// </summary>
    public class DataGridViewDeviceTreeColumn : DataGridViewColumn
    {
        public DataGridViewDeviceTreeColumn()
            : base(new DeviceTreeCell())
        {
        }

        /// <summary>
        /// Whether an input may stand in more than one row of this column: a column of inputs
        /// that are remapped does not offer those already used; one of targets offers Nothing and Script.
        /// </summary>
        public bool AllowDuplicateInputs { get; set; }

        public override object Clone()
        {
            DataGridViewDeviceTreeColumn column = (DataGridViewDeviceTreeColumn)base.Clone();
            column.AllowDuplicateInputs = AllowDuplicateInputs;
            return column;
        }

        /// <summary>
        /// A cell that shows its input as text and is edited with the drop-down tree.
        /// </summary>
        private class DeviceTreeCell : DataGridViewCell
        {
            public override Type EditType
            {
                get { return typeof(DeviceTreeEditingControl); }
            }

            public override Type ValueType
            {
                get { return typeof(string); }
            }

            public override Type FormattedValueType
            {
                get { return typeof(string); }
            }

            public override void DetachEditingControl()
            {
                base.DetachEditingControl();
                // Mono's base cell leaves its editing control attached; its own cells let it go like this
                PropertyInfo editingControl = typeof(DataGridView).GetProperty("EditingControlInternal", BindingFlags.Instance | BindingFlags.NonPublic);
                if (editingControl != null)
                {
                    editingControl.SetValue(DataGridView, null, null);
                }
            }

            protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
            {
                bool selected = (cellState & DataGridViewElementStates.Selected) != 0;
                if ((paintParts & DataGridViewPaintParts.Background) != 0)
                {
                    using (SolidBrush brush = new SolidBrush(selected ? cellStyle.SelectionBackColor : cellStyle.BackColor))
                    {
                        graphics.FillRectangle(brush, cellBounds);
                    }
                }
                if ((paintParts & DataGridViewPaintParts.Border) != 0)
                {
                    PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
                }
                if ((paintParts & DataGridViewPaintParts.ContentForeground) != 0)
                {
                    TextRenderer.DrawText(graphics, formattedValue as string, cellStyle.Font, cellBounds, selected ? cellStyle.SelectionForeColor : cellStyle.ForeColor,
                        TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                }
            }
        }

        private class DeviceTreeEditingControl : ComboTree, IDataGridViewEditingControl
        {
            private static readonly string[] povDirections = { "Up", "UpRight", "Right", "DownRight", "Down", "DownLeft", "Left", "UpLeft" };
            private static readonly string[] axes = { "X", "Y", "Z", "RX", "RY", "RZ", "SliderA", "SliderB" };

            protected override string[] ModifierNames
            {
                get { return new string[] { "Shift", "Ctrl", "Alt", "WinSys" }; }
            }

            protected override void LoadNodes(TreeNodeCollection nodes)
            {
                DataGridViewEx grid = (DataGridViewEx)EditingControlDataGridView;
                DataGridViewDeviceTreeColumn column = (DataGridViewDeviceTreeColumn)grid.CurrentCell.OwningColumn;
                ExpandingFolderTreeNode keyboard = new ExpandingFolderTreeNode("Keyboard");
                ExpandingFolderTreeNode mouse = new ExpandingFolderTreeNode("Mouse");
                ExpandingFolderTreeNode controller = new ExpandingFolderTreeNode("Controller");

                if (grid.UseDigitalDevices)
                {
                    foreach (string key in KeyNames())
                    {
                        AddInput(keyboard, key, "Keyboard [{0}" + key + "]", column);
                    }
                    foreach (string button in new string[] { "Left Button", "Middle Button", "Right Button" })
                    {
                        AddInput(mouse, button, "Mouse [" + button + "]", column);
                    }
                    ExpandingFolderTreeNode buttons = new ExpandingFolderTreeNode("Buttons");
                    for (int i = 1; i <= grid.ButtonCount; i++)
                    {
                        AddInput(buttons, "Button " + i, "Controller [Button " + i + "]", column);
                    }
                    ExpandingFolderTreeNode pov = new ExpandingFolderTreeNode("POV");
                    foreach (string direction in povDirections)
                    {
                        AddInput(pov, "POV " + direction, "Controller [POV " + direction + "]", column);
                    }
                    controller.Nodes.Add(buttons);
                    controller.Nodes.Add(pov);
                }

                if (grid.UseAnalogDevices)
                {
                    AddInput(mouse, "X Axis", "Mouse [X Axis]", column);
                    AddInput(mouse, "Y Axis", "Mouse [Y Axis]", column);
                    ExpandingFolderTreeNode axisFolder = new ExpandingFolderTreeNode("Axes");
                    foreach (string axis in axes)
                    {
                        AddInput(axisFolder, axis + " Axis", "Controller [" + axis + " Axis]", column);
                    }
                    controller.Nodes.Add(axisFolder);
                }

                foreach (TreeNode device in new TreeNode[] { keyboard, mouse, controller })
                {
                    if (device.Nodes.Count > 0 && !(device == controller && grid.HideGameControllerDevices))
                    {
                        nodes.Add(device);
                    }
                }
                if (column.AllowDuplicateInputs)
                {
                    nodes.Add(new TreeNode("Nothing") { Tag = "Nothing" });
                    nodes.Add(new TreeNode("Script") { Tag = "Script" });
                }
            }

            /// <summary>
            /// Adds an input, unless the column takes each input once and another row has it.
            /// </summary>
            private void AddInput(TreeNode folder, string text, string value, DataGridViewDeviceTreeColumn column)
            {
                if (!column.AllowDuplicateInputs)
                {
                    foreach (DataGridViewRow row in EditingControlDataGridView.Rows)
                    {
                        if (row.Index != EditingControlRowIndex && value.Equals(row.Cells[column.Index].Value))
                        {
                            return;
                        }
                    }
                }
                folder.Nodes.Add(new TreeNode(text) { Tag = value });
            }

            protected override void Pick(TreeNode node)
            {
                base.Pick(node);
                if (node != null && node.Tag != null && EditingControlDataGridView != null)
                {
                    EditingControlValueChanged = true;
                    EditingControlDataGridView.NotifyCurrentCellDirty(true);
                    EditingControlDataGridView.EndEdit();
                }
            }

            protected override void OnVisibleChanged(EventArgs e)
            {
                base.OnVisibleChanged(e);
                if (!Visible)
                {
                    DroppedDown = false;
                }
            }

            #region IDataGridViewEditingControl

            public DataGridView EditingControlDataGridView { get; set; }

            public object EditingControlFormattedValue
            {
                get { return Text; }
                set { Text = (string)value; }
            }

            public int EditingControlRowIndex { get; set; }

            public bool EditingControlValueChanged { get; set; }

            public Cursor EditingPanelCursor
            {
                get { return Cursors.Default; }
            }

            public bool RepositionEditingControlOnValueChange
            {
                get { return false; }
            }

            public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
            {
                Font = dataGridViewCellStyle.Font;
            }

            public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
            {
                Keys key = keyData & Keys.KeyCode;
                return key == Keys.Up || key == Keys.Down || key == Keys.Left || key == Keys.Right || key == Keys.Enter || key == Keys.Escape;
            }

            public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
            {
                return Text;
            }

            public void PrepareEditingControlForEdit(bool selectAll)
            {
                Text = (EditingControlDataGridView.CurrentCell.Value as string) ?? "";
                InitializeParent(EditingControlDataGridView);
                DroppedDown = true;
            }

            #endregion
        }
    }
}
