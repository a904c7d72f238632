using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace KeyboardOverdrive.Common.Controls
{
    /// <summary>
    /// The macro grid: reports each row edit as completed (every text cell filled in) or
    /// unfinished, keeps the row's values from before the edit, asks before rows are deleted,
    /// and carries the device choices the device-tree cells offer while editing.
    /// </summary>
    public class DataGridViewEx : DataGridView
    {
        #region Fields

        private object[] originalObjects;

        #endregion

        public DataGridViewEx()
        {
            ButtonCount = 12;
            UseDigitalDevices = true;
        }

        #region Events

        /// <summary>
        /// Raised when an edited row has every text cell filled in.
        /// </summary>
        public event DataGridViewRowEventHandler RowEditCompleted;

        /// <summary>
        /// Raised when an edited row still has an empty text cell.
        /// </summary>
        public event DataGridViewRowEventHandler RowEditUnfinished;

        /// <summary>
        /// Raised before a row is deleted, with that row's cell as the current cell; cancel to keep it.
        /// </summary>
        public event CancelEventHandler RowDeleting;

        /// <summary>
        /// Raised after rows were deleted.
        /// </summary>
        public event EventHandler RowsDeleted;

        #endregion

        #region Properties

        /// <summary>
        /// The number of game controller buttons the device tree offers.
        /// </summary>
        public int ButtonCount { get; set; }

        /// <summary>
        /// Whether the device tree offers analog inputs (axes).
        /// </summary>
        public bool UseAnalogDevices { get; set; }

        /// <summary>
        /// Whether the device tree offers digital inputs (keys and buttons).
        /// </summary>
        public bool UseDigitalDevices { get; set; }

        /// <summary>
        /// Whether the device tree leaves out the game controller.
        /// </summary>
        public bool HideGameControllerDevices { get; set; }

        /// <summary>
        /// The values of the row being edited as they were before the edit, or null.
        /// </summary>
        [Browsable(false)]
        public object[] OriginalObjects
        {
            get { return originalObjects; }
        }

        /// <summary>
        /// Whether the columns are stretched to fill the grid's width.
        /// </summary>
        public bool StretchToFit
        {
            get { return AutoSizeColumnsMode == DataGridViewAutoSizeColumnsMode.Fill; }
            set { AutoSizeColumnsMode = value ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None; }
        }

        /// <summary>
        /// The number of rows that hold a selected cell.
        /// </summary>
        [Browsable(false)]
        public int SelectedRowCount
        {
            get { return SelectedRowList().Count; }
        }

        #endregion

        #region Public methods

        public void BeginInit()
        {
            ((ISupportInitialize)this).BeginInit();
        }

        public void EndInit()
        {
            ((ISupportInitialize)this).EndInit();
        }

        /// <summary>
        /// Returns the row's first text cell that is still empty, or null.
        /// </summary>
        public DataGridViewCell GetFirstUnfinishedCell(int rowIndex)
        {
            foreach (DataGridViewCell cell in Rows[rowIndex].Cells)
            {
                if (!(cell is DataGridViewCheckBoxCell) && (cell.Value == null || cell.Value.Equals("")))
                {
                    return cell;
                }
            }
            return null;
        }

        /// <summary>
        /// Deletes every row that holds a selected cell, asking RowDeleting first for each.
        /// </summary>
        public void DeleteSelectedRows()
        {
            EndEdit();
            List<DataGridViewRow> rows = SelectedRowList();
            bool deleted = false;
            foreach (DataGridViewRow row in rows)
            {
                if (ConfirmDelete(row))
                {
                    Rows.Remove(row);
                    deleted = true;
                }
            }
            if (deleted && RowsDeleted != null)
            {
                RowsDeleted(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Sorts the rows again by the column and direction they are sorted by.
        /// </summary>
        public void ReSort()
        {
            if (SortedColumn != null)
            {
                Sort(SortedColumn, SortOrder == SortOrder.Descending ? ListSortDirection.Descending : ListSortDirection.Ascending);
            }
        }

        #endregion

        #region Overrides

        protected override void OnCellBeginEdit(DataGridViewCellCancelEventArgs e)
        {
            object[] values = new object[Columns.Count];
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = this[i, e.RowIndex].Value;
            }
            originalObjects = values;
            base.OnCellBeginEdit(e);
        }

        protected override void OnCellEndEdit(DataGridViewCellEventArgs e)
        {
            base.OnCellEndEdit(e);
            DataGridViewRow row = Rows[e.RowIndex];
            if (!row.IsNewRow)
            {
                DataGridViewRowEventHandler handler = GetFirstUnfinishedCell(e.RowIndex) == null ? RowEditCompleted : RowEditUnfinished;
                if (handler != null)
                {
                    handler(this, new DataGridViewRowEventArgs(row));
                }
            }
            originalObjects = null;
        }

        /// <summary>
        /// Commits a check box as soon as it is clicked, so that the row's edit ends with it.
        /// </summary>
        protected override void OnCurrentCellDirtyStateChanged(EventArgs e)
        {
            base.OnCurrentCellDirtyStateChanged(e);
            if (IsCurrentCellDirty && CurrentCell is DataGridViewCheckBoxCell)
            {
                CommitEdit(DataGridViewDataErrorContexts.Commit);
                EndEdit();
            }
        }

        protected override void OnUserDeletingRow(DataGridViewRowCancelEventArgs e)
        {
            e.Cancel = !ConfirmDelete(e.Row);
            base.OnUserDeletingRow(e);
        }

        protected override void OnUserDeletedRow(DataGridViewRowEventArgs e)
        {
            base.OnUserDeletedRow(e);
            if (RowsDeleted != null)
            {
                RowsDeleted(this, EventArgs.Empty);
            }
        }

        #endregion

        private bool ConfirmDelete(DataGridViewRow row)
        {
            if (row.IsNewRow)
            {
                return false;
            }

            CurrentCell = row.Cells[0];
            CancelEventArgs args = new CancelEventArgs();
            if (RowDeleting != null)
            {
                RowDeleting(this, args);
            }
            return !args.Cancel;
        }

        private List<DataGridViewRow> SelectedRowList()
        {
            List<DataGridViewRow> rows = new List<DataGridViewRow>();
            foreach (DataGridViewCell cell in SelectedCells)
            {
                if (!rows.Contains(cell.OwningRow))
                {
                    rows.Add(cell.OwningRow);
                }
            }
            return rows;
        }
    }
}
