/*
 * Edits input remappings in a grid whose rows hold an enabled flag, a type, a "from" input and a
 * "to" input, and stores each row as an InputRemapping in Configuration.RemappingConfigFile under
 * a name built from its "from" text. LoadRemappings fills the rows. SaveRow writes them back and
 * is reached from grid edit events, property grid changes and the capture buttons. Each row
 * carries a RemappingPropertySheet kept by dataViewMappings, and InitializePropertiesForCurrentRow
 * rebuilds the side property grid from that sheet when the current row changes. A scope filter
 * hides rows by moving them into filteredRows, and script rows open the shared Lua studio form of
 * remappingScripts.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.ComponentModel;

using KeyboardOverdrive.Common;
using KeyboardOverdrive.Common.LuaAPI;
using KeyboardOverdrive.Common.Config;
using KeyboardOverdrive.Common.Controls;
using KeyboardOverdrive.Classes;
using WindowsApplicationTest.Controls;
using KeyboardOverdrive.Macros;
using KeyboardOverdrive.Macros.PropertySheets;
using KeyboardOverdrive.Macros.Serialized;
using KeyboardOverdrive.Controls;
using KeyboardOverdrive.DialogForms;
using KeyboardOverdrive.Forms;

namespace KeyboardOverdrive.Panels
{
    public partial class RemappingPanel : UserControl, ICustomEditor
    {
        /// <summary>
        /// Single Lua environment whose studio form is shared by all rows; SaveRow takes script
        /// text from it when the studio is editing the row being saved.
        /// </summary>
        LuaEnvironment remappingScripts = new LuaEnvironment();
        /// <summary>
        /// Rows hidden by the scope filter. They are taken out of the grid and held here until the
        /// filter changes, so grid loops, duplicate checks and sorting do not see them.
        /// </summary>
        List<DataGridViewRow> filteredRows;
        /// <summary>
        /// Row index whose properties were last shown. GridView_SelectionChanged uses it to skip
        /// rebuilding the property grid while the selection moves within one row.
        /// </summary>
        int previousRowIndex = -1;

        [Browsable(false)]
        public DataGridViewRow[] FilteredRows
        {
            // Returns a new array on each call, so callers cannot change the hidden-row list
            // through it.
            get { return filteredRows.ToArray(); }
        }
        public LuaEnvironment MacroScriptEnvironment
        {
            // The same environment that SaveRow and the studio handlers below use.
            get { return remappingScripts; }
        }

        public RemappingPanel()
        {

            // Must run first, since every later step uses the grid, columns and tool strip it
            // creates.
            InitializeComponent();

            // Attaching a handler, even an empty one, stops the DataGridView from showing its
            // default error dialog for cell values it cannot format or parse.
            this.GridView.DataError += new DataGridViewDataErrorEventHandler(GridView_DataError);

            InitializeCellEditingEventHandlers();

            filteredRows = new List<DataGridViewRow>();

            // The data columns stay in the order Enabled, Type, From, To, and indexes 0 to 3 are
            // used that way everywhere below. They are shown as Enabled, From, To, Type.
            dataViewMappings.Columns[0].DisplayIndex = 0;
            dataViewMappings.Columns[1].DisplayIndex = 3;
            dataViewMappings.Columns[2].DisplayIndex = 1;
            dataViewMappings.Columns[3].DisplayIndex = 2;

            // DropDownList blocks free typing, so the filter text is always one of the names added
            // by LoadScopes.
            toolStripComboBoxScopeFilter.ComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            toolStripComboBoxScopeFilter.ComboBox.DropDownClosed += new EventHandler(ComboBox_DropDownClosed);
            toolStripComboBoxScopeFilter.ComboBox.DropDown += new EventHandler(ComboBox_DropDown);

            GridView.SelectionChanged += new EventHandler(GridView_SelectionChanged);

            // Property grid edits are copied into the current row's sheet and saved. When the grid
            // becomes visible it is rebuilt for the current row.
            dataViewMappings.PropertyGrid.PropertyValueChanged += new PropertyValueChangedEventHandler(PropertyGrid_PropertyValueChanged);
            dataViewMappings.PropertyGrid.VisibleChanged += new EventHandler(dataViewMappings_VisibleChanged);
            dataViewMappings.PropertyGrid.Refresh();

            // Without a connected controller, the grid keeps its own button count.
            if (GameController.Controller != null)
            {
                GridView.ButtonCount = GameController.Controller.ButtonCount;
            }

            // Places the grid under the tool strip now, and again on every resize.
            UpdateSize();
            this.SizeChanged += new EventHandler(RemappingPanel_SizeChanged);

            this.GridView.RowsDeleted += new EventHandler(GridView_RowsDeleted);

            // The scope list is filled now and then reloaded whenever the scopes archive adds,
            // updates, deletes or renames an entry.
            LoadScopes();
            Configuration.ScopesConfigFile.FileAddOrUpdate += new TextHandler(ScopesConfigFile_Updated);
            Configuration.ScopesConfigFile.FileDeleted += new TextHandler(ScopesConfigFile_Updated);
            Configuration.ScopesConfigFile.FileRename += new TextHandler(ScopesConfigFile_Updated);
        }

        private void GridView_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
        }
        private void ComboBox_DropDown(object sender, EventArgs e)
        {}

        private void ScopesConfigFile_Updated(object sender, TextArgs args)
        {
            LoadScopes();
        }

        private void LoadScopes()
        {
            // Refills the filter with "<All Programs>" followed by each top-level entry of the
            // scopes archive. Names containing a dot are left out, so "Game1" is listed and
            // "Game1.cfg" is not.
            toolStripComboBoxScopeFilter.Items.Clear();
            toolStripComboBoxScopeFilter.Items.Add("<All Programs>");

            string[] directories = Configuration.ScopesConfigFile.GetDirectory("");
            foreach (string directory in directories)
            {
                if (!directory.Contains("."))
                {
                    toolStripComboBoxScopeFilter.Items.Add(directory);
                }
            }

            // After Clear the index is -1, so selecting 0 changes it and runs
            // toolStripComboBoxScopeFilter_SelectedIndexChanged, which resets the filter to all
            // programs.
            toolStripComboBoxScopeFilter.SelectedIndex = 0;
        }

        private void GridView_RowsDeleted(object sender, EventArgs e)
        {
            // Removing rows moves the current cell, so the property grid is rebuilt for whichever
            // row is now current.
            InitializePropertiesForCurrentRow();
        }

        public void StartMacroScripts()
        {
            // Starts the environment of the shared studio form.
            remappingScripts.StudioForm.StartEnvironment();
        }

        /// <summary>
        /// Fix focus issue after user closes dropdown list of scope filters in toolStrip.
        /// </summary>
        private void ComboBox_DropDownClosed(object sender, EventArgs e)
        {
            this.dataViewMappings.Focus();
        }


        /// <summary>
        /// Add event handlers to enable the datagridview to handle cell edit modes.
        /// </summary>
        private void InitializeCellEditingEventHandlers()
        {
            // Together these handlers keep a row consistent while it is edited. Defaults are
            // filled in when a value changes, a To edit is sent to From while From is empty, a
            // duplicate From is refused, and a completed row is saved.
            this.GridView.CellValueChanged += new DataGridViewCellEventHandler(GridView_CellValueChanged);
            this.GridView.CellBeginEdit += new DataGridViewCellCancelEventHandler(GridView_CellBeginEdit);
            this.GridView.CellValidating += new DataGridViewCellValidatingEventHandler(GridView_CellValidating);
            this.GridView.RowEditCompleted += new DataGridViewRowEventHandler(GridView_NewRowEditCompleted);
            this.GridView.RowEditUnfinished += new DataGridViewRowEventHandler(GridView_NewRowEditUnfinished);

            // GridView_DeleteRow finds the row through the current cell, so it relies on the row
            // still being in the grid when this event is raised.
            this.GridView.RowDeleting += new CancelEventHandler(GridView_DeleteRow);
        }

        private void GridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // When a "from" input is specified, default the "to" input to "Nothing" if not already set
            if (e.ColumnIndex == 2 && GridView[e.ColumnIndex, e.RowIndex].Value != null)
            {
                // This handler also runs for values set in code, such as those in ShowCaptureForm
                // and UpdateType, so captured inputs get the same defaults. Example: setting From
                // to "Keyboard [A]" on a fresh row sets To to "Nothing". That change runs this
                // handler again for column 3, which sets Type to "Digital".
                if (GridView[3, e.RowIndex].Value == null || GridView[3, e.RowIndex].Value.Equals(""))
                {
                    GridView[3, e.RowIndex].Value = "Nothing";
                }
            }

            // When either input is specified, change type to "Digital" if not already set
            if (e.ColumnIndex == 2 || e.ColumnIndex == 3)
            {
                if (GridView[1, e.RowIndex].Value == null)
                {
                    GridView[1, e.RowIndex].Value = "Digital";
                }
            }

            // Switching to a script remapping, offer to erase previously attached scripts
            if (e.ColumnIndex == 3
                && GridView[3, e.RowIndex].Value != null
                && GridView[3, e.RowIndex].Value.Equals("Script"))
            {
                // Defaults to No. When the sheet holds no old script text, no question is asked
                // and the row is saved with its sheet unchanged.
                DialogResult importDialogResult = System.Windows.Forms.DialogResult.No;

                // The cast expects the sheet stored for the row to be either a
                // RemappingPropertySheet or null.
                RemappingPropertySheet propertySheet = (RemappingPropertySheet)dataViewMappings.GetPropertyDataSheet(GridView.Rows[e.RowIndex]);
                if (propertySheet != null && propertySheet.ScriptText != null && !propertySheet.ScriptText.Equals(""))
                {
                    importDialogResult = MessageBox.Show("You have scripts attached to this macro from when this macro was previously set to a script remapping."
                        + " If you change  this macro back to a script remapping, these events will be enabled again."
                        + " Would you like to delete the old scripts?",
                        "Load Scripts",
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Exclamation,
                        MessageBoxDefaultButton.Button1);
                }

                // Erase script text
                if (importDialogResult == System.Windows.Forms.DialogResult.Yes)
                {
                    // Yes saves the row with empty script text, which also clears the text held in
                    // the sheet.
                    this.SaveRow(GridView.Rows[e.RowIndex], true);
                }
                else
                {
                    this.SaveRow(GridView.Rows[e.RowIndex], false);
                }

                // The rebuild adds the script entries to the property grid, because To now starts
                // with "Script".
                InitializePropertiesForCurrentRow();
                return;
            }

            InitializePropertiesForCurrentRow();
        }

        private void GridView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            // Before an editor opens, this sets which devices the device tree editor lists. From
            // allows both analog and digital devices. To lists analog devices only for an "Analog"
            // row, lists digital devices otherwise, and always hides game controller devices.
            bool isAnalog = false;

            // Determine if this column should allow this type of edit
            string value = ((string)GridView.Rows[e.RowIndex].Cells[1].Value);
            if (value != null && value.Equals("Analog"))
            {
                isAnalog = true;
            }

            bool isNotFromController = false;

            // If the "Remapping to" column is being edited
            if (e.ColumnIndex == 3)
            {
                // Edit the "from" input first if it is not specified yet
                if (GridView[2, e.RowIndex].Value == null)
                {
                    // A To edit with no From yet is cancelled. After a short queued delay, the
                    // From cell of the current row is edited instead, so the switch happens
                    // outside this event.
                    e.Cancel = true;
                    TimerForm.QueueCallback(10, new DelayExpiredCallback(EditCurrentRowFromField));
                    return;
                }
                else
                {
                    isNotFromController = true;
                }
            }


            // Example: editing To on an "Analog" row lists only analog devices. On a "Digital" or
            // untyped row it lists only digital ones.
            GridView.UseAnalogDevices = (e.ColumnIndex == 2) ? true : isAnalog;
            GridView.UseDigitalDevices = (e.ColumnIndex == 2 || (e.ColumnIndex == 3 && !isAnalog));
            GridView.HideGameControllerDevices = isNotFromController;
        }

        private void EditCurrentRowFromField()
        {
            // Uses CurrentRow, which is the row whose To edit was cancelled, provided the
            // selection has not moved during the delay.
            GridView.CurrentCell = GridView[2, GridView.CurrentRow.Index];
            GridView.BeginEdit(true);
        }


        private void GridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            // Refuses a From value that is already in another row's From cell. The editor text
            // turns red and validation is cancelled, which keeps the user in the cell. Any
            // accepted value puts the text color back.
            if (e.ColumnIndex == 2 && GridView.EditingControl != null)
            {
                for (int i = 0; i < GridView.Rows.Count; ++i)
                {
                    DataGridViewCell cell = GridView.Rows[i].Cells[2];
                    // The row being edited is skipped, so keeping its own value passes.
                    if (cell.RowIndex != e.RowIndex)
                    {
                        string value = (string)cell.Value;
                        // FormattedValue is the editor's text, and it is compared with the stored
                        // string of the other row.
                        if (e.FormattedValue.Equals(value))
                        {
                            GridView.EditingControl.ForeColor = Color.FromArgb(255, 0, 0);
                            e.Cancel = true;
                            return;
                        }
                    }
                }
                GridView.EditingControl.ForeColor = Color.FromKnownColor(KnownColor.ControlText);
            }
        }

        private void GridView_NewRowEditUnfinished(object sender, DataGridViewRowEventArgs e)
        {
        }


        private void GridView_NewRowEditCompleted(object sender, DataGridViewRowEventArgs e)
        {
            // Script rows are not saved here. GridView_CellValueChanged saves them when To becomes
            // "Script", after the question about old script text.
            object value = e.Row.Cells[3].Value;
            if (value != null && value is String && ((String)value).Equals("Script"))
            {
                return;
            }

            // Every other completed row is written to the archive.
            this.SaveRow(e.Row);
        }
        private void GridView_DeleteRow(object sender, CancelEventArgs e)
        {
            // Removes the archive entry of the current row, named the same way as in SaveRow.
            // Example: "Keyboard [Ctrl-A]" becomes "Keyboard.Ctrl-A". A row with no From has no
            // entry name, so nothing is deleted.
            DataGridViewRow selectedRow = GridView.Rows[GridView.CurrentCell.RowIndex];
            string fromInput = (string)selectedRow.Cells[2].Value;
            if (fromInput != null)
            {
                string deviceInputName = fromInput.Replace(" ", ".").Replace("]", "").Replace("[", "");
                SerialObjectArchive remappingsDirectory = Configuration.RemappingConfigFile;
                remappingsDirectory.DeleteObject(deviceInputName);
            }
        }


        private void PropertyGrid_PropertyValueChanged(Object s, PropertyValueChangedEventArgs e)
        {
            // Copies the changed property value into the current row's sheet, chosen by the
            // property label, and then saves the row, so the archive follows every property edit.
            RemappingPropertySheet propertySheet = this.GetCurrentPropertySheet();

            if (e.ChangedItem.Label.Equals("Scope"))
            {
                String value = (String)e.ChangedItem.Value;

                // Picking "<Create a new program...>" asks ConfigPage for a new scope name. A null
                // or empty result leaves the sheet unchanged, and the rebuild puts the dropdown
                // back to the sheet's scope.
                if (value.Equals("<Create a new program...>"))
                {
                    string newScope = ApplicationContentPanel.ConfigPage.CreateNewScope();
                    if (newScope != null && !newScope.Equals(""))
                    {
                        propertySheet.Scope = newScope;
                        this.SaveRow(GridView.Rows[GridView.CurrentCell.RowIndex]);
                    }
                    InitializePropertiesForCurrentRow();
                    return;
                }
                else
                {
                    propertySheet.Scope = value;
                }
            }
            else if (e.ChangedItem.Label.Equals("Events"))
            {
                propertySheet.Events = (string)e.ChangedItem.Value;
            }
            else if (e.ChangedItem.Label.Equals("Diangle Events"))
            {
                // The choices are the strings "True" and "False", which Convert.ToBoolean parses.
                propertySheet.MatchDiangleEvents = System.Convert.ToBoolean((String)e.ChangedItem.Value);
            }
            this.SaveRow(GridView.Rows[GridView.CurrentCell.RowIndex]);
        }

        private void dataViewMappings_VisibleChanged(object sender, EventArgs e)
        {
            // The grid is rebuilt only when it becomes visible, so it shows the current row after
            // being hidden.
            if (dataViewMappings.Visible)
            {
                InitializePropertiesForCurrentRow();
            }
        }

        private void GridView_SelectionChanged(object sender, EventArgs e)
        {
            // With several rows selected, the From capture button is disabled. The To capture
            // button also needs a non-empty From on the current row, because ShowCaptureForm uses
            // From to pick which device kinds to offer.
            bool isMultiselect = GridView.SelectedRowCount > 1;
            // Enable/disable the capture buttons
            toolStripButtonCapture.Enabled = !isMultiselect;

            if (!isMultiselect && GridView.CurrentCell != null
                && GridView[2, GridView.CurrentCell.RowIndex].Value != null)
            {
                string currentValue = (String)GridView[2, GridView.CurrentCell.RowIndex].Value;
                toolStripButtonCapture2.Enabled = !currentValue.Equals("");
            }
            else
            {
                toolStripButtonCapture2.Enabled = false;
            }

            if (GridView.CurrentCell != null)
            {
                // Moving between cells of one row leaves the property grid as it is. A null
                // current cell falls through to the rebuild, which then clears the grid.
                if (previousRowIndex == GridView.CurrentCell.RowIndex)
                {
                    return;
                }
                previousRowIndex = GridView.CurrentCell.RowIndex;
            }
            InitializePropertiesForCurrentRow();
        }
        private void RemappingPanel_SizeChanged(object sender, EventArgs e)
        {
            UpdateSize();
        }

        public string EditScript(object value)
        {
            // Opens the shared studio on the selected script entry. It attaches the close handler
            // that hides the studio instead of closing it, and setting TopMost on and then off
            // brings the studio to the front. The empty string returned is the result the editor
            // gets back.
            remappingScripts.StudioForm.FormClosing += new FormClosingEventHandler(StudioForm_FormClosing);
            remappingScripts.StudioForm.TopMost = true;
            remappingScripts.StudioForm.TopMost = false;
            OpenCurrentRowScriptFile();
            return "";
        }


        private void StudioForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The close is always cancelled so the shared studio form stays alive. Only when
            // SaveOnExitPrompt returns false is the form hidden and this handler detached;
            // otherwise the studio stays open.
            e.Cancel = true;

            if (!remappingScripts.StudioForm.SaveOnExitPrompt())
            {
                remappingScripts.StudioForm.Visible = false;
                remappingScripts.StudioForm.FormClosing -= new FormClosingEventHandler(StudioForm_FormClosing);
            }
        }

        private void InitializePropertiesForCurrentRow()
        {

            // The grid is cleared when there is no current cell, when there are no rows, when the
            // current row is the trailing new row, or when the row has no From yet.
            if (GridView.CurrentCell == null
                || GridView.RowCount == 0
                || GridView.CurrentCell.RowIndex == GridView.RowCount - 1
                || GridView.Rows[GridView.CurrentCell.RowIndex].Cells[2].Value == null
                || GridView.Rows[GridView.CurrentCell.RowIndex].Cells[2].Value.Equals(""))
            {
                dataViewMappings.PropertyGrid.Items.Clear();
                dataViewMappings.PropertyGrid.Refresh();
                return;
            }

            // These calls must stay in this order. The scope step clears the grid and adds Scope
            // as item 0, the events step adds item 1 and the options step adds item 2, and each
            // sets Choices by those fixed indexes. Scripts are appended last.
            InitializeScopeDropdown();
            InitializeEvents();
            InitializeOptions();
            InitializeScripts();

            // Set after all items exist, so the splitter fits the full list.
            dataViewMappings.SetVerticalPropertySplitter();
            dataViewMappings.PropertyGrid.Refresh();
        }

        private void InitializeScripts()
        {
            DataGridViewRow row = GridView.Rows[GridView.CurrentCell.RowIndex];
            // Script entries are added only when To starts with "Script".
            if (row == null || row.Cells[3].Value == null || !((string)row.Cells[3].Value).StartsWith("Script"))
            {
                return;
            }

            RemappingPropertySheet propertySheet = this.GetCurrentPropertySheet();
            // Each of the six entries is appended in the Script category with a MyEditor that
            // calls back into this panel. Count - 1 always points at the item just added, whether
            // or not the Diangle Events item exists.
            dataViewMappings.PropertyGrid.Items.Add("Functions", ""
                , false, "Script", "This is a section to write LUA functions for this macro.", true);

            dataViewMappings.PropertyGrid.Items[dataViewMappings.PropertyGrid.Items.Count - 1].CustomEditor = new MyEditor(this);

            dataViewMappings.PropertyGrid.Items.Add("OnDisable", ""
                , false, "Script", "An event that occurs when a macro is enabled; if a macro is not in program, then it is not enabled", true);
            dataViewMappings.PropertyGrid.Items[dataViewMappings.PropertyGrid.Items.Count - 1].CustomEditor = new MyEditor(this);

            dataViewMappings.PropertyGrid.Items.Add("OnEnable", ""
                , false, "Script", "An event that occurs when a mscro is disabled; if a macro is not in program, then it is not enabled.", true);
            dataViewMappings.PropertyGrid.Items[dataViewMappings.PropertyGrid.Items.Count - 1].CustomEditor = new MyEditor(this);

            dataViewMappings.PropertyGrid.Items.Add("OnExecute", ""
                , false, "Script", "An event that occurs when this macro's hotkey is pressed and/or released.", true);
            dataViewMappings.PropertyGrid.Items[dataViewMappings.PropertyGrid.Items.Count - 1].CustomEditor = new MyEditor(this);

            dataViewMappings.PropertyGrid.Items.Add("OnLoad", ""
                , false, "Script", "An event that occurs when this macro is loaded; when the program starts.", true);
            dataViewMappings.PropertyGrid.Items[dataViewMappings.PropertyGrid.Items.Count - 1].CustomEditor = new MyEditor(this);

            dataViewMappings.PropertyGrid.Items.Add("OnUnload", ""
                , false, "Script", "An event that occurs when this macro is unloaded; when the program exits or this macro is deleted.", true);
            dataViewMappings.PropertyGrid.Items[dataViewMappings.PropertyGrid.Items.Count - 1].CustomEditor = new MyEditor(this);
        }

        /// <summary>
        /// Initializes the scope name dropdown.
        /// Sets default value from the propety sheet if set.
        /// Selects from existing scope programs if available.
        /// </summary>
        private void InitializeScopeDropdown()
        {
            RemappingPropertySheet propertySheet = this.GetCurrentPropertySheet();
            String selected = propertySheet.Scope;


            String[] directories = Configuration.ScopesConfigFile.GetDirectory("");
            // "<All Programs>" stays first and "<Create a new program...>" stays last, and each
            // scope name is inserted just before the last entry. Example with scopes Game1 and
            // Game2: the list grows from [All, Create] to [All, Game1, Create] and then to [All,
            // Game1, Game2, Create].
            String[] choices = new String[] { "<All Programs>", "<Create a new program...>" };

            foreach (String directory in directories)
            {
                if (!directory.Contains("."))
                {
                    String[] old = choices;
                    choices = new string[old.Length + 1];
                    // Copies all but the old last entry, writes the new name into that slot, and
                    // moves the old last entry to the new end.
                    for (int j = 0; j < old.Length - 1; ++j)
                        choices[j] = old[j];
                    choices[old.Length - 1] = directory;
                    choices[old.Length] = old[old.Length - 1];
                }
            }


            // A sheet with no scope shows "<All Programs>", but the sheet itself is not changed
            // here.
            if (selected == null)
            {
                selected = choices[0];
            }

            // This Clear is what empties the grid on every rebuild, so this method must run before
            // the other Initialize steps.
            dataViewMappings.PropertyGrid.Items.Clear();
            dataViewMappings.PropertyGrid.Items.Add("Scope", selected, false, "Scope", "The name of the program to use with this macro", true);
            dataViewMappings.PropertyGrid.Items[0].Choices = new CustomChoices(choices, false);
        }

        private void InitializeEvents()
        {
            DataGridViewRow currentRow = GridView.Rows[GridView.CurrentCell.RowIndex];
            RemappingPropertySheet propertySheet = this.GetCurrentPropertySheet();

            // Shows the Events entry with choices that suit the row type. A stored value that
            // belongs to the other type is corrected and written back to the sheet.
            string selected = propertySheet.Events;
            String[] choices = new String[] { "Down and Up", "Down", "Up" };
            String[] diangleChoices = new String[] { "Normal", "Reversed" };

            if (currentRow.Cells[1].Value is string)
            {
                string value = (string)currentRow.Cells[1].Value;

                if (value.Contains("Analog"))
                {
                    // Analog rows use "Normal" or "Reversed". Example: a blank value first becomes
                    // "Down and Up", which is not an analog choice, so it ends as "Normal" and is
                    // stored.
                    if (selected == null || selected.Equals(""))
                    {
                        selected = choices[0];
                    }

                    if (!selected.Equals("Normal") && !selected.Equals("Reversed"))
                    {
                        selected = "Normal";
                        propertySheet.Events = "Normal";
                    }

                    dataViewMappings.PropertyGrid.Items.Add("Events", selected, false, "Scope", "Specify how this this input remapping will handle events.", true);
                    // Index 1 relies on Scope having just been added as item 0.
                    dataViewMappings.PropertyGrid.Items[1].Choices = new CustomChoices(diangleChoices, false);
                    return;
                }
            }

            // else

            if (selected == null || selected.Equals(""))
            {
                selected = choices[0];
            }

            // A digital row that still holds an analog value is reset to "Down and Up" and stored.
            if (selected.Equals("Normal") || selected.Equals("Reversed"))
            {
                selected = "Down and Up";
                propertySheet.Events = "Down and Up";
            }

            dataViewMappings.PropertyGrid.Items.Add("Events", selected, false, "Scope", "Specify which events this input remapping will handle.", true);
            dataViewMappings.PropertyGrid.Items[1].Choices = new CustomChoices(choices, false);
        }

        private void InitializeOptions()
        {
            // Adds Diangle Events as item 2 only for a plain POV direction. Example: "Controller
            // [POV Up]" gets it, while "Controller [POV UpRight]" and "Keyboard [A]" do not. A
            // From value that is neither a string nor null still gets it.
            RemappingPropertySheet propertySheet = this.GetCurrentPropertySheet();
            String[] choices = new String[] { "True", "False" };

            DataGridViewRow currentRow = GridView.Rows[GridView.CurrentCell.RowIndex];
            if (currentRow.Cells[2].Value is string)
            {
                string value = (string)currentRow.Cells[2].Value;
                // Only plain up, down, left or right POV inputs have diangle options
                if (!value.Contains("[POV") || value.Contains("UpRight") || value.Contains("UpLeft")
                    || value.Contains("DownRight") || value.Contains("DownLeft"))
                {
                    return;
                }
            }
            else if (currentRow.Cells[2].Value == null)
            {
                // not input mapped yet.
                return;
            }

            // Shows the stored flag as "True" or "False", the same strings
            // PropertyGrid_PropertyValueChanged parses back.
            dataViewMappings.PropertyGrid.Items.Add("Diangle Events", propertySheet.MatchDiangleEvents ? choices[0] : choices[1]
                , false, "Options"
                , "When specifing up, down, left, or right; if enabled this macro will trigger for diangle events as well",
                true);
            dataViewMappings.PropertyGrid.Items[2].Choices = new CustomChoices(choices, false);
        }



        /// <summary>
        /// Load remappings from cfg file, store "from" and "to"
        /// customdevices.
        /// </summary>
        public void LoadRemappings()
        {
            // The grid is cleared first, so it holds only what the archive holds afterwards. Rows
            // held in filteredRows are not touched here.
            GridView.Rows.Clear();

            // purge invalid remappings that remain from a previous downloaded or beta tested profile.
            MacroManager.PurgeBadInputRemappings();

            // Each entry name in the archive root is read as one InputRemapping.
            string[] directoryContents = Configuration.RemappingConfigFile.GetDirectory("");

            foreach (string file in directoryContents)
            {
                // Each entry is loaded in its own try, so a failing entry only shows its message
                // and the loop goes on to the next one.
                try
                {
                    InputRemapping inputRemapping = (InputRemapping)Configuration.RemappingConfigFile.GetDeserializedObject(file);

                    if (inputRemapping != null)
                    {
                        // Builds the display text in the "Device [Input]" form that SaveRow splits
                        // again. Example: device Keyboard with input A gives "Keyboard [A]".
                        String FromInput = inputRemapping.FromDevice + " [" + inputRemapping.FromInput + "]";
                        String ToInput = inputRemapping.ToDevice + " [" + inputRemapping.ToInput + "]";
                        String Type = inputRemapping.IsAnalog ? "Analog" : "Digital";


                        // Script and Nothing targets carry no input, so their brackets are
                        // removed. Example: "Nothing []" becomes "Nothing " with a trailing space,
                        // which still passes the StartsWith checks used elsewhere.
                        if (ToInput.StartsWith("Script") || ToInput.StartsWith("Nothing"))
                        {
                            ToInput = ToInput.Replace("[", "").Replace("]", "");
                        }

                        AddMappingLine(inputRemapping.IsEnabled, Type, FromInput, ToInput);

                        // The sheet is rebuilt from the saved properties. ScriptText falls back to
                        // empty if reading it throws. A failure on any other key goes to the outer
                        // catch after the row has already been added, so that row has no sheet.
                        RemappingPropertySheet propertySheet = new RemappingPropertySheet();
                        propertySheet.Scope = inputRemapping.Properties["ScopeName"];
                        propertySheet.Events = inputRemapping.Properties["Events"];

                        try
                        {
                            propertySheet.ScriptText = inputRemapping.Properties["ScriptText"];
                        }
                        catch (Exception)
                        {
                            propertySheet.ScriptText = "";
                        }
                        propertySheet.MatchDiangleEvents = System.Convert.ToBoolean(inputRemapping.Properties["MatchDiangleEvents"]);

                        // RowCount - 2 is the row just added, because the trailing new row stays
                        // last.
                        dataViewMappings.SetPropertyDataSheet(GridView.Rows[GridView.RowCount - 2], propertySheet);
                    }
                }
                catch (Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show(ApplicationForm.Singleton, ex.Message + Environment.NewLine + ex.StackTrace, "Exception");
                }

            }
            // Sorted by From ascending. SaveRow re-sorts only while the From header shows an
            // ascending glyph.
            GridView.Sort(GridView.Columns[2], ListSortDirection.Ascending);
        }

        void dataSheet_AttributeChanged(object sender, TextArgs args)
        {
        }

        public void SaveRow(DataGridViewRow row)
        {
            // Saves without erasing script text.
            SaveRow(row, false);
        }

        public void SaveRow(DataGridViewRow row, bool eraseScriptText)
        {
            // Writes one row to the archive under a name built from its From text. Type, From and
            // To must all be strings. The sheet supplies the scope, events, script text and
            // diangle flag, which are stored as string options next to the parsed devices.
            String originalName = "";

            object[] originalObjects = GridView.OriginalObjects;
            if (originalObjects != null && originalObjects.Length > 1)
            {
                // Item 2 of GridView.OriginalObjects is taken as the earlier From text. When it
                // gives a different entry name, the old entry is renamed first, so this save
                // overwrites it instead of leaving it behind.
                originalName = (string)originalObjects[2];
            }

            DataGridViewCell cell = row.Cells[0];

            bool isEnabled = (cell != null && cell.Value != null) ? (bool)cell.Value : false;
            string fromType = (string)row.Cells[1].Value;
            string fromInput = (string)row.Cells[2].Value;
            string toInput = (string)row.Cells[3].Value;

            SerialObjectArchive remappingsDirectory = Configuration.RemappingConfigFile;

            // Example: "Keyboard [Shift-A]" becomes the entry name "Keyboard.Shift-A".
            string fileName = fromInput.Replace(" ", ".").Replace("]", "").Replace("[", "");

            if (originalName != null && !originalName.Equals(""))
            {
                string originalFile = originalName.Replace(" ", ".").Replace("]", "").Replace("[", "");
                if (!fileName.Equals(originalFile))
                {
                    remappingsDirectory.RenameFile(originalFile, fileName);
                }
            }

            bool isAnalog = fromType.Equals("Analog");

            string deviceFrom = "";
            string deviceInputFrom = "";
            string deviceTo = "";
            string deviceInputTo = "";

            string s = fromInput;
            // Splitting on '[' separates device from input. Example: "Keyboard [Shift-A]" gives
            // device "Keyboard" and input "Shift-A". "Nothing" has no bracket, so it gives device
            // "Nothing" and an empty input.
            string[] tokens = s.Split('[');

            deviceFrom = tokens[0].Replace(" ", "");
            if (tokens.Length > 1)
            {
                deviceInputFrom = tokens[1].Replace("]", "");
            }

            deviceTo = "";
            deviceInputTo = "";
            string x = toInput;
            string[] yokens = x.Split('[');

            deviceTo = yokens[0].Replace(" ", "");
            if (yokens.Length > 1)
            {
                deviceInputTo = yokens[1].Replace("]", "");
            }

            // Normally every row already has a sheet; one is created here only when it is missing,
            // and that case is logged.
            RemappingPropertySheet propertySheet = (RemappingPropertySheet)dataViewMappings.GetPropertyDataSheet(row);
            if (propertySheet == null)
            {
                Logger.WriteToLog("default.log", "Creating a new data sheet in SaveRow!");
                propertySheet = new RemappingPropertySheet();
                dataViewMappings.SetPropertyDataSheet(row, propertySheet);
            }

            // Script text is erased on request, or taken from the studio when the studio is
            // editing this very row. Otherwise it is left as the sheet holds it.
            if (eraseScriptText)
            {
                propertySheet.ScriptText = "";
            }
            else if (remappingScripts.StudioForm.RowBeingModified == row)
            {
                // pull from the studio form
                propertySheet.ScriptText = remappingScripts.StudioForm.GetScriptText(fileName);
            }

            Dictionary<string, string> optionsList = new Dictionary<string, string>();
            optionsList.Add("ScopeName", propertySheet.Scope);
            optionsList.Add("Events", propertySheet.Events);
            optionsList.Add("ScriptText", propertySheet.ScriptText);
            optionsList.Add("MatchDiangleEvents", propertySheet.MatchDiangleEvents ? "True" : "False");

            // Get the existing name parameter
            string startToken = "--@StartFooter";

            // When the script has a footer, the name after the token, up to " =", is replaced by
            // the entry name with dots, spaces and brackets removed. The environment's global of
            // the old name is renamed too. Example: a row now saved as "Keyboard.B" turns
            // "KeyboardA = ..." into "KeyboardB = ...".
            if (propertySheet.ScriptText.Contains(startToken))
            {
                String newName = fileName.Replace(".", "").Replace(" ", "").Replace("]", "").Replace("[", "");
                int startIndex = propertySheet.ScriptText.IndexOf(startToken);
                // The +1 also skips the one character that follows the token.
                int prefixEnd = startIndex + startToken.Length + 1;
                string prefixToken = propertySheet.ScriptText.Substring(0, prefixEnd);
                string suffixToken = propertySheet.ScriptText.Substring(prefixEnd);

                string oldToken = suffixToken.Substring(0, suffixToken.IndexOf(" ="));
                suffixToken = suffixToken.Substring(oldToken.Length);

                if (!oldToken.Equals(newName))
                {
                    propertySheet.ScriptText = prefixToken + newName + suffixToken;
                }
                remappingScripts.RenameGlobalScriptVariable(oldToken, newName);
            }

            // The stored values match what LoadRemappings reads back: devices without spaces,
            // inputs without brackets, and the four option strings.
            remappingsDirectory.SaveSerializedObject(fileName, new InputRemapping(deviceFrom, deviceInputFrom, deviceTo, deviceInputTo, isAnalog, isEnabled, optionsList));

            // Re-sorts only while the From column is sorted ascending, so a saved row moves to its
            // place under the current sort.
            if (GridView.Columns[2].HeaderCell.SortGlyphDirection == SortOrder.Ascending)
            {
                GridView.Sort(((DataGridViewPanel)dataViewMappings).GridView.Columns[2], ListSortDirection.Ascending);
            }
        }

        public string CurrentMacroFilename
        {
            get
            {
                // Gives the current row's archive entry name, built the same way as in SaveRow.
                // Returns null when there is no current cell or no From.
                if (GridView.CurrentCell == null || GridView.Rows[GridView.CurrentCell.RowIndex].Cells[2].Value == null)
                {
                    return null;
                }

                string fromInput = (string)GridView.Rows[GridView.CurrentCell.RowIndex].Cells[2].Value;
                return fromInput.Replace(" ", ".").Replace("]", "").Replace("[", "");
            }
        }

        private void AddMappingLine(bool isEnabled, string type, string from, string to)
        {
            // Values go in column order: Enabled, Type, From, To.
            object[] row = new object[] { isEnabled, type, from, to };
            GridView.Rows.Add(row);
        }

        public RemappingPropertySheet GetCurrentPropertySheet()
        {
            // Returns the current row's sheet, creating and attaching an empty one if the row has
            // none, so callers can assign to it directly. Needs a current cell.
            RemappingPropertySheet propertySheet = (RemappingPropertySheet)dataViewMappings.GetPropertyDataSheet(GridView.Rows[GridView.CurrentCell.RowIndex]);
            if (propertySheet == null)
            {
                propertySheet = new RemappingPropertySheet();
                dataViewMappings.SetPropertyDataSheet(GridView.Rows[GridView.CurrentCell.RowIndex], propertySheet);
            }
            return propertySheet;
        }

        public object GetPropertyDataSheet(DataGridViewRow row)
        {
            return dataViewMappings.GetPropertyDataSheet(row);
        }

        public void SetPropertyDataSheet(DataGridViewRow row, object value)
        {
            dataViewMappings.SetPropertyDataSheet(row, value);
        }

        private void UpdateSize()
        {
            // Fills the panel below the tool strip. Example: at 654 by 345 with a 25 pixel strip,
            // the grid is placed at y 25 with a size of 654 by 320.
            dataViewMappings.Location = new Point(0, toolStrip.Height);
            dataViewMappings.Size = new Size(Width, Height - toolStrip.Height);
        }

        [Browsable(false)]
        public int Count
        {
            // Leaves out the trailing new row, so a grid holding only that row gives 0.
            get { return dataViewMappings.RowCount - 1; }
        }
        [Browsable(false)]
        public DataGridViewEx GridView
        {
            // All row and cell access in this class goes through this inner grid.
            get { return ((DataGridViewPanel)dataViewMappings).GridView; }
        }

        [Browsable(false)]
        public DataGridViewCell EditCell { get; private set; }

        /// <summary>
        /// Tested in GetModifierString as one more modifier bit, next to Shift, Control and Alt.
        /// </summary>
        private const Keys WindowsKeyModifier = (Keys)0x80000;

        private string GetModifierString(Keys key)
        {
            // Joins the held modifiers in the fixed order Shift, Ctrl, Alt, WinSys, separated by
            // "-". A trailing "-" is added when any is present, so the key name can follow
            // directly. Example: Ctrl with Shift gives "Shift-Ctrl-", and no modifiers give an
            // empty string.
            string keyString = "";
            if ((key & Keys.Shift) == Keys.Shift)
            {
                keyString += "Shift";
            }
            if ((key & Keys.Control) == Keys.Control)
            {
                if (!keyString.Equals(""))
                {
                    keyString += "-";
                }
                keyString += "Ctrl";
            }

            if ((key & Keys.Alt) == Keys.Alt)
            {
                if (!keyString.Equals(""))
                {
                    keyString += "-";
                }
                keyString += "Alt";
            }

            if ((key & WindowsKeyModifier) == WindowsKeyModifier)
            {
                if (!keyString.Equals(""))
                {
                    keyString += "-";
                }
                keyString += "WinSys";
            }


            if (!keyString.Equals(""))
            {
                keyString += "-";
            }
            return keyString;
        }

        /// <summary>
        /// Find if this input is already mapped to a macro to prevent duplicates
        /// </summary>
        private bool IsAlreadyMapped(DataGridViewCell currentCell, string value)
        {
            // Only From values are checked; any other column always returns false, so To values
            // may repeat across rows. The row that owns the cell is skipped, and rows hidden by
            // the filter are not in GridView.Rows.
            if (currentCell.ColumnIndex == 2)
            {
                DataGridViewRow row = GridView.Rows[currentCell.RowIndex];
                foreach (DataGridViewRow r in GridView.Rows)
                {
                    object o = r.Cells[currentCell.ColumnIndex].Value;
                    if (o != null && r != row && value.Equals(o))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Sets the type of the current row, clearing its "to" input when the type changes.
        /// </summary>
        /// <param name="toType"></param>
        /// <returns>return true if the type actually changed</returns>
        private bool UpdateType(string toType)
        {
            bool changed = false;
            DataGridViewRow row = GridView.Rows[GridView.CurrentCell.RowIndex];
            // A change of type clears To to an empty string and returns true. A row with no type
            // yet is not counted as changed. Example: going from "Digital" to "Analog" clears To
            // and returns true.
            if (row.Cells[1].Value != null && !row.Cells[1].Value.Equals(toType))
            {
                changed = true;
                row.Cells[3].Value = "";
            }

            row.Cells[1].Value = toType;
            return changed;
        }

        /// <summary>
        /// Captured text waiting to be written into the current cell when the next edit begins.
        /// Null means nothing is waiting.
        /// </summary>
        private Object queuedCurrentValue;

        /// <summary>
        /// Capture the "to" input for the selected macro.
        /// </summary>
        private void toolStripButtonCapture2_Click(Object sender, EventArgs e)
        {
            // Captures the To input.
            ShowCaptureForm(3);
        }

        private void toolStripButtonCapture_Click(Object sender, EventArgs e)
        {
            // Captures the From input.
            ShowCaptureForm(2);
        }

        /// <summary>
        /// Show the capture form and store the captured input in the given column
        /// of the selected macro.
        /// </summary>
        private void ShowCaptureForm(int index)
        {
            // index is the target column: 2 for From, 3 for To. Needs a current cell. An open edit
            // is ended first, so its value is committed before the current cell moves.
            this.queuedCurrentValue = null;
            if (GridView.IsCurrentCellInEditMode)
            {
                GridView.EndEdit();
            }

            // Add a new row for the user
            if (GridView.CurrentCell.RowIndex == GridView.RowCount - 1)
            {
                // On the trailing new row, a real row is added unchecked with no type, From or To,
                // and its target cell is made current.
                int rowIndex = GridView.Rows.Add(new object[] { false, null, null, null });
                GridView.CurrentCell = GridView.Rows[rowIndex].Cells[index];

            }
            else // Edit the currently selected row from the specified column
            {
                GridView.CurrentCell = GridView[index, GridView.CurrentCell.RowIndex];
            }


            // Which device kinds the capture form offers depends on the From value. Capturing From
            // allows every kind. Capturing To for an axis From such as "Controller [X Axis]"
            // allows only controller input, and capturing To for any other From allows only mouse
            // and keyboard.
            string mappingFrom = (string)GridView.Rows[GridView.CurrentCell.RowIndex].Cells[2].Value;
            bool isMappingFromAxis = index == 3 && mappingFrom != null && mappingFrom.Contains("Axis");
            bool isEditingMappingFrom = index == 2;
            bool allowMouseKeyboard = isEditingMappingFrom || !isMappingFromAxis;
            bool allowController = isEditingMappingFrom || isMappingFromAxis;

            CaptureForm captureForm = new CaptureForm(isEditingMappingFrom, allowController, allowMouseKeyboard);

            string value = "";
            captureForm.ShowDialog(this.TopLevelControl);
            if (captureForm.InputType == CaptureInputType.ControllerAnalog)
            {
                // An axis capture makes the row "Analog" and stores the axis direction as the
                // Events value. Unlike the other kinds, it is not checked for duplicates.
                value = "Controller [" + captureForm.AxisName + " Axis]";

                bool typeChanged = UpdateType("Analog");

                DataGridViewRow row = GridView.Rows[GridView.CurrentCell.RowIndex];
                RemappingPropertySheet propertySheet = (RemappingPropertySheet)dataViewMappings.GetPropertyDataSheet(row);
                if (propertySheet == null)
                {
                    propertySheet = new RemappingPropertySheet();
                    dataViewMappings.SetPropertyDataSheet(row, propertySheet);
                }
                propertySheet.Events = captureForm.IsReversedAnalog ? "Reversed" : "Normal";


                row.Cells[index].Value = value;

                // When the type changed while capturing From, the cleared To is set to "Nothing".
                if (typeChanged && index == 2)
                {
                    row.Cells[3].Value = "Nothing";
                }

                this.queuedCurrentValue = value;
                // The handler attached here writes the captured value when the next edit begins;
                // see GridView_CellBeginEditWait.
                GridView.CellBeginEdit += new DataGridViewCellCancelEventHandler(GridView_CellBeginEditWait);
            }
            else if (captureForm.InputType == CaptureInputType.Keyboard)
            {
                value = "Keyboard [";
                // Modifier text is added only when Ctrl, Alt or Shift is held, so a Windows key
                // alone adds none.
                if ((captureForm.Key & Keys.Control) == Keys.Control
                    || (captureForm.Key & Keys.Alt) == Keys.Alt
                    || (captureForm.Key & Keys.Shift) == Keys.Shift)
                {
                    value += GetModifierString(captureForm.Key);
                }

                // Masking with KeyCode drops the modifier bits and leaves the key, whose enum name
                // is used. Example: Ctrl+A gives "Keyboard [Ctrl-A]".
                Keys shiftMask = unchecked((Keys)(captureForm.Key & Keys.KeyCode));
                value += shiftMask + "]";
                // A From already used by another row is refused and the current cell goes back
                // into edit mode. The return skips the queued edit below.
                if (this.IsAlreadyMapped(GridView.CurrentCell, value))
                {
                    MessageBox.Show(ApplicationForm.Singleton, "That input is already mapped in another macro", "Invlid Input", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    GridView.BeginEdit(false);
                    return;
                }

                DataGridViewRow row = GridView.Rows[GridView.CurrentCell.RowIndex];
                bool typeChanged = UpdateType("Digital");
                row.Cells[index].Value = value;
                if (typeChanged && index == 2)
                {
                    row.Cells[3].Value = "Nothing";
                }
                this.queuedCurrentValue = value;
                GridView.CellBeginEdit += new DataGridViewCellCancelEventHandler(GridView_CellBeginEditWait);
            }
            else if (captureForm.InputType == CaptureInputType.MouseButton)
            {
                value = "Mouse [";
                // Held modifiers are written before the button name, as in "Mouse [Ctrl-Left
                // Button]". A button other than left, middle or right leaves only the modifiers.
                if (captureForm.Key != 0)
                {
                    value += GetModifierString(captureForm.Key);
                }

                if (captureForm.MouseButton == MouseButtons.Left)
                {
                    value += "Left Button";
                }
                else if (captureForm.MouseButton == MouseButtons.Middle)
                {
                    value += "Middle Button";
                }
                else if (captureForm.MouseButton == MouseButtons.Right)
                {
                    value += "Right Button";
                }
                value += "]";

                if (IsAlreadyMapped(GridView.CurrentCell, value))
                {
                    MessageBox.Show(ApplicationForm.Singleton, "That input is already mapped in another macro", "Invlid Input", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    GridView.BeginEdit(false);
                    return;
                }

                DataGridViewRow row = GridView.Rows[GridView.CurrentCell.RowIndex];
                bool typeChanged = UpdateType("Digital");
                row.Cells[index].Value = value;
                if (typeChanged && index == 2)
                {
                    row.Cells[3].Value = "Nothing";
                }
                this.queuedCurrentValue = value;
                GridView.CellBeginEdit += new DataGridViewCellCancelEventHandler(GridView_CellBeginEditWait);
            }
            else if (captureForm.InputType == CaptureInputType.ControllButton)
            {
                // The button index is shown one-based, so index 0 becomes "Controller [Button 1]".
                value = "Controller [Button " + (captureForm.ControllerButtonIndex + 1) + "]";
                if (IsAlreadyMapped(GridView.CurrentCell, value))
                {
                    MessageBox.Show(ApplicationForm.Singleton, "That input is already mapped in another macro", "Invlid Input", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    GridView.BeginEdit(false);
                    return;
                }

                DataGridViewRow row = GridView.Rows[GridView.CurrentCell.RowIndex];
                bool typeChanged = UpdateType("Digital");
                row.Cells[index].Value = value;
                if (typeChanged && index == 2)
                {
                    row.Cells[3].Value = "Nothing";
                }
                this.queuedCurrentValue = value;
                GridView.CellBeginEdit += new DataGridViewCellCancelEventHandler(GridView_CellBeginEditWait);
            }
            else if (captureForm.InputType == CaptureInputType.ControllerPov && GridView.CurrentCell.ColumnIndex == 2)
            {
                // POV input is taken only while the current cell is From. When captured for To,
                // value stays empty and the block below still queues it.
                value = "Controller [POV " + captureForm.PovValue + "]";
                if (IsAlreadyMapped(GridView.CurrentCell, value))
                {
                    MessageBox.Show(ApplicationForm.Singleton, "That input is already mapped to another macro", "Invlid Input", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    GridView.BeginEdit(false);
                    return;
                }
                DataGridViewRow row = GridView.Rows[GridView.CurrentCell.RowIndex];
                bool typeChanged = UpdateType("Digital");
                row.Cells[index].Value = value;
                if (typeChanged && index == 2)
                {
                    row.Cells[3].Value = "Nothing";
                }
                this.queuedCurrentValue = value;
                GridView.CellBeginEdit += new DataGridViewCellCancelEventHandler(GridView_CellBeginEditWait);
            }


            // Any capture data to process
            if (captureForm.InputType != CaptureInputType.None)
            {
                // Runs for any captured kind. If the current cell sits on the grid's new-row
                // index, a row is added first. The cell is then made current again and the value
                // queued.
                int rowIndex = GridView.CurrentCell.RowIndex;
                int colIndex = GridView.CurrentCell.ColumnIndex;
                if (rowIndex == GridView.NewRowIndex)
                {
                    GridView.Rows.Add();
                }
                GridView.CurrentCell = GridView[colIndex, rowIndex];
                this.queuedCurrentValue = value;
                GridView.CellBeginEdit += new DataGridViewCellCancelEventHandler(GridView_CellBeginEditWait);
            }

            if (this.queuedCurrentValue != null)
            {
                // BeginEdit raises CellBeginEdit, which applies the queued value. A cancelled
                // capture leaves the queue null, so no edit is started.
                GridView.BeginEdit(false);
            }
        }

        private void GridView_CellBeginEditWait(object sender, DataGridViewCellCancelEventArgs e)
        {
            // Writes the queued capture into the cell being edited. A callback with no delay then
            // detaches this handler, ends the edit, saves the row and rebuilds the property grid,
            // so EndEdit runs outside the BeginEdit call still in progress.
            GridView.CurrentCell.Value = this.queuedCurrentValue;
            
            TimerForm.QueueCallback(0, delegate { 
                GridView.CellBeginEdit -= new DataGridViewCellCancelEventHandler(GridView_CellBeginEditWait);
                GridView.EndEdit();

                this.SaveRow(GridView.Rows[GridView.CurrentCell.RowIndex]);
                InitializePropertiesForCurrentRow();
            });
        }

        private void toolStripButtonDelete_Click(object sender, EventArgs e)
        {
            // Delete the currently selected remapping line.
            GridView.DeleteSelectedRows();
        }

        private void toolStripComboBoxScopeFilter_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Reapplies the filter from scratch. Every hidden row is put back and re-sorted. Then,
            // unless "<All Programs>" is chosen, each row whose sheet scope differs from the
            // chosen name is removed and held in filteredRows.
            int index = toolStripComboBoxScopeFilter.SelectedIndex;
            String filterName = toolStripComboBoxScopeFilter.Items[index].ToString();

            // Clear the filters and just filter them again. Too much junk to keep a reference to
            // the previously filtered rows thus the math operations are just as expensive from a developer point of view.
            GridView.Rows.AddRange(filteredRows.ToArray());
            filteredRows.Clear();
            GridView.ReSort();

            if (!filterName.Equals("<All Programs>"))
            {
                // Walks backwards from RowCount - 2, which skips the trailing new row and keeps
                // removals from shifting the rows still to visit. Every visible row must have a
                // sheet; otherwise an exception is thrown.
                for (int i = GridView.Rows.Count - 2; i >= 0; --i)
                {
                    RemappingPropertySheet propertySheet = ((RemappingPropertySheet)dataViewMappings.GetPropertyDataSheet(GridView.Rows[i]));
                    if (propertySheet == null)
                        throw new Exception("Datasheet missing");
                    if (!propertySheet.Scope.Equals(filterName))
                    {
                        DataGridViewRow row = GridView.Rows[i];
                        GridView.Rows.Remove(row);
                        filteredRows.Add(row);
                    }
                }

                GridView.ReSort();
            }

            if (GridView.RowCount > 0)
            {
                // Afterwards the first row becomes current and its properties are shown.
                GridView.CurrentCell = GridView[0, 0];
                InitializePropertiesForCurrentRow();
            }

        }

        public void OpenCurrentRowScriptFile()
        {
            // Maps the label selected in the property grid to a script index: OnDisable 1,
            // OnEnable 2, OnExecute 3, OnLoad 4, OnUnload 5. Anything else, including Functions or
            // no selection, gives 0.
            string selectedName = "";
            if(dataViewMappings.PropertyGrid.SelectedGridItem != null)
            { 
                selectedName = this.dataViewMappings.PropertyGrid.SelectedGridItem.Label;
            }
            
            LuaNetStudio studio = remappingScripts.StudioForm;
            int index = 0;
            if (selectedName.Equals("OnDisable"))
            {
                index = 1;
            }
            else if( selectedName.Equals("OnEnable") )
            {
                index = 2;
            }
            else if( selectedName.Equals("OnExecute") )
            {
                index = 3;
            }
            else if( selectedName.Equals("OnLoad") )
            {
                index = 4;
            }
            else if( selectedName.Equals("OnUnload") )
            {
                index = 5;
            }

            // The main form stays disabled while the studio is open. Any focus or activation of
            // the main form brings the studio back to the front, and studio_FormClosing removes
            // these handlers and enables the main form again.
            ApplicationForm.Singleton.Enabled = false;
            ApplicationForm.Singleton.GotFocus += new EventHandler(Singleton_GotFocus);
            ApplicationForm.Singleton.Activated += new EventHandler(Singleton_Activated);

            studio.FormClosing += new FormClosingEventHandler(studio_FormClosing);

            studio.Show();
            studio.SelectedScriptIndex = index;
            studio.EditorMode = EditorModeType.ScriptEditMode;
            // Setting TopMost and then clearing it raises the studio above other windows without
            // keeping it pinned. It stays pinned only when the main form is itself top-most.
            studio.TopMost = true;
            if(!ApplicationForm.Singleton.TopMost)
                studio.TopMost = false;
        }

        void Singleton_Activated(object sender, EventArgs e)
        {
            // Same steps as Singleton_GotFocus, run on activation of the main form.
            LuaNetStudio studio = remappingScripts.StudioForm;
            Win32.ForceSetForegroundWindow(studio.Handle);
            studio.Show();
            studio.TopMost = true;
            if (!ApplicationForm.Singleton.TopMost)
                studio.TopMost = false;
        }

        void Singleton_GotFocus(object sender, EventArgs e)
        {
            LuaNetStudio studio = remappingScripts.StudioForm;
            Win32.ForceSetForegroundWindow(studio.Handle);
            studio.Show();
            studio.TopMost = true;
            if (!ApplicationForm.Singleton.TopMost)
                studio.TopMost = false;
        }

        void studio_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Undoes what OpenCurrentRowScriptFile set up, detaches itself, and gives the
            // foreground back to the main form.
            LuaNetStudio studio = remappingScripts.StudioForm;
            ApplicationForm.Singleton.GotFocus -= new EventHandler(Singleton_GotFocus);
            ApplicationForm.Singleton.Activated -= new EventHandler(Singleton_Activated);

            studio.FormClosing -= new FormClosingEventHandler(studio_FormClosing);
            ApplicationForm.Singleton.Enabled = true;
            Win32.ForceSetForegroundWindow(ApplicationForm.Singleton.Handle);
        }

    }
}
