/*
 * Hosts the application's main tab control with its five content pages and gives the rest of the
 * program static access to them. The single instance registers itself as Singleton in its
 * constructor. The static page properties reach the pages through it by building a keyed
 * PanelContainer on each call. Tab switching requested by other code is routed to
 * ApplicationForm.Singleton, while a selection change here moves focus into the string or key
 * mapping panel.
 */
namespace KeyboardOverdrive.Panels
{
    using KeyboardOverdrive.Common;
    using KeyboardOverdrive.Common.LuaAPI;
    using KeyboardOverdrive.Controls;
    using KeyboardOverdrive.Forms;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class ApplicationContentPanel : UserControl    {
		private IContainer components;
		private TabControl tabControl;
        private System.Windows.Forms.TabPage tabPageString;
        private System.Windows.Forms.TabPage tabPageMappings;
        private System.Windows.Forms.TabPage tabPageScripts;
        private System.Windows.Forms.TabPage tabPageStart;
        private System.Windows.Forms.TabPage tabPageSettings;
        private StartPagePanel startPage;
        private LuaScriptPanel luaScriptPanel1;
        private System.Windows.Forms.ImageList imageListTabControl;
        private AppConfigPanel appConfigPanel;
        private RemappingPanel remappingPanel;
        private StringSubstitutionPanel stringSubstitutionPanel;
        /// <summary>
        /// Set by the constructor and cleared by Dispose; the static page properties need it to be
        /// set.
        /// </summary>
        public static ApplicationContentPanel Singleton { get; private set; }

        /// <summary>
        /// Each static page property looks its panel up by string key in a newly built
        /// PanelContainer and casts it, so the key must match the one used in Panels.
        /// </summary>
        public static StartPagePanel StartPage {
            get { return (StartPagePanel)Panels["StartPage"]; }
        }

        public static RemappingPanel RemappingPage {
            get { return (RemappingPanel)Panels["Remapping"]; }
        }

        public static StringSubstitutionPanel StringSubstitutionPage {
            get { return (StringSubstitutionPanel)Panels["StringMacro"]; }
        }

        public static LuaScriptPanel ScriptPage {
            get { return (LuaScriptPanel)Panels["Script"]; }
        }

        public static AppConfigPanel ConfigPage {
            get { return (AppConfigPanel)Panels["Config"]; }
        }

        /// <summary>
        /// Reads and sets the selected tab of the inner tab control, not the control's own position
        /// in the tab order.
        /// </summary>
        public int TabIndex {
            get { return this.tabControl.SelectedIndex; }
            set {
                tabControl.SelectedIndex = value;
            }
        }
        /// <summary>
        /// The case labels are Tab values compared against the selected index. Only the string
        /// substitution and key mapping tabs move focus into their panels.
        /// </summary>
        private void tabControl_SelectedIndexChanged(object sender, EventArgs e)        {
            switch (this.tabControl.SelectedIndex)
            {
                case Tab.StringMacros:
                    this.stringSubstitutionPanel.Focus();
                    break;
                case Tab.KeyMappings:
                    this.remappingPanel.Focus();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Builds a new container on every access from the Singleton's fields, pairing each Tab
        /// value with a string key and its panel.
        /// </summary>
        public static PanelContainer Panels {
            get {
                PanelContainer panels = new PanelContainer();
                panels.Add(Tab.StartPage, "StartPage", Singleton.startPage);
                panels.Add(Tab.StringMacros, "StringMacro", Singleton.stringSubstitutionPanel);
                panels.Add(Tab.KeyMappings, "Remapping", Singleton.remappingPanel);
                panels.Add(Tab.Scripts, "Script", Singleton.luaScriptPanel1);
                panels.Add(Tab.Settings, "Config", Singleton.appConfigPanel);
                return panels;
            }
        }

        /// <summary>
        /// Only one instance may exist at a time; a second construction throws until the first has
        /// been disposed.
        /// </summary>
        public ApplicationContentPanel()        {
            if (Singleton != null)
            {
                throw new Exception("Trying to instance application panel multiple times");
            }

            Singleton = this;
            this.InitializeComponent();
            // Runs after InitializeComponent because the images are loaded from resources there.
            // The light grey background of each tab icon becomes transparent.
            ConfigureImageListTransparency(this.imageListTabControl, Color.FromArgb(192, 192, 192));
        }

        public void ApplicationContentPanel_Load(object sender, EventArgs e)
        {
        }

        
        /// <summary>
        /// Each image is copied into a new Bitmap, the background colour is made transparent, and
        /// the copy is put back at the same index.
        /// </summary>
        private void ConfigureImageListTransparency(ImageList imageList, Color background)
        {
            for (int i = 0; i < imageList.Images.Count; i++)
            {
                Bitmap bmp = new Bitmap(imageList.Images[i]);
                bmp.MakeTransparent(background);
                imageList.Images[i] = bmp;
            }
        }

        /// <summary>
        /// Loads stored data into the string substitution, remapping and settings panels; the start
        /// and script pages are not loaded here.
        /// </summary>
        public void InitializePanels() {
            this.stringSubstitutionPanel.LoadStringSubstitutions();
            this.remappingPanel.LoadRemappings();
            this.appConfigPanel.LoadProgramConfiguration();
        }

        /// <summary>
        /// Tab selection goes through the application form's SwitchTo rather than through the tab
        /// control directly.
        /// </summary>
        public void SelectStartPageTab() {
            ApplicationForm.Singleton.SwitchTo(Tab.StartPage);
        }

        public void SelectStringReplaceTab() {
            ApplicationForm.Singleton.SwitchTo(Tab.StringMacros);
        }

        public void SelectRemappingTab() {
            ApplicationForm.Singleton.SwitchTo(Tab.KeyMappings);
        }

        public void SelectScriptsTab() {
            ApplicationForm.Singleton.SwitchTo(Tab.Scripts);
        }

        public void SelectConfigTab() {
            ApplicationForm.Singleton.SwitchTo(Tab.Settings);
        }

        /// <summary>
        /// Shows the subject in the application form's help view and records the request in the
        /// default log.
        /// </summary>
        public void ShowHelp(string subject) {
            ApplicationForm.Singleton.Help.SelectSubject(subject);
            Logger.WriteToLog("default.log", "Show Help: " + subject);

        }
        public void WriteToStatusbar(string message) {
        }

        public void SaveWebCache() {
        }

        public void SizeControls() {

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
            // Cleared after disposal so that a new panel can be constructed.
            Singleton = null;
        }

        /// <summary>
        /// Builds the five tab pages in the order Start, String Substitution, Input Remapping,
        /// Scripts and Settings. Each page holds one docked panel and an icon from
        /// imageListTabControl.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ApplicationContentPanel));
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabPageStart = new System.Windows.Forms.TabPage();
            this.startPage = new KeyboardOverdrive.Panels.StartPagePanel();
            this.tabPageString = new System.Windows.Forms.TabPage();
            this.stringSubstitutionPanel = new KeyboardOverdrive.Panels.StringSubstitutionPanel();
            this.tabPageMappings = new System.Windows.Forms.TabPage();
            this.remappingPanel = new KeyboardOverdrive.Panels.RemappingPanel();
            this.tabPageScripts = new System.Windows.Forms.TabPage();
            this.luaScriptPanel1 = new KeyboardOverdrive.Panels.LuaScriptPanel();
            this.tabPageSettings = new System.Windows.Forms.TabPage();
            this.appConfigPanel = new KeyboardOverdrive.Panels.AppConfigPanel();
            this.imageListTabControl = new System.Windows.Forms.ImageList(this.components);
            this.tabControl.SuspendLayout();
            this.tabPageStart.SuspendLayout();
            this.tabPageString.SuspendLayout();
            this.tabPageMappings.SuspendLayout();
            this.tabPageScripts.SuspendLayout();
            this.tabPageSettings.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.tabPageStart);
            this.tabControl.Controls.Add(this.tabPageString);
            this.tabControl.Controls.Add(this.tabPageMappings);
            this.tabControl.Controls.Add(this.tabPageScripts);
            this.tabControl.Controls.Add(this.tabPageSettings);
            this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl.ImageList = this.imageListTabControl;
            this.tabControl.Location = new System.Drawing.Point(0, 0);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(651, 415);
            this.tabControl.TabIndex = 0;
            this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
            // 
            // tabPageStart
            // 
            this.tabPageStart.Controls.Add(this.startPage);
            this.tabPageStart.ImageIndex = 0;
            this.tabPageStart.Location = new System.Drawing.Point(4, 23);
            this.tabPageStart.Name = "tabPageStart";
            this.tabPageStart.Size = new System.Drawing.Size(643, 388);
            this.tabPageStart.TabIndex = 4;
            this.tabPageStart.Text = "Start Page";
            this.tabPageStart.UseVisualStyleBackColor = true;
            // 
            // startPage
            // 
            this.startPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.startPage.Location = new System.Drawing.Point(0, 0);
            this.startPage.Name = "startPage";
            this.startPage.Size = new System.Drawing.Size(643, 388);
            this.startPage.TabIndex = 0;
            // 
            // tabPageString
            // 
            this.tabPageString.Controls.Add(this.stringSubstitutionPanel);
            this.tabPageString.ImageIndex = 1;
            this.tabPageString.Location = new System.Drawing.Point(4, 23);
            this.tabPageString.Name = "tabPageString";
            this.tabPageString.Size = new System.Drawing.Size(643, 388);
            this.tabPageString.TabIndex = 0;
            this.tabPageString.Text = "String Substitution";
            this.tabPageString.UseVisualStyleBackColor = true;
            // 
            // stringSubstitutionPanel
            // 
            this.stringSubstitutionPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.stringSubstitutionPanel.Location = new System.Drawing.Point(0, 0);
            this.stringSubstitutionPanel.Name = "stringSubstitutionPanel";
            this.stringSubstitutionPanel.Size = new System.Drawing.Size(643, 388);
            this.stringSubstitutionPanel.TabIndex = 0;
            // 
            // tabPageMappings
            // 
            this.tabPageMappings.Controls.Add(this.remappingPanel);
            this.tabPageMappings.ImageIndex = 2;
            this.tabPageMappings.Location = new System.Drawing.Point(4, 23);
            this.tabPageMappings.Name = "tabPageMappings";
            this.tabPageMappings.Size = new System.Drawing.Size(643, 388);
            this.tabPageMappings.TabIndex = 2;
            this.tabPageMappings.Text = "Input Remapping";
            this.tabPageMappings.UseVisualStyleBackColor = true;
            // 
            // remappingPanel
            // 
            this.remappingPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.remappingPanel.Location = new System.Drawing.Point(0, 0);
            this.remappingPanel.Name = "remappingPanel";
            this.remappingPanel.Size = new System.Drawing.Size(643, 388);
            this.remappingPanel.TabIndex = 0;
            // 
            // tabPageScripts
            // 
            this.tabPageScripts.Controls.Add(this.luaScriptPanel1);
            this.tabPageScripts.ImageIndex = 4;
            this.tabPageScripts.Location = new System.Drawing.Point(4, 23);
            this.tabPageScripts.Name = "tabPageScripts";
            this.tabPageScripts.Size = new System.Drawing.Size(643, 388);
            this.tabPageScripts.TabIndex = 3;
            this.tabPageScripts.Text = "Scripts";
            this.tabPageScripts.UseVisualStyleBackColor = true;
            // 
            // luaScriptPanel1
            // 
            this.luaScriptPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.luaScriptPanel1.Location = new System.Drawing.Point(0, 0);
            this.luaScriptPanel1.Name = "luaScriptPanel1";
            this.luaScriptPanel1.Size = new System.Drawing.Size(643, 388);
            this.luaScriptPanel1.TabIndex = 0;
            // 
            // tabPageSettings
            // 
            this.tabPageSettings.Controls.Add(this.appConfigPanel);
            this.tabPageSettings.ImageIndex = 5;
            this.tabPageSettings.Location = new System.Drawing.Point(4, 23);
            this.tabPageSettings.Name = "tabPageSettings";
            this.tabPageSettings.Size = new System.Drawing.Size(643, 388);
            this.tabPageSettings.TabIndex = 6;
            this.tabPageSettings.Text = "Settings";
            this.tabPageSettings.ToolTipText = "Program Settings";
            this.tabPageSettings.UseVisualStyleBackColor = true;
            // 
            // appConfigPanel
            // 
            this.appConfigPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.appConfigPanel.Location = new System.Drawing.Point(0, 0);
            this.appConfigPanel.Name = "appConfigPanel";
            this.appConfigPanel.Size = new System.Drawing.Size(643, 388);
            this.appConfigPanel.TabIndex = 0;
            // 
            // imageListTabControl
            // 
            this.imageListTabControl.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListTabControl.ImageStream")));
            this.imageListTabControl.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListTabControl.Images.SetKeyName(0, "Home.bmp");
            this.imageListTabControl.Images.SetKeyName(1, "String.bmp");
            this.imageListTabControl.Images.SetKeyName(2, "Earth.bmp");
            this.imageListTabControl.Images.SetKeyName(3, "LightningBolt-Basic.bmp");
            this.imageListTabControl.Images.SetKeyName(4, "gear_32.bmp");
            this.imageListTabControl.Images.SetKeyName(5, "ProgramFrame-Settings.bmp");
            this.imageListTabControl.Images.SetKeyName(6, "HelpFile.bmp");
            this.imageListTabControl.Images.SetKeyName(7, "Debug.bmp");
            // 
            // ApplicationContentPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabControl);
            this.Name = "ApplicationContentPanel";
            this.Size = new System.Drawing.Size(651, 415);
            this.Load += new System.EventHandler(this.ApplicationContentPanel_Load);
            this.tabControl.ResumeLayout(false);
            this.tabPageStart.ResumeLayout(false);
            this.tabPageString.ResumeLayout(false);
            this.tabPageMappings.ResumeLayout(false);
            this.tabPageScripts.ResumeLayout(false);
            this.tabPageSettings.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
