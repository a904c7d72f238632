using System.Windows.Forms;

namespace KeyboardOverdrive.Common.Controls
{
    /// <summary>
    /// A text column whose cells are edited in a text box that takes several lines (Ctrl+Enter starts one).
    /// </summary>
    public class DataGridViewMultilineTextBoxColumn : DataGridViewTextBoxColumn
    {
        public DataGridViewMultilineTextBoxColumn()
        {
            CellTemplate = new MultilineTextBoxCell();
        }

        private class MultilineTextBoxCell : DataGridViewTextBoxCell
        {
            public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
            {
                base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
                TextBox textBox = DataGridView.EditingControl as TextBox;
                if (textBox != null)
                {
                    textBox.Multiline = true;
                }
            }
        }
    }
}
