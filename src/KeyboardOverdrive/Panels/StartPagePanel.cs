using System;
using System.Drawing;
using System.Windows.Forms;
using KeyboardOverdrive.Common.Config;

namespace KeyboardOverdrive.Panels
{
    /// <summary>
    /// The Start Page: the five scripts opened last, each a link that opens it again, and the
    /// script environment actions of the Scripts tab.
    /// </summary>
    public class StartPagePanel : UserControl
    {
        private const int LinkCount = 5;

        private readonly LinkLabel[] recentScripts = new LinkLabel[LinkCount];

        public StartPagePanel()
        {
            GroupBox groupRecent = new GroupBox();
            GroupBox groupEnvironments = new GroupBox();
            groupRecent.Text = "Recent Scripts";
            groupRecent.Location = new Point(12, 12);
            groupRecent.Size = new Size(300, 150);
            groupEnvironments.Text = "Script Environments";
            groupEnvironments.Location = new Point(330, 12);
            groupEnvironments.Size = new Size(300, 150);

            for (int i = 0; i < LinkCount; i++)
            {
                recentScripts[i] = new LinkLabel();
                recentScripts[i].Location = new Point(12, 24 + i * 24);
                recentScripts[i].AutoSize = true;
                recentScripts[i].LinkClicked += RecentScript_LinkClicked;
                groupRecent.Controls.Add(recentScripts[i]);
            }

            AddAction(groupEnvironments, 0, "Add a script environment...", () => ApplicationContentPanel.ScriptPage.LuaAdd_Click());
            AddAction(groupEnvironments, 1, "Rename the selected script environment...", () => ApplicationContentPanel.ScriptPage.LuaRename_Click());
            AddAction(groupEnvironments, 2, "Remove the selected script environment...", () => ApplicationContentPanel.ScriptPage.LuaRemove_Click());

            Controls.Add(groupRecent);
            Controls.Add(groupEnvironments);
        }

        /// <summary>
        /// Shows the recent scripts, and again whenever the Scripts tab opens one.
        /// </summary>
        public void InitializeScriptEvents()
        {
            ApplicationContentPanel.ScriptPage.RecentScriptOpened += ScriptPage_RecentScriptOpened;
            LoadRecentScripts();
        }

        private void ScriptPage_RecentScriptOpened(object sender, EventArgs e)
        {
            LoadRecentScripts();
        }

        private void LoadRecentScripts()
        {
            for (int i = 0; i < LinkCount; i++)
            {
                string link = Configuration.AppConfigFile.GetString("ScriptLinks", "Link" + (i + 1));
                recentScripts[i].Text = link;
                recentScripts[i].Visible = !link.Equals("");
            }
        }

        /// <summary>
        /// Opens the linked script ("Environment\script.lua") in its environment's editor.
        /// </summary>
        private void RecentScript_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            string[] parts = ((LinkLabel)sender).Text.Split('\\');
            if (parts.Length != 2 || !ApplicationContentPanel.ScriptPage.OpenScriptFile(parts[0], parts[1]))
            {
                MessageBox.Show(this, "The script " + ((LinkLabel)sender).Text + " could not be found.", "Recent Scripts", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void AddAction(GroupBox group, int row, string text, Action action)
        {
            LinkLabel link = new LinkLabel();
            link.Text = text;
            link.Location = new Point(12, 24 + row * 24);
            link.AutoSize = true;
            link.LinkClicked += (sender, e) => action();
            group.Controls.Add(link);
        }
    }
}
