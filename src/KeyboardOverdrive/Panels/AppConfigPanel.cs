/*
 * A settings panel: most checkboxes write straight through to Configuration and the main form, a
 * hotkey box sets the text-capture key, and a mouse-speed box is held to 40..200.
 * Start-with-Windows and run-elevated changes are held back until Apply, which may launch an
 * elevated copy of the program or restart it. Scopes and programs share one flat directory in the
 * scopes archive: an entry without a period is a scope, and "scope.program" is a program inside
 * it. After construction, LoadProgramConfiguration fills the controls, attaches two handlers and
 * lists the scopes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using KeyboardOverdrive.Common.Config;
using KeyboardOverdrive.Classes;
using KeyboardOverdrive.Forms;
using KeyboardOverdrive.Macros.Serialized;

namespace KeyboardOverdrive.Panels
{
	public class AppConfigPanel : System.Windows.Forms.UserControl
	{
        /// <summary>
        /// The getter clamps the stored value into 40..200 and writes the clamped value back, while
        /// the setter stores anything. Reads are therefore always in range: after setting 250, the
        /// getter returns 200 and the field holds 200.
        /// </summary>
        public static int MaxDisplacement
        {
            get
            {
                if (maxDisplacement < 40)
                    maxDisplacement = 40;

                if (maxDisplacement > 200)
                    maxDisplacement = 200;

                return maxDisplacement;
            }
            set
            {
                maxDisplacement = value;
            }
        }

        IniConfigFile appConfigFile;
        bool origStartWithWindows;
        /// <summary>
        /// Starts at 75 and stays there until LoadProgramConfiguration or ValidateMouseSpeed
        /// assigns MaxDisplacement.
        /// </summary>
        static int maxDisplacement = 75;
        private System.Windows.Forms.CheckBox checkBoxCheckForUpdates;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox checkBoxShowInTaskbar;
        private System.Windows.Forms.CheckBox checkBoxHideOnMinimize;
        private System.Windows.Forms.CheckBox checkBoxPromptOnExit;
        private System.Windows.Forms.CheckBox checkBoxStartWithWindows;
        private System.Windows.Forms.CheckBox checkBoxSetOnTop;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button buttonCheckNow;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.Button buttonApply;
        private System.Windows.Forms.ListBox listBoxScopes;
        private System.Windows.Forms.ListBox listBoxPrograms;
        private System.Windows.Forms.Button buttonDeleteScope;
        private System.Windows.Forms.Button buttonAddScope;
        private System.Windows.Forms.Button buttonAddProgram;
        private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.Button buttonDeleteProgram;
        private System.Windows.Forms.Button buttonRenameScope;
        private System.Windows.Forms.CheckBox checkBoxRunElevated;
        private KeyboardOverdrive.Controls.ComboTree comboTree1;
        private System.Windows.Forms.GroupBox groupBox6;
        private System.Windows.Forms.GroupBox groupBox7;
        private System.Windows.Forms.CheckBox checkBoxDisableStickyKeys;
        private System.Windows.Forms.Button buttonEditProgameListEntry;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Label label1;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// InitializeParent must follow InitializeComponent, because comboTree1 is created there.
        /// </summary>
        public AppConfigPanel()
        {
            InitializeComponent();
            comboTree1.InitializeParent(this);
        }

        #region Configuration Loader

	    // Called when config is loaded
		public void LoadProgramConfiguration() 
		{
			appConfigFile = Configuration.AppConfigFile;
            string textCaptureHotKey = Configuration.StringCaptureHotKey;
            // An empty stored hotkey falls back to "Ctrl-Alt-Z". That string goes through the same
            // TextChanged parser once the handler is attached.
            if (!textCaptureHotKey.Equals(""))
                comboTree1.Text = textCaptureHotKey;
            else
                comboTree1.Text = "Ctrl-Alt-Z";

			// Most options are stored as "Disable" flags, so their checkboxes show the negation.
			// Show-in-taskbar, sticky keys and run-elevated are stored as shown. Handlers attached
			// in InitializeComponent fire when an assignment here changes a box from unchecked, so
			// those values are written back and applied to the main form.
			checkBoxCheckForUpdates.Checked = !Configuration.DisableUpdateCheck;
			checkBoxHideOnMinimize.Checked = !Configuration.DisableHideOnMinimize;
			checkBoxPromptOnExit.Checked = !Configuration.DisablePromptOnExit;
			checkBoxSetOnTop.Checked = !Configuration.DisableShowOnTop;
			checkBoxShowInTaskbar.Checked = Configuration.DisableHideFromTaskbar;
			checkBoxDisableStickyKeys.Checked = Configuration.DisableStickyKeys;
			checkBoxRunElevated.Checked = Configuration.RunElevated;
            origStartWithWindows = Configuration.StartWithWindows;
			checkBoxStartWithWindows.Checked = origStartWithWindows;
			// These two handlers are attached only after the initial values are set, so loading
			// runs neither the Apply-state check nor the hotkey parser. A second call would
			// subscribe them again and append the scope list again.
			checkBoxStartWithWindows.CheckedChanged += new EventHandler(
				checkBoxStartWithWindows_CheckedChanged);
			comboTree1.TextChanged += new EventHandler(comboTree1_TextChanged);
            // The raw stored speed goes in, but the text box shows the clamped getter value. A
            // stored 300 displays as "200", and Configuration keeps 300 until ValidateMouseSpeed
            // runs.
            MaxDisplacement = Configuration.ControllerMouseSpeed;
            textBox1.Text = "" + MaxDisplacement;
            LoadScopes();
			UpdateScopeButtons();
		}
        #endregion

        /// <summary>
        /// Parses "Mod-Mod-Key": every part before the last is a modifier, with "Ctrl" mapped to
        /// the Keys name "Control", and the parts are ORed together. The last part is the key. For
        /// "Ctrl-Alt-Z", mod is Control|Alt and key is Z. A single part such as "F5" gives that key
        /// with no modifier. Enum.Parse throws on a name that is not a Keys member.
        /// </summary>
        void comboTree1_TextChanged(object sender, EventArgs e)
        {
            Keys key = Keys.None;
            Keys mod = Keys.None;
            if (comboTree1.Text.Equals(""))
                return;
            string[] split = comboTree1.Text.Split('-');
            if (split.Length == 1)
            {
                key = (Keys) Enum.Parse(typeof(Keys), split[0]);
            }
            else
            {
                for (int i = 0; i < split.Length - 1; i++)
                {
                    string str = split[i];
                    if (str.Equals("Ctrl"))
                        str = "Control";
                    Keys subkey = (Keys) Enum.Parse(typeof(Keys), str);
                    mod |= subkey;
                }
                key = (Keys) Enum.Parse(typeof(Keys), split[split.Length-1]);
            }
            // The main form gets the new key before the string is saved, so a parse exception
            // above leaves both the form and Configuration unchanged.
            ApplicationForm.Singleton.ChangeTextCaptureKey(key, mod);
            Configuration.StringCaptureHotKey = comboTree1.Text;
        }

		void LoadScopes()
		{
			string[] scopes = Configuration.ScopesConfigFile.GetDirectory("");
			foreach(string scope in scopes)
			{
				// Entries without a period are scopes; entries with one are "scope.program"
				// programs.
				if(!scope.Contains("."))
				{
					listBoxScopes.Items.Add(scope);
				}
			}
		}

        #region Scope Events
        // Used after scope is selected from scope list
		void LoadProgramsForSelectedScope()
		{
			// The program list is cleared before the null check, so losing the scope selection
			// empties it.
			string[] scopes = Configuration.ScopesConfigFile.GetDirectory("");
			listBoxPrograms.Items.Clear();
			string curScope = (string) listBoxScopes.SelectedItem;
			if(curScope == null)
				return;
			foreach(string scope in scopes)
			{
				if(scope.Contains("."))
				{
					// The split stops at the first period, so program names may contain periods:
					// "Games.app.exe" gives scope "Games" and program "app.exe".
					string[] parts = scope.Split(new char[] { '.' }, 2);
					if(parts[0].Equals(curScope))
					{
						listBoxPrograms.Items.Add(parts[1]);
					}
				}
			}
		}

        /// <summary>
        /// The scope buttons need a selected scope. Edit and remove need a selected program.
        /// </summary>
        void UpdateScopeButtons()
		{
			bool canSelect = true;
			bool canSelect2 = true;
			string scope = (string) listBoxScopes.SelectedItem;
			if(scope == null)
				canSelect = false;
			string program = (string) listBoxPrograms.SelectedItem;
			if(program == null)
				canSelect2 = false;
			buttonDeleteScope.Enabled = canSelect;
			buttonRenameScope.Enabled = canSelect;
			buttonAddProgram.Enabled = canSelect;
			buttonDeleteProgram.Enabled = canSelect2;
			buttonEditProgameListEntry.Enabled = canSelect2;
		}
        #endregion

        #region Quick Options Events

        void checkBoxShowInTaskbar_CheckedChanged(object sender, EventArgs e)
		{
			// The chained assignment gives both the main form and Configuration the checkbox
			// value.
			Configuration.DisableHideFromTaskbar = ApplicationForm.Singleton.ShowInTaskbar = checkBoxShowInTaskbar.Checked;
		}

		void checkBoxHideOnMinimize_CheckedChanged(object sender, EventArgs e)
		{
			Configuration.DisableHideOnMinimize = !checkBoxHideOnMinimize.Checked;
			
		}

		void checkBoxSetOnTop_CheckedChanged(object sender, EventArgs e)
		{
			// The inner assignment yields the checkbox value, so the top-most setting is stored as
			// its negation.
			Configuration.DisableShowOnTop = !(ApplicationForm.Singleton.TopMost = checkBoxSetOnTop.Checked);
			
		}

		void checkBoxPromptOnExit_CheckedChanged(object sender, EventArgs e)
		{
			Configuration.DisablePromptOnExit = !checkBoxPromptOnExit.Checked;
		}
        #endregion

        #region Registry-Dependent Values (Start with windows, run elevated)
        void checkBoxCheckForUpdates_CheckedChanged(object sender, EventArgs e)
		{
			Configuration.DisableUpdateCheck = !checkBoxCheckForUpdates.Checked;
		}

		void checkBoxStartWithWindows_CheckedChanged(object sender, EventArgs e)
		{
			SetApplyButtonState();
		}

		void checkBoxRunElevated_CheckedChanged(object sender, EventArgs e)
		{
			SetApplyButtonState();
		}

		/// <summary>
		/// Apply is enabled only while either held-back checkbox differs from Configuration.
		/// Without admin rights the button also gets the shield icon, since applying needs
		/// elevation.
		/// </summary>
		void SetApplyButtonState()
		{
            if (Configuration.StartWithWindows != checkBoxStartWithWindows.Checked ||
                Configuration.RunElevated != checkBoxRunElevated.Checked)
            {
                if (!VistaSecurity.IsAdmin)
                    VistaSecurity.SetButtonShield(buttonApply, true);
                buttonApply.Enabled = true;
            }
            else
            {
                VistaSecurity.SetButtonShield(buttonApply, false);
                buttonApply.Enabled = false;
            }
		}
		
		void buttonApply_Click(object sender, EventArgs e)
		{
            // The setting goes to a separate elevated run of this executable as a command-line
            // argument, because this process may lack rights to change it.
            string args = "/STARTWITHWINDOWS=" +
                          (checkBoxStartWithWindows.Checked ? "true" : "false");
            if (Configuration.StartWithWindows != checkBoxStartWithWindows.Checked)
            {
                VistaSecurity.StartElevated(Application.ExecutablePath, args, true);
                // Configuration is updated only when the registry now agrees with the checkbox. If
                // the elevated run did not take effect, Configuration still differs, and
                // SetApplyButtonState keeps Apply enabled so the user can retry.
                if ((Registry.ContainsStartWithWindows && checkBoxStartWithWindows.Checked) ||
                    (!Registry.ContainsStartWithWindows && !checkBoxStartWithWindows.Checked))
                {
                    Configuration.StartWithWindows = checkBoxStartWithWindows.Checked;
                    VistaSecurity.SetButtonShield(buttonApply, false);
                }
                SetApplyButtonState();
            }

            if (Configuration.RunElevated != checkBoxRunElevated.Checked)
            {
                // The config file is saved before the form closes and the relaunch starts, so the
                // new process reads the updated RunElevated. A relaunch happens only when the
                // wanted level differs from the current process's rights; otherwise the setting
                // just takes effect on a later start.
                Configuration.RunElevated = checkBoxRunElevated.Checked;
                if (Configuration.RunElevated && !VistaSecurity.IsAdmin)
                {
                    buttonApply.Enabled = false;
                    Configuration.AppConfigFile.Save();
                    ApplicationForm.Singleton.Close();
                    VistaSecurity.RestartElevated();
                }
                else if (!Configuration.RunElevated && VistaSecurity.IsAdmin)
                {
                    buttonApply.Enabled = false;
                    Configuration.AppConfigFile.Save();
                    ApplicationForm.Singleton.Close();
                    VistaSecurity.RestartAsUser();
                }
            }
           
		}
			

		#endregion
		
		#region Updates
		void buttonCheckNow_Click(object sender, EventArgs e)
		{
		}
		#endregion

        /// <summary>
        /// Removes what a scope name can't hold: characters not allowed in file names, and periods,
        /// which part a scope from its programs in the scopes archive.
        /// </summary>
        private static string CleanScopeName(string scopeName)
        {
            // For example, "My.App/1" becomes "MyApp1". A name made only of these characters
            // becomes empty.
            scopeName = scopeName.Replace("\\", "").Replace("?", "").Replace("/", "").Replace("|", "");
            scopeName = scopeName.Replace("*", "").Replace(":", "").Replace("\"", "").Replace(">", "");
            scopeName = scopeName.Replace("<", "").Replace(".", "");
            return scopeName;
        }

        /// <summary>
        /// On a duplicate name it shows an error and calls itself to reopen the dialog, returning
        /// that call's result. It returns the dialog's raw InputText, not the cleaned name,
        /// including after Cancel, when nothing is created. The duplicate test is an ordinal,
        /// case-sensitive match against the list, which mirrors the archive's scope entries.
        /// </summary>
        public string CreateNewScope()
        {
            TextDialog textBox = new TextDialog("Create Scope");
            DialogResult result = textBox.ShowDialog();
            if (result == DialogResult.OK)
            {
                string scopeName = CleanScopeName(textBox.InputText);
                if (!listBoxScopes.Items.Contains(scopeName))
                {
                    SerialObjectArchive archive = Configuration.ScopesConfigFile;
                    archive.CreateEmptyObject(scopeName);
                    listBoxScopes.Items.Add(scopeName);
                }
                else
                {
                    MessageBox.Show(ApplicationForm.Singleton,
                        "A program with that name already exists",
                        "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return CreateNewScope();
                }
            }
            listBoxScopes.Focus();
            return textBox.InputText;
        }

        #region Scope List Events

        void buttonAddScope_Click(object sender, EventArgs e)
        {
            CreateNewScope();
		}
		
		/// <summary>
		/// Keeping the current name counts as a duplicate, so the dialog reopens through recursion
		/// until the user picks another name or cancels.
		/// </summary>
		void buttonRenameScope_Click(object sender, EventArgs e)
		{
			string oldName = (string) listBoxScopes.SelectedItem;
			if(oldName == null)
				return;
			TextDialog textBox = new TextDialog("Rename Scope", oldName);
			DialogResult result = textBox.ShowDialog();
			if(result == DialogResult.OK)
			{
				
				string scopeName = CleanScopeName(textBox.InputText);
				if (listBoxScopes.Items.Contains(scopeName))
				{
					MessageBox.Show(ApplicationForm.Singleton,
						"A program with that name already exists",
						"Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					buttonRenameScope_Click(sender, e);
					return;
				}
				
				SerialObjectArchive archive = Configuration.ScopesConfigFile;
				string[] programs = archive.GetDirectory("");
				foreach(string program in programs)
				{
					if(program.Equals(oldName))
					{
						archive.RenameFile(program, scopeName);
					}
					else if(program.StartsWith(oldName + "."))
					{
						string[] split = program.Split(new char[] { '.' }, 2);
						archive.RenameFile(program, scopeName + "." + split[1]);
					}
				}
			    // The new name goes in at the old index and that index is selected again. This
			    // raises SelectedIndexChanged and reloads the program list. Macros are then moved
			    // to the new scope, and both pages reload to show it.
			    int selectedIndex = listBoxScopes.SelectedIndex;
				listBoxScopes.Items.Remove(oldName);
                listBoxScopes.Items.Insert(selectedIndex, scopeName);
                listBoxScopes.SelectedIndex = selectedIndex;
                Configuration.ChangeMacroScope(oldName, scopeName);
                ApplicationContentPanel.StringSubstitutionPage.LoadStringSubstitutions();
                ApplicationContentPanel.RemappingPage.LoadRemappings();
			}
			listBoxScopes.Focus();
		}
		
		/// <summary>
		/// After confirmation it deletes the scope entry and every "scope.program" entry, then
		/// removes the scope's macros and reloads the dependent pages.
		/// </summary>
		void buttonDeleteScope_Click(object sender, EventArgs e)
		{
		
			string selectedScope = (string) listBoxScopes.SelectedItem;
			if(selectedScope != null)
			{
			
				string message = "Deleting a program will also delete all macros that belong to that program. "
					+ "If you wish to save a macro, change it's program before removing the program.";
				if(MessageBox.Show(ApplicationForm.Singleton, message,
					"Delete Scope", MessageBoxButtons.OKCancel, 
					MessageBoxIcon.Exclamation) == DialogResult.OK)
				{
				
					SerialObjectArchive archive = Configuration.ScopesConfigFile;
					string[] programs = archive.GetDirectory("");
					foreach(string program in programs)
					{
						if(program.Equals(selectedScope))
						{
							// Scope itself, so delete it
							archive.DeleteObject(program);
						}
						else if(program.StartsWith(selectedScope + "."))
						{
							// Program within scope, delete it too
							archive.DeleteObject(program);
						}
					}
					listBoxScopes.Items.Remove(selectedScope);
					listBoxPrograms.Items.Clear();
                    Configuration.RemoveMacrosByScope(selectedScope);
				    ApplicationContentPanel.StringSubstitutionPage.LoadStringSubstitutions();
				    ApplicationContentPanel.RemappingPage.LoadRemappings();
				}
			}
			listBoxScopes.Focus();
		}
		#endregion

		#region Program List Events
		void buttonAddProgram_Click(object sender, EventArgs e)
		{
			string selectedScope = (string) listBoxScopes.SelectedItem;
			if(selectedScope != null)
			{
				AddProgramForm addProgram = new AddProgramForm();
				DialogResult result = addProgram.ShowDialog();
				if(result != DialogResult.OK)
					return;
				
				ProgramScope scope = addProgram.Scope;
				// The archive key is "scope.name", the same form that LoadProgramsForSelectedScope
				// splits apart again.
				string finalName = selectedScope + "." + scope.Name;
	            Configuration.ScopesConfigFile.SaveSerializedObject(finalName, scope);
				listBoxPrograms.Items.Add(scope.Name);
			}
            listBoxPrograms.Focus();
		}
		
		void buttonEditProgameListEntry_Click(object sender, EventArgs e)
		{
			string selectedProgram = (string) listBoxPrograms.SelectedItem;
			string selectedScope = (string) listBoxScopes.SelectedItem;
			if(selectedProgram == null || selectedScope == null)
				return;

			string finalName = selectedScope + "." + selectedProgram;
            ProgramScope scope = (ProgramScope)Configuration.ScopesConfigFile.GetDeserializedObject(finalName);
			if(scope != null)
			{
				AddProgramForm addProgram = new AddProgramForm(scope);
				DialogResult result = addProgram.ShowDialog();
				if(result != DialogResult.OK)
					return;
				int index = listBoxPrograms.SelectedIndex;
                // The old entry is deleted before the edited one is saved, so a renamed program
                // leaves no stale key. The list item is replaced at the same index and stays
                // selected.
                Configuration.ScopesConfigFile.DeleteObject(finalName);
				listBoxPrograms.Items.Remove(selectedProgram);
				
				finalName = selectedScope + "." + addProgram.Scope.Name;
                Configuration.ScopesConfigFile.SaveSerializedObject(finalName, addProgram.Scope);
				listBoxPrograms.Items.Insert(index, addProgram.Scope.Name);
                listBoxPrograms.SelectedIndex = index;
			}
            listBoxPrograms.Focus();
		}
		
		void buttonDeleteProgram_Click(object sender, EventArgs e)
		{
			string selectedScope = (string) listBoxScopes.SelectedItem;
			if(selectedScope == null)
				return;
			string selectedProgram = (string) listBoxPrograms.SelectedItem;
			if(selectedProgram == null)
				return;
			// selectedScope is reused to hold the full archive key "scope.program".
			selectedScope = selectedScope + "." + selectedProgram;

			string message = "Are you sure you want to remove '" + selectedProgram 
				+ "' from the program list?";
			DialogResult result = MessageBox.Show(ApplicationForm.Singleton, message,
				"Confirm Remove", MessageBoxButtons.YesNo, 
				MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
			if(result == DialogResult.Yes)
			{
				SerialObjectArchive archive = Configuration.ScopesConfigFile;
				archive.DeleteObject(selectedScope);
				listBoxPrograms.Items.Remove(selectedProgram);
			}
			listBoxPrograms.Focus();
		}
		#endregion

		#region ListBox events
		void listBoxScopes_SelectedIndexChanged(object sender, EventArgs e)
		{
			LoadProgramsForSelectedScope();
			UpdateScopeButtons();
		}
		
		void listBoxPrograms_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateScopeButtons();
		}
		#endregion

        private void checkBoxDisableStickyKeys_CheckedChanged(object sender, EventArgs e)
        {
            bool value = checkBoxDisableStickyKeys.Checked;

            // When the checkbox is checked, the sticky-keys macro is turned off.
            ApplicationForm.Singleton.StickyKeysMacro.Enabled = !value;
            Configuration.DisableStickyKeys = value;
        }

        /// <summary>
        /// A value below 40 or above 200 is replaced by the nearest bound, and the text is parsed
        /// again. For example, "250" becomes "200" and "7" becomes "40". Empty or non-numeric text,
        /// such as pasted text, throws in Convert.ToInt32 and falls back to 40. Every path ends by
        /// storing the result in Configuration.
        /// </summary>
        private void ValidateMouseSpeed()
        {
            try
            {
                int x = Convert.ToInt32(textBox1.Text);
                if (x < 40)
                    textBox1.Text = "40";
                if (x > 200)
                    textBox1.Text = "200";
                x = Convert.ToInt32(textBox1.Text);
                MaxDisplacement = x;
            }
            catch
            {
                textBox1.Text = "40";
                MaxDisplacement = 40;
            }
            Configuration.ControllerMouseSpeed = MaxDisplacement;
        }

        private void textBox1_LostFocus(object sender, EventArgs e)
        {
            ValidateMouseSpeed();
        }

        private void textBox1_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter is marked handled so it is not passed on as a character, and it commits the
            // value like leaving the box does.
            if (e.KeyChar == '\r')
            {
                e.Handled = true;
                ValidateMouseSpeed(); 
                return;
            }

            // Control characters such as Backspace, and characters outside printable ASCII, pass
            // through. Digits pass, and any other printable ASCII character is dropped. Together
            // with MaxLength 3, typed input stays at three digits or fewer.
            if (e.KeyChar < 32 || e.KeyChar >= 127)
                return;
            if (e.KeyChar >= '0' && e.KeyChar <= '9')
                return;
            e.Handled = true;

        }

        /// <summary>
        /// Disposes the designer's component container along with the control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
            this.comboTree1 = new KeyboardOverdrive.Controls.ComboTree();
            this.checkBoxCheckForUpdates = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.checkBoxDisableStickyKeys = new System.Windows.Forms.CheckBox();
            this.checkBoxShowInTaskbar = new System.Windows.Forms.CheckBox();
            this.checkBoxHideOnMinimize = new System.Windows.Forms.CheckBox();
            this.checkBoxSetOnTop = new System.Windows.Forms.CheckBox();
            this.checkBoxPromptOnExit = new System.Windows.Forms.CheckBox();
            this.checkBoxStartWithWindows = new System.Windows.Forms.CheckBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.buttonCheckNow = new System.Windows.Forms.Button();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.checkBoxRunElevated = new System.Windows.Forms.CheckBox();
            this.buttonApply = new System.Windows.Forms.Button();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.buttonDeleteScope = new System.Windows.Forms.Button();
            this.buttonRenameScope = new System.Windows.Forms.Button();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.buttonDeleteProgram = new System.Windows.Forms.Button();
            this.buttonEditProgameListEntry = new System.Windows.Forms.Button();
            this.listBoxPrograms = new System.Windows.Forms.ListBox();
            this.buttonAddProgram = new System.Windows.Forms.Button();
            this.listBoxScopes = new System.Windows.Forms.ListBox();
            this.buttonAddScope = new System.Windows.Forms.Button();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.groupBox7 = new System.Windows.Forms.GroupBox();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.groupBox7.SuspendLayout();
            this.SuspendLayout();
            // 
            // checkBoxCheckForUpdates
            // 
            this.checkBoxCheckForUpdates.AutoSize = true;
            this.checkBoxCheckForUpdates.Location = new System.Drawing.Point(24, 19);
            this.checkBoxCheckForUpdates.Name = "checkBoxCheckForUpdates";
            this.checkBoxCheckForUpdates.Size = new System.Drawing.Size(113, 17);
            this.checkBoxCheckForUpdates.TabIndex = 4;
            this.checkBoxCheckForUpdates.Text = "Check for updates";
            this.checkBoxCheckForUpdates.UseVisualStyleBackColor = true;
            this.checkBoxCheckForUpdates.CheckedChanged += new System.EventHandler(this.checkBoxCheckForUpdates_CheckedChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.checkBoxDisableStickyKeys);
            this.groupBox1.Controls.Add(this.checkBoxShowInTaskbar);
            this.groupBox1.Controls.Add(this.checkBoxHideOnMinimize);
            this.groupBox1.Controls.Add(this.checkBoxSetOnTop);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(216, 202);
            this.groupBox1.TabIndex = 10;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "General Settings";
            // 
            // checkBoxDisableStickyKeys
            // 
            this.checkBoxDisableStickyKeys.AutoSize = true;
            this.checkBoxDisableStickyKeys.Location = new System.Drawing.Point(21, 88);
            this.checkBoxDisableStickyKeys.Name = "checkBoxDisableStickyKeys";
            this.checkBoxDisableStickyKeys.Size = new System.Drawing.Size(147, 17);
            this.checkBoxDisableStickyKeys.TabIndex = 9;
            this.checkBoxDisableStickyKeys.Text = "Disable sticky key feature";
            this.checkBoxDisableStickyKeys.UseVisualStyleBackColor = true;
            this.checkBoxDisableStickyKeys.CheckedChanged += new System.EventHandler(this.checkBoxDisableStickyKeys_CheckedChanged);
            // 
            // checkBoxShowInTaskbar
            // 
            this.checkBoxShowInTaskbar.AutoSize = true;
            this.checkBoxShowInTaskbar.Location = new System.Drawing.Point(21, 19);
            this.checkBoxShowInTaskbar.Name = "checkBoxShowInTaskbar";
            this.checkBoxShowInTaskbar.Size = new System.Drawing.Size(102, 17);
            this.checkBoxShowInTaskbar.TabIndex = 0;
            this.checkBoxShowInTaskbar.Text = "Show in taskbar";
            this.checkBoxShowInTaskbar.UseVisualStyleBackColor = true;
            this.checkBoxShowInTaskbar.CheckedChanged += new System.EventHandler(this.checkBoxShowInTaskbar_CheckedChanged);
            // 
            // checkBoxHideOnMinimize
            // 
            this.checkBoxHideOnMinimize.AutoSize = true;
            this.checkBoxHideOnMinimize.Location = new System.Drawing.Point(21, 42);
            this.checkBoxHideOnMinimize.Name = "checkBoxHideOnMinimize";
            this.checkBoxHideOnMinimize.Size = new System.Drawing.Size(105, 17);
            this.checkBoxHideOnMinimize.TabIndex = 1;
            this.checkBoxHideOnMinimize.Text = "Hide on minimize";
            this.checkBoxHideOnMinimize.UseVisualStyleBackColor = true;
            this.checkBoxHideOnMinimize.CheckedChanged += new System.EventHandler(this.checkBoxHideOnMinimize_CheckedChanged);
            // 
            // checkBoxSetOnTop
            // 
            this.checkBoxSetOnTop.AutoSize = true;
            this.checkBoxSetOnTop.Location = new System.Drawing.Point(21, 65);
            this.checkBoxSetOnTop.Name = "checkBoxSetOnTop";
            this.checkBoxSetOnTop.Size = new System.Drawing.Size(167, 17);
            this.checkBoxSetOnTop.TabIndex = 3;
            this.checkBoxSetOnTop.Text = "Keep on top of other windows";
            this.checkBoxSetOnTop.UseVisualStyleBackColor = true;
            this.checkBoxSetOnTop.CheckedChanged += new System.EventHandler(this.checkBoxSetOnTop_CheckedChanged);
            // 
            // checkBoxPromptOnExit
            // 
            this.checkBoxPromptOnExit.AutoSize = true;
            this.checkBoxPromptOnExit.Location = new System.Drawing.Point(23, 19);
            this.checkBoxPromptOnExit.Name = "checkBoxPromptOnExit";
            this.checkBoxPromptOnExit.Size = new System.Drawing.Size(93, 17);
            this.checkBoxPromptOnExit.TabIndex = 2;
            this.checkBoxPromptOnExit.Text = "Prompt on exit";
            this.checkBoxPromptOnExit.UseVisualStyleBackColor = true;
            this.checkBoxPromptOnExit.CheckedChanged += new System.EventHandler(this.checkBoxPromptOnExit_CheckedChanged);
            // 
            // checkBoxStartWithWindows
            // 
            this.checkBoxStartWithWindows.AutoSize = true;
            this.checkBoxStartWithWindows.Location = new System.Drawing.Point(23, 42);
            this.checkBoxStartWithWindows.Name = "checkBoxStartWithWindows";
            this.checkBoxStartWithWindows.Size = new System.Drawing.Size(152, 17);
            this.checkBoxStartWithWindows.TabIndex = 7;
            this.checkBoxStartWithWindows.Text = "Start when Windows starts";
            this.checkBoxStartWithWindows.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.buttonCheckNow);
            this.groupBox2.Controls.Add(this.checkBoxCheckForUpdates);
            this.groupBox2.Location = new System.Drawing.Point(234, 178);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(164, 75);
            this.groupBox2.TabIndex = 11;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Updates";
            this.groupBox2.Visible = false;
            // 
            // buttonCheckNow
            // 
            this.buttonCheckNow.Location = new System.Drawing.Point(78, 42);
            this.buttonCheckNow.Name = "buttonCheckNow";
            this.buttonCheckNow.Size = new System.Drawing.Size(75, 23);
            this.buttonCheckNow.TabIndex = 5;
            this.buttonCheckNow.Text = "Check Now";
            this.buttonCheckNow.UseVisualStyleBackColor = true;
            this.buttonCheckNow.Click += new System.EventHandler(this.buttonCheckNow_Click);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.checkBoxRunElevated);
            this.groupBox3.Controls.Add(this.buttonApply);
            this.groupBox3.Controls.Add(this.checkBoxPromptOnExit);
            this.groupBox3.Controls.Add(this.checkBoxStartWithWindows);
            this.groupBox3.Location = new System.Drawing.Point(11, 220);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(217, 128);
            this.groupBox3.TabIndex = 12;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Application Settings";
            // 
            // checkBoxRunElevated
            // 
            this.checkBoxRunElevated.AutoSize = true;
            this.checkBoxRunElevated.Location = new System.Drawing.Point(23, 65);
            this.checkBoxRunElevated.Name = "checkBoxRunElevated";
            this.checkBoxRunElevated.Size = new System.Drawing.Size(159, 17);
            this.checkBoxRunElevated.TabIndex = 9;
            this.checkBoxRunElevated.Text = "Run with elevated privileges";
            this.checkBoxRunElevated.UseVisualStyleBackColor = true;
            this.checkBoxRunElevated.CheckedChanged += new System.EventHandler(this.checkBoxRunElevated_CheckedChanged);
            // 
            // buttonApply
            // 
            this.buttonApply.Enabled = false;
            this.buttonApply.Location = new System.Drawing.Point(136, 92);
            this.buttonApply.Name = "buttonApply";
            this.buttonApply.Size = new System.Drawing.Size(75, 23);
            this.buttonApply.TabIndex = 8;
            this.buttonApply.Text = "Apply";
            this.buttonApply.UseVisualStyleBackColor = true;
            this.buttonApply.Click += new System.EventHandler(this.buttonApply_Click);
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.buttonDeleteScope);
            this.groupBox4.Controls.Add(this.buttonRenameScope);
            this.groupBox4.Controls.Add(this.groupBox5);
            this.groupBox4.Controls.Add(this.listBoxScopes);
            this.groupBox4.Controls.Add(this.buttonAddScope);
            this.groupBox4.Location = new System.Drawing.Point(404, 12);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(227, 336);
            this.groupBox4.TabIndex = 13;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Program Scopes";
            // 
            // buttonDeleteScope
            // 
            this.buttonDeleteScope.Location = new System.Drawing.Point(137, 118);
            this.buttonDeleteScope.Name = "buttonDeleteScope";
            this.buttonDeleteScope.Size = new System.Drawing.Size(53, 23);
            this.buttonDeleteScope.TabIndex = 4;
            this.buttonDeleteScope.Text = "Delete";
            this.buttonDeleteScope.UseVisualStyleBackColor = true;
            this.buttonDeleteScope.Click += new System.EventHandler(this.buttonDeleteScope_Click);
            // 
            // buttonRenameScope
            // 
            this.buttonRenameScope.Location = new System.Drawing.Point(80, 118);
            this.buttonRenameScope.Name = "buttonRenameScope";
            this.buttonRenameScope.Size = new System.Drawing.Size(58, 23);
            this.buttonRenameScope.TabIndex = 3;
            this.buttonRenameScope.Text = "Rename";
            this.buttonRenameScope.UseVisualStyleBackColor = true;
            this.buttonRenameScope.Click += new System.EventHandler(this.buttonRenameScope_Click);
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.buttonDeleteProgram);
            this.groupBox5.Controls.Add(this.buttonEditProgameListEntry);
            this.groupBox5.Controls.Add(this.listBoxPrograms);
            this.groupBox5.Controls.Add(this.buttonAddProgram);
            this.groupBox5.Location = new System.Drawing.Point(11, 172);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(204, 155);
            this.groupBox5.TabIndex = 5;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "Program List";
            // 
            // buttonDeleteProgram
            // 
            this.buttonDeleteProgram.Location = new System.Drawing.Point(131, 121);
            this.buttonDeleteProgram.Name = "buttonDeleteProgram";
            this.buttonDeleteProgram.Size = new System.Drawing.Size(61, 23);
            this.buttonDeleteProgram.TabIndex = 5;
            this.buttonDeleteProgram.Text = "Remove";
            this.buttonDeleteProgram.UseVisualStyleBackColor = true;
            this.buttonDeleteProgram.Click += new System.EventHandler(this.buttonDeleteProgram_Click);
            // 
            // buttonEditProgameListEntry
            // 
            this.buttonEditProgameListEntry.Location = new System.Drawing.Point(71, 121);
            this.buttonEditProgameListEntry.Name = "buttonEditProgameListEntry";
            this.buttonEditProgameListEntry.Size = new System.Drawing.Size(61, 23);
            this.buttonEditProgameListEntry.TabIndex = 6;
            this.buttonEditProgameListEntry.Text = "Edit";
            this.buttonEditProgameListEntry.UseVisualStyleBackColor = true;
            this.buttonEditProgameListEntry.Click += new System.EventHandler(this.buttonEditProgameListEntry_Click);
            // 
            // listBoxPrograms
            // 
            this.listBoxPrograms.FormattingEnabled = true;
            this.listBoxPrograms.Location = new System.Drawing.Point(12, 20);
            this.listBoxPrograms.Name = "listBoxPrograms";
            this.listBoxPrograms.Size = new System.Drawing.Size(181, 95);
            this.listBoxPrograms.TabIndex = 4;
            this.listBoxPrograms.SelectedIndexChanged += new System.EventHandler(this.listBoxPrograms_SelectedIndexChanged);
            // 
            // buttonAddProgram
            // 
            this.buttonAddProgram.Location = new System.Drawing.Point(12, 121);
            this.buttonAddProgram.Name = "buttonAddProgram";
            this.buttonAddProgram.Size = new System.Drawing.Size(60, 23);
            this.buttonAddProgram.TabIndex = 1;
            this.buttonAddProgram.Text = "Add";
            this.buttonAddProgram.UseVisualStyleBackColor = true;
            this.buttonAddProgram.Click += new System.EventHandler(this.buttonAddProgram_Click);
            // 
            // listBoxScopes
            // 
            this.listBoxScopes.FormattingEnabled = true;
            this.listBoxScopes.Location = new System.Drawing.Point(11, 18);
            this.listBoxScopes.Name = "listBoxScopes";
            this.listBoxScopes.Size = new System.Drawing.Size(204, 95);
            this.listBoxScopes.TabIndex = 0;
            this.listBoxScopes.SelectedIndexChanged += new System.EventHandler(this.listBoxScopes_SelectedIndexChanged);
            // 
            // buttonAddScope
            // 
            this.buttonAddScope.Location = new System.Drawing.Point(31, 118);
            this.buttonAddScope.Name = "buttonAddScope";
            this.buttonAddScope.Size = new System.Drawing.Size(50, 23);
            this.buttonAddScope.TabIndex = 2;
            this.buttonAddScope.Text = "Add";
            this.buttonAddScope.UseVisualStyleBackColor = true;
            this.buttonAddScope.Click += new System.EventHandler(this.buttonAddScope_Click);
            // 
            // groupBox6
            // 
            this.groupBox6.Controls.Add(this.comboTree1);
            this.groupBox6.Location = new System.Drawing.Point(234, 12);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Size = new System.Drawing.Size(164, 75);
            this.groupBox6.TabIndex = 15;
            this.groupBox6.TabStop = false;
            this.groupBox6.Text = "Hotkey for adding new string substitution";
            // 
            // comboTree1
            // 
            this.comboTree1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.comboTree1.DropDownHeight = 125;
            this.comboTree1.DropDownWidth = 141;
            this.comboTree1.Location = new System.Drawing.Point(19, 38);
            this.comboTree1.Name = "comboTree1";
            this.comboTree1.Size = new System.Drawing.Size(130, 21);
            this.comboTree1.TabIndex = 14;
            // 
            // groupBox7
            // 
            this.groupBox7.Controls.Add(this.textBox1);
            this.groupBox7.Controls.Add(this.label1);
            this.groupBox7.Location = new System.Drawing.Point(233, 92);
            this.groupBox7.Name = "groupBox7";
            this.groupBox7.Size = new System.Drawing.Size(165, 75);
            this.groupBox7.TabIndex = 16;
            this.groupBox7.TabStop = false;
            this.groupBox7.Text = "Controller - Mouse Speed";
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(20, 25);
            this.textBox1.MaxLength = 3;
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(130, 20);
            this.textBox1.TabIndex = 1;
            this.textBox1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBox1_KeyPress);
            this.textBox1.LostFocus += new System.EventHandler(this.textBox1_LostFocus);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(57, 52);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(90, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Range: 40 to 200";
            // 
            // AppConfigPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox7);
            this.Controls.Add(this.groupBox6);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox4);
            this.Name = "AppConfigPanel";
            this.Size = new System.Drawing.Size(642, 363);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox5.ResumeLayout(false);
            this.groupBox6.ResumeLayout(false);
            this.groupBox7.ResumeLayout(false);
            this.groupBox7.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion
	}
}
