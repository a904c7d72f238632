/*
 * A Windows Forms panel for editing string substitution macros in a grid, with a property grid
 * beside it for each row's scope and option flags. Each grid row holds an enabled flag, a match
 * text and a replacement text, and carries a StringReplacePropertySheet attached through
 * dataViewStringReplace. LoadStringSubstitutions fills the grid from the string substitution
 * archive, where each entry is keyed by its match text. Edits pass through cell parsing and
 * validation, and finished row edits or property changes reach SaveRow, which writes the row back
 * and renames the stored entry when its match text changed. The scope filter combo moves
 * non-matching rows out of the grid into filteredRows and puts them back at the start of every
 * filter change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using KeyboardOverdrive.Common.Controls;
using KeyboardOverdrive.Common.LuaAPI;
using KeyboardOverdrive.Controls;
using KeyboardOverdrive.Forms;
using KeyboardOverdrive.Macros.PropertySheets;
using KeyboardOverdrive.Macros.Serialized;

namespace KeyboardOverdrive.Panels {
	public class StringSubstitutionPanel : UserControl {
		private IContainer components;
		private DataGridViewPanel dataViewStringReplace;
		private DataGridViewCheckBoxColumn ColumnStringEnabled;
		private DataGridViewTextBoxColumn ColumnStringMatchText;
		private DataGridViewMultilineTextBoxColumn ColumnStringReplaceText;
		private ToolStrip toolStrip;
		private ToolStripButton toolStripButtonDelete;
		private ToolStripButton toolStripButton2;
		private ToolStripButton toolStripButton3;
		private ToolStripButton toolStripButton4;
		private ToolStripButton toolStripButton5;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripLabel toolStripLabel1;
		private ToolStripComboBox toolStripComboBoxScopeFilter;
		private List<DataGridViewRow> filteredRows;

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null) {
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewRow dataGridViewRow1 = new System.Windows.Forms.DataGridViewRow();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StringSubstitutionPanel));
			this.dataViewStringReplace = new KeyboardOverdrive.Panels.DataGridViewPanel();
			this.ColumnStringEnabled = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.ColumnStringMatchText = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColumnStringReplaceText = new KeyboardOverdrive.Common.Controls.DataGridViewMultilineTextBoxColumn();
			this.toolStrip = new System.Windows.Forms.ToolStrip();
			this.toolStripButtonDelete = new System.Windows.Forms.ToolStripButton();
			this.toolStripButton2 = new System.Windows.Forms.ToolStripButton();
			this.toolStripButton3 = new System.Windows.Forms.ToolStripButton();
			this.toolStripButton4 = new System.Windows.Forms.ToolStripButton();
			this.toolStripButton5 = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripComboBoxScopeFilter = new System.Windows.Forms.ToolStripComboBox();
			this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
			((System.ComponentModel.ISupportInitialize)(this.dataViewStringReplace)).BeginInit();
			this.toolStrip.SuspendLayout();
			this.SuspendLayout();
			//
			// dataViewStringReplace
			//
			this.dataViewStringReplace.PropertiesVisible = true;
			this.dataViewStringReplace.AllowUserToResizeRows = false;
			dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.dataViewStringReplace.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
			this.dataViewStringReplace.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			this.dataViewStringReplace.GridColor = System.Drawing.SystemColors.Control;
			this.dataViewStringReplace.Location = new System.Drawing.Point(0, 28);
			this.dataViewStringReplace.Name = "dataViewStringReplace";
			this.dataViewStringReplace.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
			this.dataViewStringReplace.RowsDefaultCellStyle = dataGridViewCellStyle2;
			this.dataViewStringReplace.RowTemplate = dataGridViewRow1;
			this.dataViewStringReplace.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
			this.dataViewStringReplace.Size = new System.Drawing.Size(683, 344);
			this.dataViewStringReplace.StretchToFit = true;
			this.dataViewStringReplace.TabIndex = 1;
			this.dataViewStringReplace.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { this.ColumnStringEnabled, this.ColumnStringMatchText, this.ColumnStringReplaceText });
			//
			// ColumnStringEnabled
			//
			this.ColumnStringEnabled.HeaderText = "Enabled";
			this.ColumnStringEnabled.Name = "ColumnStringEnabled";
			this.ColumnStringEnabled.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.ColumnStringEnabled.Width = 25;
			//
			// ColumnStringMatchText
			//
			this.ColumnStringMatchText.HeaderText = "Match Text";
			this.ColumnStringMatchText.Name = "ColumnStringMatchText";
			this.ColumnStringMatchText.Width = 90;
			//
			// ColumnStringReplaceText
			//
			this.ColumnStringReplaceText.HeaderText = "Replacement Text";
			this.ColumnStringReplaceText.Name = "ColumnStringReplaceText";
			this.ColumnStringReplaceText.Width = 200;
			//
			// toolStrip
			//
			this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.toolStripButtonDelete, this.toolStripButton2, this.toolStripButton3, this.toolStripButton4, this.toolStripButton5, this.toolStripSeparator2, this.toolStripLabel1, this.toolStripComboBoxScopeFilter });
			this.toolStrip.Location = new System.Drawing.Point(0, 0);
			this.toolStrip.Name = "toolStrip";
			this.toolStrip.Size = new System.Drawing.Size(683, 25);
			this.toolStrip.TabIndex = 2;
			this.toolStrip.Text = "String Substitution Toolstrip";
			//
			// toolStripButtonDelete
			//
			this.toolStripButtonDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonDelete.Image = (System.Drawing.Image)(resources.GetObject("toolStripButton1.Image"));
			this.toolStripButtonDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButtonDelete.Name = "toolStripButtonDelete";
			this.toolStripButtonDelete.Size = new System.Drawing.Size(23, 22);
			this.toolStripButtonDelete.Text = "Delete Macro";
			this.toolStripButtonDelete.Click += new System.EventHandler(this.toolStripButtonDelete_Click);
			//
			// toolStripButton2
			//
			this.toolStripButton2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButton2.Image = (System.Drawing.Image)(resources.GetObject("toolStripButton2.Image"));
			this.toolStripButton2.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButton2.Name = "toolStripButton2";
			this.toolStripButton2.Size = new System.Drawing.Size(23, 22);
			this.toolStripButton2.Text = "toolStripButton2";
			this.toolStripButton2.Visible = false;
			//
			// toolStripButton3
			//
			this.toolStripButton3.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButton3.Image = (System.Drawing.Image)(resources.GetObject("toolStripButton3.Image"));
			this.toolStripButton3.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButton3.Name = "toolStripButton3";
			this.toolStripButton3.Size = new System.Drawing.Size(23, 22);
			this.toolStripButton3.Text = "toolStripButton3";
			this.toolStripButton3.Visible = false;
			//
			// toolStripButton4
			//
			this.toolStripButton4.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButton4.Image = (System.Drawing.Image)(resources.GetObject("toolStripButton4.Image"));
			this.toolStripButton4.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButton4.Name = "toolStripButton4";
			this.toolStripButton4.Size = new System.Drawing.Size(23, 22);
			this.toolStripButton4.Text = "toolStripButton4";
			this.toolStripButton4.Visible = false;
			//
			// toolStripButton5
			//
			this.toolStripButton5.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButton5.Image = (System.Drawing.Image)(resources.GetObject("toolStripButton5.Image"));
			this.toolStripButton5.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButton5.Name = "toolStripButton5";
			this.toolStripButton5.Size = new System.Drawing.Size(23, 22);
			this.toolStripButton5.Text = "toolStripButton5";
			this.toolStripButton5.Visible = false;
			//
			// toolStripSeparator2
			//
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
			//
			// toolStripComboBoxScopeFilter
			//
			this.toolStripComboBoxScopeFilter.Name = "toolStripComboBoxScopeFilter";
			this.toolStripComboBoxScopeFilter.Size = new System.Drawing.Size(121, 25);
			this.toolStripComboBoxScopeFilter.SelectedIndexChanged += new System.EventHandler(this.toolStripComboBoxScopeFilter_SelectedIndexChanged);
			//
			// toolStripLabel1
			//
			this.toolStripLabel1.Name = "toolStripLabel1";
			this.toolStripLabel1.Size = new System.Drawing.Size(68, 22);
			this.toolStripLabel1.Text = "Scope Filter";
			//
			// StringSubstitutionPanel
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.toolStrip);
			this.Controls.Add(this.dataViewStringReplace);
			this.Name = "StringSubstitutionPanel";
			this.Size = new System.Drawing.Size(683, 372);
			((System.ComponentModel.ISupportInitialize)(this.dataViewStringReplace)).EndInit();
			this.toolStrip.ResumeLayout(false);
			this.toolStrip.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// The rows currently hidden by the scope filter.
		/// </summary>
		[Browsable(false)]
		public DataGridViewRow[] FilteredRows
		{
			get
			{
				// Returns a copy, so callers cannot change the panel's list of hidden rows.
				return filteredRows.ToArray();
			}
		}

		[Browsable(false)]
		public int Count
		{
			get
			{
				// The grid's last row is treated throughout this class as the new-entry row, so it
				// is left out of the count; for example, 4 grid rows give a Count of 3. Rows
				// hidden by the scope filter are not counted.
				return dataViewStringReplace.RowCount - 1;
			}
		}

		/// <summary>
		/// The GridView allows us to detect when data in the underlying cell the
		/// cell is edited; and when editing for that cell is finished.
		///
		/// This property exposes the underlying GridView
		/// </summary>
		[Browsable(false)]
		public DataGridViewEx GridView
		{
			get
			{
				return dataViewStringReplace.GridView;
			}
		}

		[Browsable(false)]
		public DataGridViewCell EditCell { get; private set; }

		/// <summary>
		/// Holds the row index last handled by GridView_SelectionChanged; -1 means no row has been
		/// handled yet, so the first selection always rebuilds the property grid.
		/// </summary>
		private int previousRowIndex = -1;

		public StringSubstitutionPanel()
		{
			InitializeComponent();

			// An empty handler keeps the grid from showing its default error dialog when a cell
			// value cannot be converted.
			GridView.DataError += GridView_DataError;

			InitializeCellEditingEventHandlers();
			filteredRows = new List<DataGridViewRow>();

			// With DropDownList the combo cannot be typed into, so the filter can only be set to a
			// scope that LoadScopes added.
			toolStripComboBoxScopeFilter.ComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			// Hands focus back to the grid once a filter is picked, so the keyboard goes straight
			// back to editing.
			toolStripComboBoxScopeFilter.ComboBox.DropDownClosed += ComboBox_DropDownClosed;

			// It used to be that <Enter> required an additional cell validation event trigger
			// to properly trigger the property editor - waiting and letting SelectionChange
			// handle the builders.
			GridView.SelectionChanged += GridView_SelectionChanged;

			// Asynchronous cell value editing can take place in this event
			dataViewStringReplace.PropertyGrid.PropertyValueChanged += PropertyGrid_PropertyValueChanged;
			dataViewStringReplace.PropertyGrid.VisibleChanged += dataViewStringReplace_VisibleChanged;

			dataViewStringReplace.PropertyGrid.Refresh();

			//Add buttons if controller is found
			if (GameController.Controller != null) {
				// The grid's button count follows the attached controller and is left unchanged
				// when none is present.
				GridView.ButtonCount = GameController.Controller.ButtonCount;
			}

			// Sizes the grid once before the SizeChanged handler is attached, so the first layout
			// is right even if the size never changes.
			UpdateSize();
			SizeChanged += StringSubstitutionPanel_SizeChanged;

			// Fix autowrap for new rows
			dataViewStringReplace.RowsDefaultCellStyle.WrapMode = DataGridViewTriState.True;
			// Column 2 is the multiline replacement text column; its own style is also set so new
			// rows wrap long replacement text.
			dataViewStringReplace.Columns[2].DefaultCellStyle.WrapMode = DataGridViewTriState.True;

			toolStripButtonDelete.ImageTransparentColor = Color.FromArgb(192, 192, 192);

			GridView.RowsDeleted += GridView_RowsDeleted;

			// LoadScopes sets SelectedIndex to 0, which runs the filter handler while the grid is
			// still empty.
			LoadScopes();

			// Any add, update, delete or rename in the scopes archive reloads the combo, and that
			// reload sets the filter back to "<All Programs>", which returns every hidden row to
			// the grid.
			Common.Config.Configuration.ScopesConfigFile.FileAddOrUpdate += ScopesConfigFile_Updated;
			Common.Config.Configuration.ScopesConfigFile.FileDeleted += ScopesConfigFile_Updated;
			Common.Config.Configuration.ScopesConfigFile.FileRename += ScopesConfigFile_Updated;
		}

		private void GridView_DataError(object sender, DataGridViewDataErrorEventArgs e)
		{
		}

		private void ScopesConfigFile_Updated(object sender, TextArgs args)
		{
			LoadScopes();
		}

		private void LoadScopes()
		{
			toolStripComboBoxScopeFilter.Items.Clear();

			toolStripComboBoxScopeFilter.Items.Add("<All Programs>");
			string[] dir = Common.Config.Configuration.ScopesConfigFile.GetDirectory("");
			// Only entries without a dot count as scope names; for example "Editor" is added and
			// "Editor.bak" is skipped. InitializeScopeDropdown uses the same rule.
			foreach (string f in dir) {
				if (!f.Contains("."))
					toolStripComboBoxScopeFilter.Items.Add(f);
			}

			// Clear leaves SelectedIndex at -1, so setting 0 always changes the index and triggers
			// toolStripComboBoxScopeFilter_SelectedIndexChanged.
			toolStripComboBoxScopeFilter.SelectedIndex = 0;
		}

		private void ComboBox_DropDownClosed(object sender, EventArgs e)
		{
			dataViewStringReplace.Focus();
		}

		private void GridView_RowsDeleted(object sender, EventArgs e)
		{
			// After a delete the current cell moves, so the property grid is rebuilt for whichever
			// row is now current.
			InitializePropertiesForCurrentRow();
		}

		private void InitializeCellEditingEventHandlers()
		{
			GridView.CellValueChanged += GridView_CellValueChanged;
			dataViewStringReplace.CellParsing += GridView_CellParsing;
			dataViewStringReplace.GridView.CellPainting += GridView_CellPainting;
			dataViewStringReplace.CellValidating += GridView_CellValidating;
			dataViewStringReplace.CellBeginEdit += dataViewStringReplace_CellBeginEdit;

			GridView.CancelEdit();
			// A finished row edit saves the row, and a row deletion removes the stored entry;
			// together these keep the archive in step with the grid.
			dataViewStringReplace.GridView.RowEditCompleted += GridView_NewRowEditCompleted;
			dataViewStringReplace.GridView.RowEditUnfinished += GridView_NewRowEditUnfinished;
			dataViewStringReplace.GridView.RowDeleting += GridView_DeleteRow;
		}

		private void GridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			InitializePropertiesForCurrentRow();
		}

		private void GridView_DeleteRow(object sender, CancelEventArgs e)
		{
			// The row to delete is taken from the current cell, not from the event arguments.
			// Stored entries are named by their match text in column 1, so that value names the
			// entry to remove.
			DataGridViewRow row = dataViewStringReplace.GridView.Rows[dataViewStringReplace.GridView.CurrentCell.RowIndex];
			string originalName = (string)row.Cells[1].Value;
			// A row that never received a match text has nothing stored, so only a debug line is
			// logged.
			if (originalName != null) {
				Logger.WriteToLog("default.log", "Debug: GridView_DeleteRow: Name = " + originalName);
				Common.Config.SerialObjectArchive config = Common.Config.Configuration.StringSubstitutionConfigFile;
				config.DeleteObject(originalName);
			} else {
				Logger.WriteToLog("default.log", "Debug: GridView_DeleteRow: Name = NULL");
			}
		}

		private void GridView_NewRowEditUnfinished(object sender, DataGridViewRowEventArgs e)
		{
			DataGridViewCell c = GridView.GetFirstUnfinishedCell(e.Row.Index);
			Logger.WriteToLog("default.log", "NewRowEditUnfinished: " + e.Row + ", " + c.ColumnIndex);
		}

		private void GridView_NewRowEditCompleted(object sender, DataGridViewRowEventArgs e)
		{
			// Handles the RowEditCompleted event from the grid and saves the row.
			SaveRow(e.Row);
		}

		private void dataViewStringReplace_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
		{

		}

		private void dataViewStringReplace_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{

		}

		private void GridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
		{
			if (e.ColumnIndex == 1 && e.RowIndex >= 0 && dataViewStringReplace.GridView[0, e.RowIndex].Value is string) {
				e.CellStyle.WrapMode = DataGridViewTriState.True;
			}
		}

		private void GridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
		{
		}

		private void GridView_CellParsing(object sender, DataGridViewCellParsingEventArgs e)
		{
			// Only the match text column is reworked here; other columns are parsed as the grid
			// normally parses them.
			if (e.ColumnIndex != 1) {
				return;
			}
			string text = (string)e.Value;
			if (text == null) {
				return;
			}
			// Match texts cannot contain spaces: "my sig" becomes "mysig".
			string textWithoutSpaces = text.Replace(" ", "");

			// If nothing is left after removing spaces, the match text the row had before the edit
			// is restored from OriginalObjects; for example, typing "   " over "sig" gives back
			// "sig". Without original values, an all-space entry stays as typed.
			if (textWithoutSpaces.Equals("") && GridView.OriginalObjects != null) {
				e.Value = GridView.OriginalObjects.GetValue(1);
				e.ParsingApplied = true;
			}
			else if (!textWithoutSpaces.Equals(text)) {
				e.Value = textWithoutSpaces;
				e.ParsingApplied = true;
			}
		}

		/// <summary>
		/// Validation happens when the current cell loses focus (on validate),
		/// so it won't immediately fire by changing a checkbox that calls CommitEdit (for example).
		/// </summary>
		private void GridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
		{
			// Only the match text and replacement text columns are checked; the checkbox column
			// always validates.
			if (e.ColumnIndex == 1 || e.ColumnIndex == 2) {
				// Invalid
				if (e.FormattedValue == null) {
					// Loss of Focus
					if (e.RowIndex != dataViewStringReplace.GridView.NewRowIndex) {
						e.Cancel = true;
						dataViewStringReplace.GridView.BeginEdit(false);
					}
					return;
				}

				// The duplicate check runs only on the match text column and only while an editor
				// is open, because it colours the editing control.
				if (e.ColumnIndex == 1
					&& dataViewStringReplace.GridView.EditingControl != null) {

					for (int i = 0; i < dataViewStringReplace.GridView.Rows.Count; i++) {
						DataGridViewCell c = dataViewStringReplace.GridView.Rows[i].Cells[1];
						if (c.RowIndex != e.RowIndex
							&& c.Value is string) {
							string text = (string)c.Value;
							// The comparison is exact and case-sensitive, so "Sig" and "sig" are
							// not treated as duplicates. When a duplicate is found, the editor
							// text turns red and Cancel keeps focus in the cell.
							if (e.FormattedValue.Equals(text)) {
								dataViewStringReplace.GridView.EditingControl.ForeColor = Color.FromArgb(255, 0, 0);
								e.Cancel = true;
								return;
							}
						}
					}

					// Puts the normal text colour back once the typed match text is unique.
					dataViewStringReplace.GridView.EditingControl.ForeColor = Color.FromKnownColor(KnownColor.ControlText);
				}
			}
		}

		private int NextColumn(DataGridViewCellValidatingEventArgs e)
		{
			object cellValue = dataViewStringReplace.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;

			bool valueIsTrue = false;
			if (e.ColumnIndex == 0) {
				if (e.FormattedValue != null) {
					valueIsTrue = (bool)e.FormattedValue;
				} else {
					return e.ColumnIndex;
				}
			} else if (cellValue != null && cellValue is Boolean && (bool)cellValue) {
				valueIsTrue = true;
			}

			string enabled = valueIsTrue ? "true" : "false";

			string key = "";
			if (e.ColumnIndex == 1) {
				if (e.FormattedValue != null) {
					key = (string)e.FormattedValue;
				} else {
					return e.ColumnIndex;
				}
			} else if (cellValue != null && cellValue is string) {
				key = (string)cellValue;
			}
			string text = "";
			string formattedText = "";

			ApplicationForm af = ApplicationForm.Singleton;
			MessageBox.Show(af, enabled + ", " + key + ", " + text + ", " + formattedText, "Cell Validating");

			return -1;
		}

		private void PropertyGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
		{
			// The sheet comes from the current row, so this relies on a current cell being set
			// while the property grid is edited.
			StringReplacePropertySheet sheet = GetCurrentPropertySheet();

			if (e.ChangedItem.Label.Equals("Scope")) {
				string value = (string)e.ChangedItem.Value;
				// Picking the create entry asks the configuration page for a new scope name. A
				// non-empty name is assigned and saved. In every case the property grid is
				// rebuilt, so the dropdown lists the new scope or shows the old value again. The
				// early return skips the shared SaveRow at the end.
				if (value.Equals("<Create a new program...>")) {
					string newProgram = ApplicationContentPanel.ConfigPage.CreateNewScope();
					if (newProgram != null && !newProgram.Equals("")) {
						sheet.Scope = newProgram;
						SaveRow(dataViewStringReplace.GridView.Rows[dataViewStringReplace.GridView.CurrentCell.RowIndex]);
					}
					InitializePropertiesForCurrentRow();
					return;
				}
				sheet.Scope = (string)e.ChangedItem.Value;
			} else if (e.ChangedItem.Label.Equals("ExpandOnEnter")) {
				// Option values come back as the "True"/"False" strings that InitializeOptions
				// offers, and Convert.ToBoolean turns them into bools.
				sheet.ExpandOnEnter = Convert.ToBoolean((string)e.ChangedItem.Value);
			} else if (e.ChangedItem.Label.Equals("ExpandOnSpace")) {
				sheet.ExpandOnSpace = Convert.ToBoolean((string)e.ChangedItem.Value);
			} else if (e.ChangedItem.Label.Equals("DeleteMatchText")) {
				sheet.DeleteMatchText = Convert.ToBoolean((string)e.ChangedItem.Value);
			} else if (e.ChangedItem.Label.Equals("IgnoreCase")) {
				sheet.IgnoreCase = Convert.ToBoolean((string)e.ChangedItem.Value);
			} else if (e.ChangedItem.Label.Equals("UseClipboard")) {
				sheet.UseClipboard = Convert.ToBoolean((string)e.ChangedItem.Value);
			}
			// Every property change is written to the archive at once; the sheet is not saved
			// anywhere else.
			SaveRow(dataViewStringReplace.GridView.Rows[dataViewStringReplace.GridView.CurrentCell.RowIndex]);
		}

		private void GridView_SelectionChanged(object sender, EventArgs e)
		{
			if (GridView.CurrentCell != null) {
				// Moving between cells of the same row does not rebuild the property grid. A null
				// current cell skips this test and clears the grid.
				if (previousRowIndex == GridView.CurrentCell.RowIndex) {
					return;
				}
				previousRowIndex = GridView.CurrentCell.RowIndex;
			}
			InitializePropertiesForCurrentRow();
		}

		private void StringSubstitutionPanel_SizeChanged(object sender, EventArgs e)
		{
			UpdateSize();
		}

		private void dataViewStringReplace_VisibleChanged(object sender, EventArgs e)
		{
			if (dataViewStringReplace.Visible) {
				InitializePropertiesForCurrentRow();
			}
		}

		private void InitializePropertiesForCurrentRow()
		{
			// The property grid is emptied when there is no current cell, no rows, or the current
			// cell is on the new-entry row; for example, with RowCount 5 a current row index of 4
			// clears it.
			if (GridView.CurrentCell == null
				|| GridView.RowCount == 0
				|| GridView.CurrentCell.RowIndex == GridView.RowCount - 1) {

				dataViewStringReplace.PropertyGrid.Items.Clear();
				dataViewStringReplace.PropertyGrid.Refresh();
				return;
			}

			// The order matters: InitializeScopeDropdown clears the items and adds Scope at index
			// 0, then InitializeOptions appends at indices 1 to 5, which its Items[n] lookups
			// depend on.
			InitializeScopeDropdown();
			InitializeOptions();

			dataViewStringReplace.SetVerticalPropertySplitter();
			dataViewStringReplace.PropertyGrid.Refresh();
		}

		private void InitializeScopeDropdown()
		{
			StringReplacePropertySheet sheet = GetCurrentPropertySheet();

			string scope = sheet.Scope;
			string[] scopes = Common.Config.Configuration.ScopesConfigFile.GetDirectory("");
			// Each dotless scope grows the array by one and goes in just before the trailing
			// create entry. With scopes "A" and "B" the list goes from [All, Create] to [All, A,
			// Create] to [All, A, B, Create].
			string[] customChoices = new string[] { "<All Programs>", "<Create a new program...>" };
			foreach (string f in scopes) {
				if (!f.Contains("."))
				{
					string[] arr = new string[customChoices.Length + 1];
					for (int c = 0; c < customChoices.Length - 1; c++)
					{ arr[c] = customChoices[c]; }
					arr[customChoices.Length - 1] = f;
					arr[customChoices.Length] = customChoices[customChoices.Length - 1];
					customChoices = arr;
				}
			}
			// A row with no scope shows "<All Programs>".
			if (scope == null) {
				scope = customChoices[0];
			}

			dataViewStringReplace.PropertyGrid.Items.Clear();
			dataViewStringReplace.PropertyGrid.Items.Add("Scope", scope, false, "Scope", "The name of the program to use with this macro", true);
			dataViewStringReplace.PropertyGrid.Items[0].Choices =
				new Common.Controls.CustomChoices(customChoices, false);

			Logger.WriteToLog("default.log", "DEBUG: Refresh Scopes, " + scope);
		}

		private void InitializeOptions()
		{
			StringReplacePropertySheet sheet = GetCurrentPropertySheet();

			// Booleans are shown as the strings "True" and "False" so that each option is a
			// two-choice dropdown. PropertyGrid_PropertyValueChanged parses them back.
			string[] customChoices = new string[] { "True", "False" };
			this.dataViewStringReplace.PropertyGrid.Items.Add("ExpandOnEnter",
				sheet.ExpandOnEnter ? customChoices[0] : customChoices[1],
				false, "Options", "Expand a string replacement with the enter key", true);
			this.dataViewStringReplace.PropertyGrid.Items[1].Choices =
				new Common.Controls.CustomChoices(customChoices, false);

			this.dataViewStringReplace.PropertyGrid.Items.Add("ExpandOnSpace",
				sheet.ExpandOnSpace ? customChoices[0] : customChoices[1],
				false, "Options", "Expand a string replacement with the space bar", true);
			this.dataViewStringReplace.PropertyGrid.Items[2].Choices =
				new Common.Controls.CustomChoices(customChoices, false);

			this.dataViewStringReplace.PropertyGrid.Items.Add("DeleteMatchText",
				sheet.DeleteMatchText ? customChoices[0] : customChoices[1],
				false, "Options", "Deletes the match-text for a string replacement", true);
			this.dataViewStringReplace.PropertyGrid.Items[3].Choices =
				new Common.Controls.CustomChoices(customChoices, false);

			this.dataViewStringReplace.PropertyGrid.Items.Add("IgnoreCase",
				sheet.IgnoreCase ? customChoices[0] : customChoices[1],
				false, "Options", "Ignores match-text case", true);
			this.dataViewStringReplace.PropertyGrid.Items[4].Choices =
				new Common.Controls.CustomChoices(customChoices, false);

			this.dataViewStringReplace.PropertyGrid.Items.Add("UseClipboard",
				sheet.UseClipboard ? customChoices[0] : customChoices[1],
				false, "Options", "Use the clipboard to paste-in the replacement text", true);
			this.dataViewStringReplace.PropertyGrid.Items[5].Choices =
				new Common.Controls.CustomChoices(customChoices, false);
		}

		/// <summary>
		/// Iterates through the list of stored macros and assigns them to the Datagrid.
		/// </summary>
		public void LoadStringSubstitutions()
		{
			// Reads every stored entry, adds a grid row for it with an attached property sheet,
			// and sorts the grid by match text at the end.
			GridView.Rows.Clear();

			string[] dir = Common.Config.Configuration.StringSubstitutionConfigFile.GetDirectory("");

			foreach (string objName in dir) {
				try {
					StringSubstitution obj = (StringSubstitution)Common.Config.Configuration.StringSubstitutionConfigFile.GetDeserializedObject(objName);
					if (obj != null) {
						// Entries are named by their match text, and rename and delete rely on
						// that, so an entry whose stored MatchText differs from its name is
						// skipped.
						if (obj.MatchText != objName) {
							Logger.WriteToLog("default.log", "Debug: Skipping macro with bad name: " + objName);
							continue;
						}
						PropertyDictionaryWrapper wrapper = new PropertyDictionaryWrapper(obj.Properties);
						AddStringReplacementLine(obj.IsEnabled, obj.MatchText, obj.ReplaceText);
						StringReplacePropertySheet sheet = new StringReplacePropertySheet();
						// Properties missing from an entry fall back to "<All Programs>" for the
						// scope and true for every flag.
						sheet.Scope = wrapper.GetValue("ScopeName", "<All Programs>");
						sheet.ExpandOnEnter = wrapper.GetBooleanValue("ExpandOnEnter", true);
						sheet.ExpandOnSpace = wrapper.GetBooleanValue("ExpandOnSpace", true);
						sheet.DeleteMatchText = wrapper.GetBooleanValue("DeleteMatchText", true);
						sheet.IgnoreCase = wrapper.GetBooleanValue("IgnoreCase", true);
						sheet.UseClipboard = wrapper.GetBooleanValue("UseClipboard", true);
						// RowCount - 2 is the row that AddStringReplacementLine just added, since
						// it goes in above the new-entry row.
						dataViewStringReplace.SetPropertyDataSheet(GridView.Rows[GridView.RowCount - 2], sheet);
					}
				} catch (Exception e) {
					MessageBox.Show(ApplicationForm.Singleton, (e.Message + Environment.NewLine + e.StackTrace), "Exception");
				}
			}
			dataViewStringReplace.GridView.Sort(dataViewStringReplace.GridView.Columns[1], System.ComponentModel.ListSortDirection.Ascending);
		}

		/// <summary>
		/// Adds a string replacement row to the grid.
		/// </summary>
		private void AddStringReplacementLine(bool isEnabled, string matchText, string replaceText)
		{
			// The values follow the column order: enabled, match text, replacement text.
			object[] rowObj = new object[3] { isEnabled, matchText, replaceText };
			dataViewStringReplace.Rows.Add(rowObj);
		}

		/// <summary>
		/// Stores the row's string substitution, renaming the stored entry if the match text changed.
		/// </summary>
		private void SaveRow(DataGridViewRow row)
		{
			string originalName = "";

			// OriginalObjects holds the row's values from before the edit, so index 1 is the old
			// match text. Without it, the current value is used and no rename takes place.
			object[] originalObject = dataViewStringReplace.GridView.OriginalObjects;
			if (originalObject != null && originalObject.Length > 1) {
				originalName = (string)originalObject[1];
			} else {
				originalName = (string)row.Cells[1].Value;
			}

			DataGridViewCell ce = row.Cells[0];
			// Only a boxed true counts as enabled; a null or unset checkbox is saved as false.
			bool enabled = ce != null && ce.Value != null && ce.Value is bool && (bool)ce.Value;
			string matchText = (string)row.Cells[1].Value;
			string replaceText = (string)row.Cells[2].Value;

			Common.Config.SerialObjectArchive config = Common.Config.Configuration.StringSubstitutionConfigFile;
			// The stored entry is renamed before saving, so a changed match text replaces the old
			// entry instead of leaving it behind. For example, editing "sig" to "sig2" renames
			// "sig" to "sig2" and then saves "sig2".
			if (originalName != null && !originalName.Equals("") && !matchText.Equals(originalName)) {
				config.RenameFile(originalName, matchText);
			}

			StringReplacePropertySheet sheet =
				  (StringReplacePropertySheet)dataViewStringReplace.GetPropertyDataSheet(row);

			Dictionary<string, string> properties = new Dictionary<string, string>();
			// A row without a sheet is saved with default options, but that default sheet is not
			// attached to the row.
			if (sheet == null) {
				sheet = new StringReplacePropertySheet();
			}
			// These keys and the "True"/"False" strings are the ones LoadStringSubstitutions reads
			// back.
			properties.Add("ScopeName", sheet.Scope);
			properties.Add("ExpandOnEnter", (sheet.ExpandOnEnter ? "True" : "False"));
			properties.Add("ExpandOnSpace", (sheet.ExpandOnSpace ? "True" : "False"));
			properties.Add("DeleteMatchText", (sheet.DeleteMatchText ? "True" : "False"));
			properties.Add("IgnoreCase", (sheet.IgnoreCase ? "True" : "False"));
			properties.Add("UseClipboard", (sheet.UseClipboard ? "True" : "False"));

			config.SaveSerializedObject(matchText, new StringSubstitution(matchText, replaceText, enabled, properties));

			// The grid is sorted again only when the match text column already shows an ascending
			// sort, so an edited match text moves to its sorted place.
			if (dataViewStringReplace.GridView.Columns[1].HeaderCell.SortGlyphDirection == SortOrder.Ascending) {
				dataViewStringReplace.GridView.Sort(dataViewStringReplace.GridView.Columns[1], ListSortDirection.Ascending);
			}
		}

		public bool AddFromClipboard(string text)
		{
			string protoScope = "[Enter the match text]";

			// Asks for a match text, removes spaces as GridView_CellParsing does, adds an enabled
			// row with the given text as its replacement, and saves it at once. It returns false
			// and adds nothing if the dialog is cancelled.
			using (Forms.TextDialog dialog = new Forms.TextDialog("Add Macro", protoScope)) {
				if (dialog.ShowDialog(ApplicationForm.Singleton) == DialogResult.OK) {
					string nameWithSpaces = dialog.InputText;
					string nameWithoutSpaces = nameWithSpaces.Replace(" ", "");

					dataViewStringReplace.GridView.Rows.Add(true, nameWithoutSpaces, text);
					// Rows.Count - 2 is the row just added, above the new-entry row. A default
					// sheet is attached before SaveRow so that the row keeps it.
					dataViewStringReplace.SetPropertyDataSheet(dataViewStringReplace.GridView.Rows[dataViewStringReplace.GridView.Rows.Count - 2], new StringReplacePropertySheet());
					SaveRow(dataViewStringReplace.GridView.Rows[dataViewStringReplace.GridView.Rows.Count - 2]);
					return true;
				} else {
					return false;
				}
			}
		}

		private StringReplacePropertySheet GetCurrentPropertySheet()
		{
			// When the current row has no sheet, a default sheet is created and attached here, so
			// callers always get a non-null sheet. A current cell must be set.
			StringReplacePropertySheet sheet =
				(StringReplacePropertySheet)dataViewStringReplace.GetPropertyDataSheet(dataViewStringReplace.GridView.Rows[dataViewStringReplace.GridView.CurrentCell.RowIndex]);

			if (sheet == null) {
				sheet = new StringReplacePropertySheet();
				dataViewStringReplace.SetPropertyDataSheet(dataViewStringReplace.GridView.Rows[dataViewStringReplace.GridView.CurrentCell.RowIndex], sheet);
			}
			return sheet;
		}

		private void UpdateSize()
		{
			// Places the grid just below the toolstrip and gives it the rest of the panel's
			// height.
			dataViewStringReplace.Location = new Point(0, toolStrip.Height);
			dataViewStringReplace.Size = new Size(Width, Height - toolStrip.Height);
		}

		private void toolStripButtonDelete_Click(object sender, EventArgs e)
		{
			// Deletion goes through the grid, which raises RowDeleting and RowsDeleted, and those
			// handlers remove the stored entry and refresh the property grid.
			dataViewStringReplace.GridView.DeleteSelectedRows();
		}

		private void toolStripComboBoxScopeFilter_SelectedIndexChanged(object sender, EventArgs e)
		{
			int index = toolStripComboBoxScopeFilter.SelectedIndex;
			string value = (string)toolStripComboBoxScopeFilter.Items[index].ToString();
			// Every change first puts back all rows hidden by the last filter, so each filter
			// starts from the full set of rows.
			dataViewStringReplace.GridView.Rows.AddRange(filteredRows.ToArray());
			filteredRows.Clear();

			// Re-applying the current sort moves the restored rows into order.
			if (dataViewStringReplace.GridView.SortOrder == SortOrder.Ascending) {
				dataViewStringReplace.GridView.Sort(
					dataViewStringReplace.GridView.SortedColumn, ListSortDirection.Ascending);
			} else if (dataViewStringReplace.GridView.SortOrder == SortOrder.Descending) {
				dataViewStringReplace.GridView.Sort(
					dataViewStringReplace.GridView.SortedColumn, ListSortDirection.Descending);
			}

			// "<All Programs>" only restores rows. Any other choice hides rows whose scope is not
			// exactly that name, including rows whose scope is "<All Programs>".
			if (!value.Equals("<All Programs>")) {
				// The loop runs backward from Rows.Count - 2, which skips the new-entry row, so a
				// removal never shifts rows not yet visited. With rows a(All), b(X), c(Y) and
				// filter X, c and then a are removed, leaving b.
				for (int i = dataViewStringReplace.GridView.Rows.Count - 2; i >= 0; i--) {
					StringReplacePropertySheet sheet = (StringReplacePropertySheet)dataViewStringReplace.GetPropertyDataSheet(dataViewStringReplace.GridView.Rows[i]);
					if (sheet == null) {
						// Every loaded or added row gets a sheet, and a row without one stops the
						// filter with an exception.
						throw new Exception("Datasheet missing");
					}
					if (!sheet.Scope.Equals(value)) {
						DataGridViewRow row = dataViewStringReplace.GridView.Rows[i];
						dataViewStringReplace.GridView.Rows.Remove(row);
						filteredRows.Add(row);
					}
				}
				dataViewStringReplace.GridView.ReSort();
			}

			// The new-entry row counts here as well. When it is the only row, selecting it clears
			// the property grid.
			if (dataViewStringReplace.GridView.RowCount > 0) {

				dataViewStringReplace.GridView.CurrentCell = dataViewStringReplace.GridView[0, 0];
				InitializePropertiesForCurrentRow();
			}
		}

	}
}
