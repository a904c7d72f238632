/*
 * Builds a WinForms panel for managing Lua script environments, which are folders under
 * ConfigFolderPath/ScriptConsoles. The left side lists the environments. The right side lists the
 * selected environment's scripts and its quick-launch methods. The Studio property turns the
 * selected environment name into its LuaNetStudio form, and most handlers act through that form:
 * reordering, editing, deleting, starting, stopping and opening the console. Each change of
 * environment moves this panel's ScriptFilesChanged and LuaInstanceChanged subscriptions to the
 * new studio, so the script list and the power button follow it. Every studio's PageLoaded event
 * feeds a five-entry recent-script list kept in the app config.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using KeyboardOverdrive.Classes;
using KeyboardOverdrive.Common.Config;
using KeyboardOverdrive.Common.LuaAPI;
using KeyboardOverdrive.Controls;
using KeyboardOverdrive.Forms;
using LuaInterface;
using KeyboardOverdrive.Properties;

namespace KeyboardOverdrive.Panels
{
    public class LuaScriptPanel : UserControl
    {
        private IContainer components;
        private ListBox listBoxScriptOrder;
        private ButtonEx buttonMoveSelectedDown;
        private ButtonEx buttonMoveSelectedUp;
        private ButtonEx buttonDelete;
        private ScriptListBox listBoxEnvironmentSelect;
        private SplitContainer splitContainer1;
        private ToolStrip toolStrip1;
        private ButtonEx buttonEditScript;
        private ToolStripButton toolStripButtonViewConsole;
        private ToolStripButton toolStripButtonToggleEnvironment;
        private ToolStripButton toolStripButtonScriptRestart;
        private ToolStripButton toolStripButtonAddScriptEnvironment;
        private ToolStripButton toolStripButtonRemoveScriptEnvironment;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton toolStripButtonRenameScriptEnvironment;
        private GroupBox groupBox1;
        private ListBox listBoxQuickLaunch;

        public event EventHandler RecentScriptOpened;
        /// <summary>
        /// The studio whose ScriptFilesChanged and LuaInstanceChanged events currently call into
        /// this panel. It is kept so those handlers can be detached before the next studio is
        /// subscribed; otherwise a previously selected studio would keep rewriting this panel's
        /// lists.
        /// </summary>
        private LuaNetStudio subscribedStudio;
        public LuaNetStudio Studio
        {
            get
            {
                // Returns null when nothing is selected or the name has no environment. Most
                // callers dereference the result directly, so they depend on an environment being
                // selected when they run.
                string envSelection = (string)listBoxEnvironmentSelect.SelectedItem;
                if (envSelection == null) // No selection
                    return null;

                LuaEnvironment environment = listBoxEnvironmentSelect.GetEnvironment(envSelection);
                if (environment == null)
                    return null;

                return environment.StudioForm;
            }
        }

        public LuaScriptPanel()
        {
            InitializeComponent();
            InitializeImageTransparencies();

            // Setting SelectedIndex to 0 raises SelectedIndexChanged, and InitializeComponent has
            // already wired that event. Its handler fills the script list and subscribes to the
            // first environment's studio.
            listBoxEnvironmentSelect.LoadScriptEnvironments(Configuration.ConfigFolderPath);
            if (listBoxEnvironmentSelect.Items.Count > 0)
                listBoxEnvironmentSelect.SelectedIndex = 0;

            // Only the environments loaded here are hooked at startup. Environments created later
            // are hooked in LuaAdd_Click and unhooked in LuaRemove_Click.
            foreach (LuaEnvironment environment in listBoxEnvironmentSelect.Environments)
                environment.StudioForm.PageLoaded += StudioForm_PageLoaded;
            // This anonymous handler cannot be detached. Any change to the quick-start entries
            // reloads the list for the currently selected studio.
            QuickStartInternal.EntriesChanged += delegate { LoadQuickStartList(); };
        }

        /// <summary>
        /// Moves the opened page to the front of the five config slots Link1..Link5, with the most
        /// recent first, then saves the config. Example: slots A,B,C,D,E with key C (LinkNum 3)
        /// become C,A,B,D,E. A key found in no slot becomes new,A,B,C,D and E is dropped. A key
        /// already in Link1 leaves the order unchanged.
        /// </summary>
        void StudioForm_PageLoaded(object sender, TextArgs args)
        {
            // A null sender leaves studio null and is rejected by the check below. So is a studio
            // that has no script path.
            LuaNetStudio studio = (LuaNetStudio) sender;
            if (studio == null || studio.ScriptPath == null)
                return;

            // Example: a ScriptPath ending in "Main.lua" and args.Text "Init" give the key
            // "Main\Init".
            string LinkName = Path.GetFileNameWithoutExtension(studio.ScriptPath) + "\\" + args.Text;
            Logger.WriteToLog("default.log", "ScriptOpened: " + LinkName);

            string Link1 = Configuration.AppConfigFile.GetString("ScriptLinks", "Link1");
            string Link2 = Configuration.AppConfigFile.GetString("ScriptLinks", "Link2");
            string Link3 = Configuration.AppConfigFile.GetString("ScriptLinks", "Link3");
            string Link4 = Configuration.AppConfigFile.GetString("ScriptLinks", "Link4");
            string Link5 = Configuration.AppConfigFile.GetString("ScriptLinks", "Link5");
            // LinkNum stays 0 when the key is in no slot. If several slots hold the same value,
            // the lowest-numbered slot wins.
            int LinkNum = 0;
            if (LinkName.Equals(Link1))
            {
                LinkNum = 1;
            }
            else if (LinkName.Equals(Link2))
            {
                LinkNum = 2;
            }
            else if (LinkName.Equals(Link3))
            {
                LinkNum = 3;
            }
            else if (LinkName.Equals(Link4))
            {
                LinkNum = 4;
            }
            else if (LinkName.Equals(Link5))
            {
                LinkNum = 5;
            }

            // Each branch shifts down only the slots above the match and overwrites the matched
            // slot. Example for LinkNum 4: Link4 takes Link3, Link3 takes Link2, Link2 takes
            // Link1, and the key goes into Link1.
            if (LinkNum == 4)
            {
                Link4 = Link3;
                Link3 = Link2;
                Link2 = Link1;
                Link1 = LinkName;
            }
            else if (LinkNum == 3)
            {
                Link3 = Link2;
                Link2 = Link1;
                Link1 = LinkName;
            }
            else if (LinkNum == 2)
            {
                Link2 = Link1;
                Link1 = LinkName;
            }
            else if (LinkNum == 1)
            {
            }
            else
            {
                // Reached for both LinkNum 0 and LinkNum 5. A full shift drops the old Link5,
                // which for a match in slot 5 is the key itself, so the result is still the key
                // first followed by the old Link1..Link4.
                Link5 = Link4;
                Link4 = Link3;
                Link3 = Link2;
                Link2 = Link1;
                Link1 = LinkName;
            }

            // All five slots are written back even if unchanged. Save then persists them before
            // subscribers are notified.
            Configuration.AppConfigFile.Set("ScriptLinks", "Link1", Link1);
            Configuration.AppConfigFile.Set("ScriptLinks", "Link2", Link2);
            Configuration.AppConfigFile.Set("ScriptLinks", "Link3", Link3);
            Configuration.AppConfigFile.Set("ScriptLinks", "Link4", Link4);
            Configuration.AppConfigFile.Set("ScriptLinks", "Link5", Link5);
            Configuration.AppConfigFile.Save();

            if (RecentScriptOpened != null)
                RecentScriptOpened(sender, new EventArgs());
        }

        /// <summary>
        /// Runs after InitializeComponent, replacing the designer's Magenta transparency on these
        /// three buttons with light gray. When SetPowerButtonState later swaps the toggle button's
        /// image, this transparent colour stays in place.
        /// </summary>
        private void InitializeImageTransparencies()
        {
            Color color = Color.FromArgb(192, 192, 192);

            toolStripButtonScriptRestart.ImageTransparentColor = color;
            toolStripButtonToggleEnvironment.ImageTransparentColor = color;
            toolStripButtonViewConsole.ImageTransparentColor = color;
        }

        /// <summary>
        /// Replaces each image in the list with a bitmap copy in which every pixel of the
        /// background colour is made transparent.
        /// </summary>
        private void ConfigureImageListTransparency(ImageList imageList, Color background)
        {
            for (int i = 0; i < imageList.Images.Count; i++)
            {
                Bitmap bitmap = new Bitmap(imageList.Images[i]);
                bitmap.MakeTransparent(background);
                imageList.Images[i] = bitmap;
            }
        }

        /// <summary>
        /// Requires Studio to be non-null. It refreshes the power button, refills the list with the
        /// studio's script file names stripped of their extensions, and restores the studio's
        /// remembered selection.
        /// </summary>
        public void InitializeScriptListForSelectedEnvironment()
        {
            Logger.WriteToLog("default.log", "LuaScriptPanel: Initialize for selected environment");
            SetPowerButtonState();
            
            listBoxScriptOrder.Items.Clear();

            string[] scriptNames = Studio.GetScriptFiles();
            foreach (string scriptName in scriptNames)
            {
                string entryName = Path.GetFileNameWithoutExtension(scriptName);
                listBoxScriptOrder.Items.Add(entryName);
            }

            int count = listBoxScriptOrder.Items.Count;
            // Clamps the remembered index. If it is in range, it is used as is. If it is one past
            // the end, it is decremented; example: count 3 and index 3 give 2. Otherwise the
            // selection resets to 0. A negative stored index passes the first test and leaves
            // nothing selected.
            if ((count > 0) && (Studio.SelectedIndex < count))
            {
                // Setting SelectedIndex can raise listBoxScriptOrder_SelectedIndexChanged, which
                // writes the value back to Studio.SelectedIndex.
                listBoxScriptOrder.SelectedIndex = Studio.SelectedIndex;
            }
            else if ((count > 0) && ((Studio.SelectedIndex - 1) < count))
            {
                listBoxScriptOrder.SelectedIndex = --Studio.SelectedIndex;
            }
            else if (count > 0)
            {
                listBoxScriptOrder.SelectedIndex = Studio.SelectedIndex = 0;
            }

            int index = listBoxScriptOrder.SelectedIndex;
            int size = listBoxScriptOrder.Items.Count;

            // Up needs a row above the selection and Down needs a row below it; with nothing
            // selected (-1), both are disabled. Example: 3 items with index 2 gives Up enabled and
            // Down disabled.
            buttonMoveSelectedUp.Enabled = ((index > 0) && (size > 1));
            buttonMoveSelectedDown.Enabled = ((index >= 0) && ((index + 1) < size));
        }

        /// <summary>
        /// Mirrors IsLuaRunning on the toolbar. When running, the toggle is checked, shows the Stop
        /// image, and Restart is enabled; when stopped, the toggle is unchecked, shows the Run
        /// image, and Restart is disabled.
        /// </summary>
        private void SetPowerButtonState()
        {
            if (!Studio.IsLuaRunning)
            {
                toolStripButtonToggleEnvironment.Checked = false;
                toolStripButtonToggleEnvironment.Image = Resources.ScriptRun;
                toolStripButtonScriptRestart.Enabled = false;
            }
            else
            {
                toolStripButtonToggleEnvironment.Checked = true;
                toolStripButtonToggleEnvironment.Image = Resources.ScriptStop;
                toolStripButtonScriptRestart.Enabled = true;
            }
        }

        /// <summary>
        /// The toolbar is updated before the studio call, so the buttons show the stopped state
        /// even while StopEnvironment is still running.
        /// </summary>
        private void StopEnvironment()
        {
            toolStripButtonToggleEnvironment.Checked = false;
            toolStripButtonToggleEnvironment.Image = Resources.ScriptRun;
            toolStripButtonScriptRestart.Enabled = false;

            Studio.StopEnvironment();
            ApplicationForm.Singleton.ContentPanel.WriteToStatusbar("Disabled LUA environment");
        }

        /// <summary>
        /// Same ordering as StopEnvironment. The status text reads "Restarted" even when this is a
        /// first start.
        /// </summary>
        private void StartEnvironment()
        {
            toolStripButtonToggleEnvironment.Checked = true;
            toolStripButtonToggleEnvironment.Image = Resources.ScriptStop;
            toolStripButtonScriptRestart.Enabled = true;

            Studio.StartEnvironment();
            ApplicationForm.Singleton.ContentPanel.WriteToStatusbar("Restarted LUA environment");
        }

        /// <summary>
        /// A new Lua instance can change the running state and the quick-start entries tied to this
        /// studio, so both are refreshed.
        /// </summary>
        void Studio_LuaInstanceChanged(LuaNetStudio sender, Lua newInstance)
        {
            SetPowerButtonState();
            LoadQuickStartList();
        }

        /// <summary>
        /// Uses the same index clamping as InitializeScriptListForSelectedEnvironment. The move
        /// buttons are not set here and follow only through the list's SelectedIndexChanged
        /// handler.
        /// </summary>
        void Studio_ScriptFilesChanged(string[] files)
        {
            listBoxScriptOrder.Items.Clear();
            foreach (string scriptName in files)
                listBoxScriptOrder.Items.Add(Path.GetFileNameWithoutExtension(scriptName));

            int count = listBoxScriptOrder.Items.Count;
            if ((count > 0) && (Studio.SelectedIndex < count))
            {
                listBoxScriptOrder.SelectedIndex = Studio.SelectedIndex;
            }
            else if ((count > 0) && ((Studio.SelectedIndex - 1) < count))
            {
                listBoxScriptOrder.SelectedIndex = --Studio.SelectedIndex;
            }
            else if (count > 0)
            {
                listBoxScriptOrder.SelectedIndex = Studio.SelectedIndex = 0;
            }
        }
        

        /// <summary>
        /// Stores the list selection in the studio, which is where it is remembered across
        /// environment switches. The move buttons use the same rules as
        /// InitializeScriptListForSelectedEnvironment.
        /// </summary>
        private void listBoxScriptOrder_SelectedIndexChanged(object sender, EventArgs e)
        {
            int index = listBoxScriptOrder.SelectedIndex;
            int size = listBoxScriptOrder.Items.Count;

            Studio.SelectedIndex = index;

            buttonMoveSelectedUp.Enabled = ((index > 0) && (size > 1));
            buttonMoveSelectedDown.Enabled = ((index >= 0) && ((index + 1) < size));
        }

        /// <summary>
        /// Reordering requires a stopped environment; declining the prompt leaves both the list and
        /// the studio unchanged. The Up button is enabled only when index &gt; 0, which keeps index
        /// - 1 valid.
        /// </summary>
        private void buttonMoveSelectedUp_Click(object sender, System.EventArgs e)
        {
            Logger.WriteToLog("default.log", "LuaScriptPanel: MoveSelectFileUp");
            if (Studio.IsLuaRunning)
            {
                DialogResult result = MessageBox.Show(ApplicationForm.Singleton,
                                                      "You must stop the lua environment before you reorder script. Do you want to proceed?",
                                                      "Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                                                      MessageBoxDefaultButton.Button1);
                if (result != DialogResult.Yes)
                    return;

                StopEnvironment();
            }

            int index = listBoxScriptOrder.SelectedIndex;

            object item = listBoxScriptOrder.Items[index];

            // The list is rotated locally first. The studio then receives the original index, so
            // for example RotateScriptUp(2) moves the script at 2 to position 1.
            listBoxScriptOrder.Items.RemoveAt(index);
            listBoxScriptOrder.Items.Insert(index - 1, item);
            listBoxScriptOrder.SelectedIndex = index - 1;

            Studio.RotateScriptUp(index);
        }

        /// <summary>
        /// Mirror of buttonMoveSelectedUp_Click. It depends on Down being enabled only when index +
        /// 1 &lt; count.
        /// </summary>
        private void buttonMoveSelectedDown_Click(object sender, EventArgs e)
        {
            Logger.WriteToLog("default.log", "LuaScriptPanel: MoveSelectFileDown");
            if (Studio.IsLuaRunning)
            {
                DialogResult result =
                    MessageBox.Show(ApplicationForm.Singleton,
                                    "The Lua environment must be stopped before you reorder scripts. Do you want to proceed and stop the environment?",
                                    "Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                                    MessageBoxDefaultButton.Button1);
                if (result != DialogResult.Yes)
                    return;

                StopEnvironment();
            }

            int index = listBoxScriptOrder.SelectedIndex;

            object item = listBoxScriptOrder.Items[index];

            listBoxScriptOrder.Items.RemoveAt(index);
            listBoxScriptOrder.Items.Insert(index + 1, item);
            listBoxScriptOrder.SelectedIndex = index + 1;

            Studio.RotateScriptDown(index);
        }
        
        /// <summary>
        /// Does not delete anything itself. It opens the studio in script edit mode with
        /// ForeignDeleteRequest set and the chosen script selected, and the studio carries out the
        /// deletion. Returns early when no script is selected.
        /// </summary>
        private void buttonDelete_Click(object sender, EventArgs e)
        {
            int selectedScriptIndex = listBoxScriptOrder.SelectedIndex;
            if (selectedScriptIndex < 0)
                return;

            int itemCount = listBoxScriptOrder.Items.Count;

            // The main form is hidden before the studio is shown. RedisplayAppliationForm is set
            // only after Show returns.
            ApplicationForm.Singleton.Hide();

            // Update selected index
            if ((selectedScriptIndex >= 0) && (itemCount > 0))
                Studio.SelectedScriptIndex = selectedScriptIndex;

            Studio.ForeignDeleteRequest = true;
            Studio.EditorMode = EditorModeType.ScriptEditMode;
            Studio.Show();

            Studio.RedisplayAppliationForm = true;
        }

        /// <summary>
        /// Opens a script in the named environment's own studio, which need not be the selected
        /// one. Returns false for a null argument, an unknown environment or a script with no
        /// match.
        /// </summary>
        public bool OpenScriptFile(string consoleName, string scriptName)
        {
            if ((consoleName == null) || (scriptName == null))
                return false;

            LuaEnvironment environment = listBoxEnvironmentSelect.GetEnvironment(consoleName);
            if (environment == null)
                return false;

            LuaNetStudio studio = environment.StudioForm;
            // The extension is stripped case-insensitively, so "Main.LUA" becomes "Main". The name
            // comparison below is case-sensitive, and the first match wins.
            if (scriptName.ToLower().EndsWith(".lua"))
                scriptName = scriptName.Substring(0, scriptName.Length - 4);

            string[] scriptNames = studio.GetScriptFiles();

            int scriptIndex = -1;
            for (int i = 0; i < scriptNames.Length; i++)
            {
                string currentName = Path.GetFileNameWithoutExtension(scriptNames[i]);

                if (currentName.Equals(scriptName))
                {
                    scriptIndex = i;
                    break;
                }
            }

            if (scriptIndex < 0)
                return false;

            ApplicationForm.Singleton.Hide();

            // Update selected index
            studio.SelectedScriptIndex = scriptIndex;

            studio.EditorMode = EditorModeType.ScriptEditMode;
            studio.Show();

            studio.RedisplayAppliationForm = true;

            return true;
        }

        /// <summary>
        /// Unlike the delete button, this proceeds with no script selected and leaves the studio's
        /// SelectedScriptIndex unchanged.
        /// </summary>
        private void buttonEditScript_Click(object sender, System.EventArgs e)
        {
            Logger.WriteToLog("default.log", "LuaScriptPanel: ViewSelectedFile");
            int selectedScriptIndex = listBoxScriptOrder.SelectedIndex;
            int itemCount = listBoxScriptOrder.Items.Count;

            ApplicationForm.Singleton.Hide();

            // Update selected index
            if ((selectedScriptIndex >= 0) && (itemCount > 0))
                Studio.SelectedScriptIndex = selectedScriptIndex;

            Studio.EditorMode = EditorModeType.ScriptEditMode;
            Studio.Show();

            Studio.RedisplayAppliationForm = true;
        }

        /// <summary>
        /// Shows the studio in console mode. The command line receives focus only after Show, once
        /// the form is visible.
        /// </summary>
        private void toolStripButtonViewConsole_Click(object sender, System.EventArgs e)
        {
            Logger.WriteToLog("default.log", "LuaScriptPanel: ViewConsole");

            ApplicationForm.Singleton.Hide();

            Studio.EditorMode = EditorModeType.ConsoleMode;
            Studio.Show();
            Studio.SetCommandLineFocus();

            Studio.RedisplayAppliationForm = true;
        }

        /// <summary>
        /// Flips the environment based on the studio's live IsLuaRunning value rather than the
        /// button's Checked state.
        /// </summary>
        private void toolStripButtonToggleEnvironment_Click(object sender, System.EventArgs e)
        {
            Logger.WriteToLog("default.log", "LuaScriptPanel: Start/Stop Environment");
            if (Studio.IsLuaRunning)
            {
                StopEnvironment();
            }
            else
            {
                StartEnvironment();
            }
        }

        /// <summary>
        /// Calls StartEnvironment on an environment that is already running and leaves the toolbar
        /// alone. The Restart button is enabled only while the environment runs.
        /// </summary>
        private void toolStripButtonScriptRestart_Click(object sender, System.EventArgs e)
        {
            Logger.WriteToLog("default.log", "LuaScriptPanel: RestartEnvironment");
            Studio.StartEnvironment();
            ApplicationForm.Singleton.ContentPanel.WriteToStatusbar("Restarted LUA environment");
        }
//      Selected Env in environment selection box
        private void listBoxEnvironmentSelect_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Detaches from the previous studio before anything else, so a refresh triggered below
            // cannot arrive twice.
            if (subscribedStudio != null)
            {
                subscribedStudio.ScriptFilesChanged -= Studio_ScriptFilesChanged;
                subscribedStudio.LuaInstanceChanged -= Studio_LuaInstanceChanged;
            }

            // Every per-environment control is enabled only while an environment is selected. The
            // script list is reloaded only in that case, because the reload dereferences Studio.
            bool enabled = (listBoxEnvironmentSelect.SelectedItem != null);
            if (enabled)
                InitializeScriptListForSelectedEnvironment();

            toolStripButtonRemoveScriptEnvironment.Enabled = enabled;
            toolStripButtonRenameScriptEnvironment.Enabled = enabled;
            toolStripButtonScriptRestart.Enabled = enabled;
            toolStripButtonToggleEnvironment.Enabled = enabled;
            toolStripButtonViewConsole.Enabled = enabled;
            listBoxScriptOrder.Enabled = enabled;
            buttonDelete.Enabled = enabled;
            buttonEditScript.Enabled = enabled;

            // subscribedStudio becomes null when nothing is selected, and no events are attached
            // in that case.
            subscribedStudio = Studio;
            if (subscribedStudio != null)
            {
                subscribedStudio.ScriptFilesChanged += Studio_ScriptFilesChanged;
                subscribedStudio.LuaInstanceChanged += Studio_LuaInstanceChanged;
            }
            LoadQuickStartList();
        }
//      Add script environment
        private void toolStripButtonAddScriptEnvironment_Click(object sender, EventArgs e)
        {
            LuaAdd_Click(false);
        }

        public void LuaAdd_Click()
        {
            LuaAdd_Click(false);
        }

        /// <summary>
        /// Creates a new environment folder containing an empty lua.config and adds it to the list.
        /// When recursive is true, the multiple-environment warning is skipped; that is the retry
        /// path after a name error.
        /// </summary>
        private void LuaAdd_Click(bool recursive)
        {
            string path = Configuration.ConfigFolderPath
                          + Path.DirectorySeparatorChar
                          + "ScriptConsoles" + Path.DirectorySeparatorChar;

            // The warning appears only when at least one environment folder already exists.
            if (!recursive && Directory.GetDirectories(path).Length > 0)
            {
                DialogResult warnResult = MessageBox.Show(ApplicationForm.Singleton, "Setting up more than one script environment should only be done if you need an isolated namespace, or need to better organize your scripts. Each " +
                    "new script environment will increase VKO's load time slightly.", "Add Environment", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);

                if (warnResult != DialogResult.OK)
                {
                    return;
                }
            }

            NameInputForm inputForm = new NameInputForm("Add Environment",
                                                        "Enter the name for this script environment", "");

            if (inputForm.ShowDialog(this) != DialogResult.OK)
                return;

            // An empty name leaves path equal to the ScriptConsoles folder itself, which exists,
            // so it falls into the "already exists" branch.
            path += inputForm.NameText;
            
            if (Directory.Exists(path))
            {
                // Pressing OK retries the name prompt, and Cancel abandons the add. The same
                // pattern follows for an invalid name that makes CreateDirectory throw.
                if (MessageBox.Show(ApplicationForm.Singleton,
                    "A script environment with that name already exists", "Error",
                    MessageBoxButtons.OKCancel,
                    MessageBoxIcon.Error) == DialogResult.OK)
                {
                    LuaAdd_Click(true);
                }
                return;
            }

            try
            {
                Directory.CreateDirectory(path);
            }
            catch (Exception)
            {
                if (MessageBox.Show(ApplicationForm.Singleton, "The script environment name you provided, is invalid. Trying removing special characters.", "Error", MessageBoxButtons.OKCancel,
                                  MessageBoxIcon.Error) == DialogResult.OK)
                {
                    LuaAdd_Click(true);
                }
                return;
            }

            // File.Create returns an open stream. Closing it at once releases the new file.
            File.Create(path + Path.DirectorySeparatorChar + "lua.config").Close();

            LuaEnvironment environment = listBoxEnvironmentSelect.AddScriptEnvironment(path);
            environment.StudioForm.PageLoaded += StudioForm_PageLoaded;
        }
//      Remove script environment
        private void toolStripButtonRemoveScriptEnvironment_Click(object sender, EventArgs e)
        {
            LuaRemove_Click();
        }

        /// <summary>
        /// Stops and closes the selected environment's studio, then deletes its folder recursively
        /// and removes it from the list. The function returns before changing the list if the
        /// folder is absent.
        /// </summary>
        public void LuaRemove_Click()
        {
            object selected = listBoxEnvironmentSelect.SelectedItem;
            if (!(selected is string))
                return;

            LuaEnvironment environment = listBoxEnvironmentSelect.GetEnvironment((string)selected);

            DialogResult result = MessageBox.Show(ApplicationForm.Singleton,
                "Are you sure you want to remove the \"" + selected + "\" script environment and all the scripts it contains?",
                "Remove Settings", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);

            if (result != DialogResult.OK)
                return;

            environment.StudioForm.StopEnvironment();
            // Cleared before Close is called on the removed studio.
            environment.StudioForm.RedisplayAppliationForm = false;
            environment.StudioForm.Close();

            string path = Configuration.ConfigFolderPath + Path.DirectorySeparatorChar + "ScriptConsoles" + Path.DirectorySeparatorChar;
            path += (string) selected;

            if (!Directory.Exists(path))
                return;

            Directory.Delete(path, true);
            listBoxEnvironmentSelect.RemoveScriptEnvironment((string)selected);
            environment.StudioForm.PageLoaded -= StudioForm_PageLoaded;
        }
//      Rename script environment
        private void toolStripButtonRenameScriptEnvironment_Click(object sender, EventArgs e)
        {
            LuaRename_Click();
        }

        public void LuaRename_Click()
        {
            LuaRename_Click(false);
        }

        /// <summary>
        /// wasRunning carries the original running state into retries. By the time of a retry the
        /// environment is already stopped, so IsLuaRunning alone would lose it.
        /// </summary>
        private void LuaRename_Click(bool wasRunning)
        {
            object selected = listBoxEnvironmentSelect.SelectedItem;
            if (!(selected is string))
                return;

            LuaEnvironment environment = listBoxEnvironmentSelect.GetEnvironment((string)selected);

            bool runningState = environment.StudioForm.IsLuaRunning;
            if (runningState)
            {
                DialogResult result = MessageBox.Show(ApplicationForm.Singleton,
                    "If you want to rename \"" + (string)selected + "\", the script environment must be temporarily stopped before renaming. Do you want to stop the script environment and proceed?",
                    "Rename Script Environment", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);

                if (result != DialogResult.OK)
                    return;

                environment.StudioForm.StopEnvironment();
            }
            // runningState now means the environment was running before this rename began, whether
            // in this call or in an earlier attempt.
            runningState |= wasRunning;

            NameInputForm inputForm = new NameInputForm("Rename Environment",
                "Enter a new name for this script environment", (string)selected);

            if (inputForm.ShowDialog(this) == DialogResult.OK)
            {
                // A blank name, a name that already exists and a move that throws each show an
                // error and reopen the prompt, passing the running state along.
                if (inputForm.NameText.Equals(""))
                {
                    MessageBox.Show(ApplicationForm.Singleton, "Invalid script name, name can't be blank", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    LuaRename_Click(runningState); // recursive
                    return;
                }

                // Rename script environment
                string scriptConsolesPath = Configuration.ConfigFolderPath + Path.DirectorySeparatorChar + "ScriptConsoles" + Path.DirectorySeparatorChar;
                string oldFullPath = scriptConsolesPath + (string) selected;
                string newFullPath = scriptConsolesPath + inputForm.NameText;


                // If the old folder is missing, the function returns without renaming and without
                // restarting the environment.
                if (!Directory.Exists(oldFullPath))
                    return;

                if (Directory.Exists(newFullPath))
                {
                    MessageBox.Show(ApplicationForm.Singleton, "A script environment with that name already exists", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    LuaRename_Click(runningState); // recursive
                    return;
                }
                
                try
                {
                    Directory.Move(oldFullPath, newFullPath);
                }
                catch (Exception)
                {
                    MessageBox.Show(ApplicationForm.Singleton, "The script environment name you provided, is invalid. Trying removing special characters.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    LuaRename_Click(runningState); // recursive
                    return;
                }
                // The studio is repointed at the moved folder and told whether to run again; only
                // then is the list entry renamed.
                environment.StudioForm.ChangeEnvironment(newFullPath, runningState);
                listBoxEnvironmentSelect.RenameEnvironment((string) selected, inputForm.NameText);
            }
            else if (runningState)
            {
                environment.StudioForm.StartEnvironment();
            }
        }
        
//      To handle key press event for enter from quick start LBox
        private void listBoxQuickLaunch_KeyPress(object sender, KeyPressEventArgs e)
        {
          // Launch if return/enter
            if((e.KeyChar == '\r') && (listBoxQuickLaunch.SelectedIndex >= 0))
            {
                // KeyChar '\r' is the Enter key. A selection is required because LaunchQuickStart
                // reads SelectedItem.
                LaunchQuickStart();
            }
        }

//      To handle double click from quick start LBox
        private void listBoxQuickLaunch_MouseDoubleClick(object sender, MouseEventArgs e)
        {
          // Launch!
            if (listBoxQuickLaunch.SelectedIndex >= 0)
                LaunchQuickStart();
        }

        /// <summary>
        /// Lists the methods of quick-start entries whose StudioForm is the selected studio,
        /// compared by reference.
        /// </summary>
        private void LoadQuickStartList()
        {
            listBoxQuickLaunch.Items.Clear();
            
            foreach( QuickStartInternal.QuickStartEntry entry in QuickStartInternal.Entries)
            {
                if( entry.StudioForm == Studio)
                {
                    listBoxQuickLaunch.Items.Add(entry.Method);
                }
            }
        }

        /// <summary>
        /// Clears the quick-launch selection and moves focus to the script list before running. The
        /// method name becomes a call, so "OnStart" runs as "OnStart()".
        /// </summary>
        private void LaunchQuickStart()
        {
            string method = (string)listBoxQuickLaunch.SelectedItem;
            listBoxQuickLaunch.SelectedItem = null;

            listBoxScriptOrder.Focus();
            
            // Launch the selected method
            Studio.ScriptExecute( method+"()");
        }

        /// <summary>
        /// Disposes the designer component container, when there is one, before the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the split layout: environments and toolbar on the left, scripts, their buttons
        /// and the quick-launch box on the right. Most controls start disabled until an environment
        /// is selected, and all event handlers are wired here, before the constructor selects an
        /// environment.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(LuaScriptPanel));
            this.listBoxScriptOrder = new ListBox();
            this.splitContainer1 = new SplitContainer();
            this.listBoxEnvironmentSelect = new ScriptListBox();
            this.toolStrip1 = new ToolStrip();
            this.toolStripButtonAddScriptEnvironment = new ToolStripButton();
            this.toolStripButtonRemoveScriptEnvironment = new ToolStripButton();
            this.toolStripButtonRenameScriptEnvironment = new ToolStripButton();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.toolStripButtonViewConsole = new ToolStripButton();
            this.toolStripButtonToggleEnvironment = new ToolStripButton();
            this.toolStripButtonScriptRestart = new ToolStripButton();
            this.groupBox1 = new GroupBox();
            this.listBoxQuickLaunch = new ListBox();
            this.buttonDelete = new ButtonEx();
            this.buttonMoveSelectedDown = new ButtonEx();
            this.buttonEditScript = new ButtonEx();
            this.buttonMoveSelectedUp = new ButtonEx();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // listBoxScriptOrder
            // 
            this.listBoxScriptOrder.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.listBoxScriptOrder.Enabled = false;
            this.listBoxScriptOrder.FormattingEnabled = true;
            this.listBoxScriptOrder.HorizontalScrollbar = true;
            this.listBoxScriptOrder.Location = new Point(12, 25);
            this.listBoxScriptOrder.Name = "listBoxScriptOrder";
            this.listBoxScriptOrder.Size = new Size(272, 303);
            this.listBoxScriptOrder.TabIndex = 1;
            this.listBoxScriptOrder.SelectedIndexChanged += new EventHandler(this.listBoxScriptOrder_SelectedIndexChanged);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = DockStyle.Fill;
            this.splitContainer1.Location = new Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.listBoxEnvironmentSelect);
            this.splitContainer1.Panel1.Controls.Add(this.toolStrip1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.groupBox1);
            this.splitContainer1.Panel2.Controls.Add(this.buttonDelete);
            this.splitContainer1.Panel2.Controls.Add(this.buttonMoveSelectedDown);
            this.splitContainer1.Panel2.Controls.Add(this.buttonEditScript);
            this.splitContainer1.Panel2.Controls.Add(this.buttonMoveSelectedUp);
            this.splitContainer1.Panel2.Controls.Add(this.listBoxScriptOrder);
            this.splitContainer1.Size = new Size(651, 337);
            this.splitContainer1.SplitterDistance = 162;
            this.splitContainer1.TabIndex = 15;
            // 
            // listBoxEnvironmentSelect
            // 
            this.listBoxEnvironmentSelect.Dock = DockStyle.Fill;
            this.listBoxEnvironmentSelect.FormattingEnabled = true;
            this.listBoxEnvironmentSelect.Location = new Point(0, 25);
            this.listBoxEnvironmentSelect.Name = "listBoxEnvironmentSelect";
            this.listBoxEnvironmentSelect.Size = new Size(162, 303);
            this.listBoxEnvironmentSelect.TabIndex = 14;
            this.listBoxEnvironmentSelect.SelectedIndexChanged += new EventHandler(this.listBoxEnvironmentSelect_SelectedIndexChanged);
            // 
            // toolStrip1
            // 
            this.toolStrip1.GripStyle = ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new ToolStripItem[] {
            this.toolStripButtonAddScriptEnvironment,
            this.toolStripButtonRemoveScriptEnvironment,
            this.toolStripButtonRenameScriptEnvironment,
            this.toolStripSeparator1,
            this.toolStripButtonViewConsole,
            this.toolStripButtonToggleEnvironment,
            this.toolStripButtonScriptRestart});
            this.toolStrip1.Location = new Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new Size(162, 25);
            this.toolStrip1.TabIndex = 0;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // toolStripButtonAddScriptEnvironment
            // 
            this.toolStripButtonAddScriptEnvironment.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonAddScriptEnvironment.Image = ((Image)(resources.GetObject("toolStripButtonAddScriptEnvironment.Image")));
            this.toolStripButtonAddScriptEnvironment.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonAddScriptEnvironment.Name = "toolStripButtonAddScriptEnvironment";
            this.toolStripButtonAddScriptEnvironment.Size = new Size(23, 22);
            this.toolStripButtonAddScriptEnvironment.Text = "Create a new Lua script environment";
            this.toolStripButtonAddScriptEnvironment.Click += new EventHandler(this.toolStripButtonAddScriptEnvironment_Click);
            // 
            // toolStripButtonRemoveScriptEnvironment
            // 
            this.toolStripButtonRemoveScriptEnvironment.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonRemoveScriptEnvironment.Enabled = false;
            this.toolStripButtonRemoveScriptEnvironment.Image = ((Image)(resources.GetObject("toolStripButtonRemoveScriptEnvironment.Image")));
            this.toolStripButtonRemoveScriptEnvironment.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonRemoveScriptEnvironment.Name = "toolStripButtonRemoveScriptEnvironment";
            this.toolStripButtonRemoveScriptEnvironment.Size = new Size(23, 22);
            this.toolStripButtonRemoveScriptEnvironment.Text = "Delete script environment";
            this.toolStripButtonRemoveScriptEnvironment.Click += new EventHandler(this.toolStripButtonRemoveScriptEnvironment_Click);
            // 
            // toolStripButtonRenameScriptEnvironment
            // 
            this.toolStripButtonRenameScriptEnvironment.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonRenameScriptEnvironment.Enabled = false;
            this.toolStripButtonRenameScriptEnvironment.Image = ((Image)(resources.GetObject("toolStripButtonRenameScriptEnvironment.Image")));
            this.toolStripButtonRenameScriptEnvironment.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonRenameScriptEnvironment.Name = "toolStripButtonRenameScriptEnvironment";
            this.toolStripButtonRenameScriptEnvironment.Size = new Size(23, 22);
            this.toolStripButtonRenameScriptEnvironment.Text = "Rename script environment";
            this.toolStripButtonRenameScriptEnvironment.Click += new EventHandler(this.toolStripButtonRenameScriptEnvironment_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new Size(6, 25);
            // 
            // toolStripButtonViewConsole
            // 
            this.toolStripButtonViewConsole.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonViewConsole.Enabled = false;
            this.toolStripButtonViewConsole.Image = ((Image)(resources.GetObject("toolStripButtonViewConsole.Image")));
            this.toolStripButtonViewConsole.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonViewConsole.Name = "toolStripButtonViewConsole";
            this.toolStripButtonViewConsole.Size = new Size(23, 22);
            this.toolStripButtonViewConsole.Text = "View Console";
            this.toolStripButtonViewConsole.Click += new EventHandler(this.toolStripButtonViewConsole_Click);
            // 
            // toolStripButtonToggleEnvironment
            // 
            this.toolStripButtonToggleEnvironment.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonToggleEnvironment.Enabled = false;
            this.toolStripButtonToggleEnvironment.Image = ((Image)(resources.GetObject("toolStripButtonToggleEnvironment.Image")));
            this.toolStripButtonToggleEnvironment.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonToggleEnvironment.Name = "toolStripButtonToggleEnvironment";
            this.toolStripButtonToggleEnvironment.Size = new Size(23, 22);
            this.toolStripButtonToggleEnvironment.Text = "Disable Environment";
            this.toolStripButtonToggleEnvironment.Click += new EventHandler(this.toolStripButtonToggleEnvironment_Click);
            // 
            // toolStripButtonScriptRestart
            // 
            this.toolStripButtonScriptRestart.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonScriptRestart.Enabled = false;
            this.toolStripButtonScriptRestart.Image = ((Image)(resources.GetObject("toolStripButtonScriptRestart.Image")));
            this.toolStripButtonScriptRestart.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonScriptRestart.Name = "toolStripButtonScriptRestart";
            this.toolStripButtonScriptRestart.Size = new Size(23, 22);
            this.toolStripButtonScriptRestart.Text = "Restart Environment";
            this.toolStripButtonScriptRestart.Click += new EventHandler(this.toolStripButtonScriptRestart_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.listBoxQuickLaunch);
            this.groupBox1.Location = new Point(302, 184);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(166, 146);
            this.groupBox1.TabIndex = 15;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Quick Launch";
            // 
            // listBoxQuickLaunch
            // 
            this.listBoxQuickLaunch.FormattingEnabled = true;
            this.listBoxQuickLaunch.Location = new Point(7, 16);
            this.listBoxQuickLaunch.Name = "listBoxQuickLaunch";
            this.listBoxQuickLaunch.Size = new Size(154, 121);
            this.listBoxQuickLaunch.TabIndex = 0;
            this.listBoxQuickLaunch.KeyPress += new KeyPressEventHandler(this.listBoxQuickLaunch_KeyPress);
            this.listBoxQuickLaunch.MouseDoubleClick += new MouseEventHandler(this.listBoxQuickLaunch_MouseDoubleClick);
            // 
            // buttonDelete
            // 
            this.buttonDelete.Enabled = false;
            this.buttonDelete.Image = Resources.Delete;
            this.buttonDelete.Location = new Point(290, 56);
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.Size = new Size(25, 23);
            this.buttonDelete.TabIndex = 12;
            this.buttonDelete.TooltipText = "Delete Script";
            this.buttonDelete.TransparentColor = Color.FromArgb(192, 192, 192);
            this.buttonDelete.UseVisualStyleBackColor = true;
            this.buttonDelete.Click += new EventHandler(this.buttonDelete_Click);
            // 
            // buttonMoveSelectedDown
            // 
            this.buttonMoveSelectedDown.Enabled = false;
            this.buttonMoveSelectedDown.Image = Resources.ArrowDown;
            this.buttonMoveSelectedDown.Location = new Point(290, 131);
            this.buttonMoveSelectedDown.Name = "buttonMoveSelectedDown";
            this.buttonMoveSelectedDown.Size = new Size(25, 23);
            this.buttonMoveSelectedDown.TabIndex = 5;
            this.buttonMoveSelectedDown.TooltipText = "Moves the selected script down";
            this.buttonMoveSelectedDown.TransparentColor = Color.FromArgb(192, 192, 192);
            this.buttonMoveSelectedDown.UseVisualStyleBackColor = true;
            this.buttonMoveSelectedDown.Click += new EventHandler(this.buttonMoveSelectedDown_Click);
            // 
            // buttonEditScript
            // 
            this.buttonEditScript.Enabled = false;
            this.buttonEditScript.Image = Resources.EditCodeOrig;
            this.buttonEditScript.Location = new Point(290, 27);
            this.buttonEditScript.Name = "buttonEditScript";
            this.buttonEditScript.Size = new Size(25, 23);
            this.buttonEditScript.TabIndex = 14;
            this.buttonEditScript.TooltipText = "Edit Script";
            this.buttonEditScript.TransparentColor = Color.FromArgb(192, 192, 192);
            this.buttonEditScript.UseVisualStyleBackColor = true;
            this.buttonEditScript.Click += new EventHandler(this.buttonEditScript_Click);
            // 
            // buttonMoveSelectedUp
            // 
            this.buttonMoveSelectedUp.Enabled = false;
            this.buttonMoveSelectedUp.Image = Resources.ArrowUp;
            this.buttonMoveSelectedUp.Location = new Point(290, 102);
            this.buttonMoveSelectedUp.Name = "buttonMoveSelectedUp";
            this.buttonMoveSelectedUp.Size = new Size(25, 23);
            this.buttonMoveSelectedUp.TabIndex = 4;
            this.buttonMoveSelectedUp.TooltipText = "Moves the selected script up";
            this.buttonMoveSelectedUp.TransparentColor = Color.FromArgb(192, 192, 192);
            this.buttonMoveSelectedUp.UseVisualStyleBackColor = true;
            this.buttonMoveSelectedUp.Click += new EventHandler(this.buttonMoveSelectedUp_Click);
            // 
            // LuaScriptPanel
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Name = "LuaScriptPanel";
            this.Size = new Size(651, 337);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

    }

}
