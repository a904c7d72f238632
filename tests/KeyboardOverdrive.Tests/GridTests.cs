using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using KeyboardOverdrive.Common.Controls;
using KeyboardOverdrive.Controls;
using KeyboardOverdrive.Panels;
using WindowsApplicationTest.Controls;
using Xunit;

namespace KeyboardOverdrive.Tests
{
    [Collection("Program")]
    public class GridTests
    {
        private static DataGridViewPanel ShowPanel(params DataGridViewColumn[] columns)
        {
            DataGridViewPanel panel = new DataGridViewPanel();
            panel.Columns.AddRange(columns);
            Form form = new Form();
            panel.Dock = DockStyle.Fill;
            form.Controls.Add(panel);
            form.Show();
            return panel;
        }

        private static DataGridViewTextBoxColumn TextColumn()
        {
            return new DataGridViewTextBoxColumn();
        }

        [Fact]
        public void PropertySheetFollowsItsRowAfterASort()
        {
            StandIn.Run(() =>
            {
                DataGridViewPanel panel = ShowPanel(new DataGridViewCheckBoxColumn(), TextColumn(), TextColumn());
                panel.Rows.Add(true, "afk", "away from keyboard");
                panel.SetPropertyDataSheet(panel.Rows[0], "sheet of afk");
                panel.Rows.Add(true, "btw", "by the way");
                panel.SetPropertyDataSheet(panel.Rows[1], "sheet of btw");

                panel.GridView.Sort(panel.Columns[1], ListSortDirection.Descending);

                Assert.Equal("btw", panel.Rows[0].Cells[1].Value);
                Assert.Equal("sheet of btw", panel.GetPropertyDataSheet(panel.Rows[0]));
                Assert.Equal("sheet of afk", panel.GetPropertyDataSheet(panel.Rows[1]));
                panel.FindForm().Close();
            });
        }

        [Fact]
        public void EditingARowReportsItAndKeepsTheValuesFromBeforeTheEdit()
        {
            List<string> events = new List<string>();
            StandIn.Run(() =>
            {
                DataGridViewPanel panel = ShowPanel(new DataGridViewCheckBoxColumn(), TextColumn(), TextColumn());
                DataGridViewEx grid = panel.GridView;
                panel.Rows.Add(true, "btw", "by the way");
                grid.RowEditCompleted += (s, e) => events.Add("completed " + e.Row.Index + " " + grid.OriginalObjects[1]);
                grid.RowEditUnfinished += (s, e) => events.Add("unfinished " + grid.GetFirstUnfinishedCell(e.Row.Index).ColumnIndex);

                grid.CurrentCell = grid[1, 0];
                grid.BeginEdit(true);
                grid.EditingControl.Text = "bt";
                grid.EndEdit();
                grid.CurrentCell = grid[2, 0];
                grid.BeginEdit(true);
                grid.EditingControl.Text = "";
                grid.EndEdit();

                Assert.Null(grid.OriginalObjects);
                panel.FindForm().Close();
            });

            Assert.Equal(new[] { "completed 0 btw", "unfinished 2" }, events);
        }

        [Fact]
        public void DeletingSelectedRowsAsksForEachRowAndKeepsCancelledOnes()
        {
            List<string> asked = new List<string>();
            StandIn.Run(() =>
            {
                DataGridViewPanel panel = ShowPanel(new DataGridViewCheckBoxColumn(), TextColumn(), TextColumn());
                DataGridViewEx grid = panel.GridView;
                panel.Rows.Add(true, "afk", "a");
                panel.Rows.Add(true, "btw", "b");
                panel.Rows.Add(true, "cu", "c");
                grid.RowDeleting += (s, e) => { asked.Add((string)grid.CurrentCell.OwningRow.Cells[1].Value); e.Cancel = grid.CurrentCell.RowIndex == 0; };
                grid.ClearSelection();
                grid[1, 0].Selected = true;
                grid[2, 0].Selected = true;
                grid[1, 2].Selected = true;

                Assert.Equal(2, grid.SelectedRowCount);
                grid.DeleteSelectedRows();

                Assert.Equal(new[] { "afk", "btw" }, grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => (string)r.Cells[1].Value));
                panel.FindForm().Close();
            });

            Assert.Equal(2, asked.Count);
            Assert.Contains("cu", asked);
        }

        [Fact]
        public void DeviceTreeWritesTheInputsItOffers()
        {
            StandIn.Run(() =>
            {
                DataGridViewPanel panel = ShowPanel(new DataGridViewCheckBoxColumn(), new DataGridViewDeviceTreeColumn());
                DataGridViewEx grid = panel.GridView;
                grid.ButtonCount = 4;
                panel.Rows.Add(false, "Controller [Button 2]");
                panel.Rows.Add(false, null);

                Assert.Equal("Keyboard [Shift-Ctrl-A]", Pick(grid, 1, 1, new[] { "Shift", "Ctrl" }, "Keyboard", "A"));
                Assert.Equal("Controller [Button 3]", Pick(grid, 1, 1, new string[0], "Controller", "Buttons", "Button 3"));
                Assert.Equal("Controller [POV UpLeft]", Pick(grid, 1, 1, new string[0], "Controller", "POV", "POV UpLeft"));

                grid.CurrentCell = grid[1, 1];
                grid.BeginEdit(true);
                TreeNode buttons = Tree(grid).Nodes.Cast<TreeNode>().Single(n => n.Text == "Controller").Nodes[0];
                Assert.Equal(new[] { "Button 1", "Button 3", "Button 4" }, buttons.Nodes.Cast<TreeNode>().Select(n => n.Text));
                Assert.DoesNotContain("Nothing", Tree(grid).Nodes.Cast<TreeNode>().Select(n => n.Text));
                grid.CancelEdit();
                grid.EndEdit();

                grid.HideGameControllerDevices = true;
                ((DataGridViewDeviceTreeColumn)panel.Columns[1]).AllowDuplicateInputs = true;
                grid.CurrentCell = grid[1, 0];
                grid.BeginEdit(true);
                Assert.Equal(new[] { "Keyboard", "Mouse", "Nothing", "Script" }, Tree(grid).Nodes.Cast<TreeNode>().Select(n => n.Text));
                grid.CancelEdit();
                grid.EndEdit();
                panel.FindForm().Close();
            });
        }

        /// <summary>
        /// Edits the cell as a user would: checks the modifiers, selects the node and presses Enter.
        /// </summary>
        internal static string Pick(DataGridViewEx grid, int column, int row, string[] modifiers, params string[] path)
        {
            grid.CurrentCell = grid[column, row];
            grid.BeginEdit(true);
            ExpandingTreeView tree = Tree(grid);
            foreach (CheckBox box in Find<CheckBox>(tree.Parent))
            {
                box.Checked = modifiers.Contains(box.Text);
            }
            TreeNodeCollection nodes = tree.Nodes;
            TreeNode node = null;
            foreach (string text in path)
            {
                node = nodes.Cast<TreeNode>().Single(n => n.Text == text);
                nodes = node.Nodes;
            }
            tree.SelectedNode = node;
            StandIn.Key(tree, Keys.Enter);
            return (string)grid[column, row].Value;
        }

        private static ExpandingTreeView Tree(DataGridViewEx grid)
        {
            return Find<ExpandingTreeView>(grid).Single(t => t.Parent.Visible);
        }

        private static IEnumerable<T> Find<T>(Control parent) where T : Control
        {
            foreach (Control control in parent.Controls)
            {
                if (control is T)
                {
                    yield return (T)control;
                }
                foreach (T child in Find<T>(control))
                {
                    yield return child;
                }
            }
        }
    }
}
