/*
 * The program's main window, which normally stays hidden and lives as an icon in the notification
 * area. The constructor sets the static Singleton, builds the designer components and the tray
 * menu, starts the input and window helpers, creates the capture macros and starts the macro
 * thread. Load keeps the form minimized and hidden, starts the remapping scripts and shows a
 * balloon tip. Show and hide requests from the tray go through ToggleState, SwitchTo and ShowNow,
 * and each one follows Configuration.DisableHideOnMinimize for taskbar presence. A close request
 * passes through ConfirmExit, which works with Program's static exit flags and shuts down the Lua
 * environments, and a 200 ms timer raises the static ForegroundWindowChanged event.
 */
namespace KeyboardOverdrive.Forms
{
    #region Using Directives

    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Threading;
    using System.Windows.Forms;

    using KeyboardOverdrive.Classes;
    using KeyboardOverdrive.Common.Config;
    using KeyboardOverdrive.Common.LuaAPI;
    using KeyboardOverdrive.Controls;
    using KeyboardOverdrive.Game;
    using KeyboardOverdrive.Macros;
    using KeyboardOverdrive.Monitor;
    using KeyboardOverdrive.Panels;

    using Keys = System.Windows.Forms.Keys;

    #endregion Using Directives

    /// <summary>
    /// Other code reaches the one live instance through the static Singleton, the static
    /// DisplayForm and the static ForegroundWindow members.
    /// </summary>
    public class ApplicationForm : Form
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationForm"/> class.
        /// </summary>
        public ApplicationForm()
        {
            // Only one instance may exist at a time. A second construction throws before any
            // setup, and outside the try, so the caller sees the exception. Dispose clears
            // Singleton, which allows a later instance.
            if (Singleton == null)
            {
                Singleton = this;
            }
            else
            {
                throw new Exception("Trying to instance multiple application forms");
            }

            // Any failure during setup is shown in a message box with its stack trace and then
            // swallowed, so the form can end up only partly initialized.
            try
            {
                InitializeComponent();

                // The tray menu needs ContentPanel, and that panel is only created inside
                // InitializeComponent, so this call must come after it.
                this.notifyIconSystemTray.ContextMenu = new TrayContextMenu(
                    this.ContentPanel, 
                    this.notifyIconSystemTray);

                this.notifyIconSystemTray.Visible = true;

                this.InitializeGameController();

                // The Mouse, Keyboard and Window helpers are started before any macro object below
                // is created or enabled.
                Mouse.Init();
                Keyboard.Init();
                Window.Init();

                // The sticky-keys macro is built with the components container, the same one the
                // tray icon, timer and controller manager use.
                this.StickyKeysMacro = new StickyKeys(this.components) { Enabled = true };

                this.ContentPanel.InitializePanels();
                // Macro event handlers are wired only after the content panels are initialized.
                MacroManager.InitializeEventHandlers();

                /* Debug */
                HookManager.Exception += this.HookManager_Exception;

                this.FormClosed += this.ApplicationForm_FormClosed;

                // The mouse-position capture is bound to Ctrl+Alt plus the numeric keypad Add key
                // but starts disabled. The text capture uses Ctrl+Alt+Z and starts enabled, and
                // ChangeTextCaptureKey can rebind it later.
                this.mousePostionCapture = new MouseCaptureMacro(Keys.Add, Keys.Control | Keys.Alt)
                               {
                                   Enabled = false 
                               };

                this.textCapture = new TextCaptureMacro(Keys.Z, Keys.Control | Keys.Alt) { Enabled = true };

                /* Start the Macro thread */
                MacroManager.StartMacrosThread();

                // The start page's script events are hooked only after the macro thread has been
                // started.
                ApplicationContentPanel.StartPage.InitializeScriptEvents();

                // The global key hook is what lets F1 open help, see HookManager_KeyDown.
                HookManager.KeyDown += this.HookManager_KeyDown;

                // Taskbar presence follows the hide-on-minimize setting, and ToggleState,
                // SwitchToComplete, ShowNow and the tray Exit and Restart items apply the same
                // check.
                if (!Configuration.DisableHideOnMinimize)
                {
                    this.ShowInTaskbar = false;
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(this, exception.Message + "\n" + exception.StackTrace, "Application Constructor Exception");
            }
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// The same HelpForm instance, created when the form is constructed, is reused by F1 and by
        /// the tray Help item.
        /// </summary>
        public HelpForm Help
        {
            get
            {
                return this.helpForm;
            }
        }

        public ControllerManager ControllerManager
        {
            get
            {
                return this.controllerManager;
            }
        }

        public ApplicationContentPanel ContentPanel
        {
            get
            {
                return this.contentPanel;
            }
        }

        /// <summary>
        /// Set in the constructor and cleared in Dispose. The static helpers and the tray menu
        /// handlers dereference it, so they need a live form.
        /// </summary>
        public static ApplicationForm Singleton { get; private set; }

        #endregion Properties

        #region Fields

        /// <summary>
        /// WM_QUERYENDSESSION is the Windows message sent when the session is ending.
        /// ENDSESSION_CLOSEAPP is the flag bit in its lParam that WndProc tests.
        /// </summary>
        private const int WM_QUERYENDSESSION = 0x0011;

        private const long ENDSESSION_CLOSEAPP = 0x40000000L;

        private IContainer components;

        private ApplicationContentPanel contentPanel;

        private NotifyIcon notifyIconSystemTray;

        private System.Windows.Forms.Timer timerWatchForegroundWindow;

        private ControllerManager controllerManager;

        private Logger logger;

        private HelpForm helpForm = new HelpForm();

        /// <summary>
        /// Set by WndProc when an end-session query carries ENDSESSION_CLOSEAPP.
        /// ApplicationForm_Closing reads it and then resets it.
        /// </summary>
        private bool inWindowsShutdown;

        private bool inDirtyState;

        /// <summary>
        /// Set to true on entry to ConfirmExit and then left true unless the exit is cancelled.
        /// </summary>
        private bool isClosing;

        /// <summary>
        /// Backing delegate for the static ForegroundWindowChanged event, invoked from the
        /// foreground-window timer tick.
        /// </summary>
        private static EventHandler fgWindowChanged;

        /// <summary>
        /// Not configured until the first GetCpuUsage call.
        /// </summary>
        private PerformanceCounter perfCounter = new PerformanceCounter();

        #endregion Fields

        #region Methods

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The container owns the tray icon, the foreground-window timer and the controller
            // manager created in InitializeComponent. Singleton is cleared after base disposal so
            // a new form can be constructed.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
            Singleton = null;
        }

        /// <summary>
        /// The form starts minimized, top-most and out of the taskbar. The foreground-window timer
        /// ticks every 200 ms, and the logger timer is given a 1500 ms interval.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ApplicationForm));
            this.notifyIconSystemTray = new NotifyIcon(this.components);
            this.timerWatchForegroundWindow = new System.Windows.Forms.Timer(this.components);
            this.contentPanel = new ApplicationContentPanel();
            this.controllerManager = new ControllerManager(this.components);
            this.logger = new Logger();
            this.SuspendLayout();
            // 
            // notifyIconSystemTray
            // 
            this.notifyIconSystemTray.BalloonTipIcon = ToolTipIcon.Info;
            this.notifyIconSystemTray.BalloonTipText = "Double click to edit your macros";
            this.notifyIconSystemTray.BalloonTipTitle = "Mellalia Keyboard Overdrive";
            this.notifyIconSystemTray.Icon = (System.Drawing.Icon)resources.GetObject("notifyIconSystemTray.Icon");
            this.notifyIconSystemTray.Text = "Double click to edit your macros";
            this.notifyIconSystemTray.BalloonTipClosed += new EventHandler(this.notifyIconSystemTray_BalloonTipClosed);
            this.notifyIconSystemTray.BalloonTipClicked += new EventHandler(this.notifyIconSystemTray_BalloonTipClicked);
            this.notifyIconSystemTray.MouseDoubleClick += new MouseEventHandler(this.notifyIconSystemTray_MouseDoubleClick);
            // 
            // timerWatchForegroundWindow
            // 
            this.timerWatchForegroundWindow.Enabled = true;
            this.timerWatchForegroundWindow.Interval = 200;
            this.timerWatchForegroundWindow.Tick += new EventHandler(this.timerWatchForegroundWindow_Tick);
            // 
            // contentPanel
            // 
            this.contentPanel.Dock = DockStyle.Fill;
            this.contentPanel.Location = new System.Drawing.Point(0, 0);
            this.contentPanel.Name = "contentPanel";
            this.contentPanel.Size = new System.Drawing.Size(651, 410);
            this.contentPanel.TabIndex = 0;
            // 
            // logger
            // 
            this.logger.Enabled = true;
            this.logger.Interval = 1500;
            this.logger.Tick += new EventHandler(this.logger_Tick);
            // 
            // ApplicationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(651, 410);
            this.Controls.Add(this.contentPanel);
            this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            this.MinimumSize = new System.Drawing.Size(659, 437);
            this.Name = "ApplicationForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Mellalia Keyboard Overdrive";
            this.TopMost = true;
            this.WindowState = FormWindowState.Minimized;
            this.Load += new EventHandler(this.ApplicationForm_Load);
            this.ClientSizeChanged += new EventHandler(this.ApplicationForm_ClientSizeChanged);
            this.Closing += new CancelEventHandler(this.ApplicationForm_Closing);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Runs for global key events. Only when one of this application's forms is active does an
        /// unmodified F1 get marked handled and open a help subject.
        /// </summary>
        private void HookManager_KeyDown(object sender, KeyEventArgs e)
        {
            if (ActiveForm != null)
            {
                if (e.KeyCode == Keys.F1 & e.Modifiers == Keys.None)
                {
                    e.Handled = true;
                    this.Help.SelectSubject("http://help.mellalia.com/");
                }
            }
        }

        /// <summary>
        /// The Help button with the "?" on it was clicked
        /// </summary>
        private void ApplicationForm_HelpButtonClicked(object sender, CancelEventArgs e)
        {
        }

        /// <summary>
        /// The flag is recomputed on every end-session query. For example, an lParam of 0x40000000
        /// gives true and 0 gives false, and in both cases the message still reaches the base
        /// handler.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_QUERYENDSESSION)
            {
                bool logOff = ((long)m.LParam & ENDSESSION_CLOSEAPP) == ENDSESSION_CLOSEAPP;
                this.inWindowsShutdown = logOff;
            }

            base.WndProc(ref m);
        }

        /// <summary>
        /// Shows child modally, owned by Singleton, so it needs a live form.
        /// </summary>
        public static DialogResult DisplayForm(Form child)
        {
            return DisplayForm(Singleton, child);
        }

        /// <summary>
        /// Displays a form ontop of the applicaiton form
        /// main appliction form must be set to disabled to work
        /// as a dialog type application
        /// </summary>
        /// <param name="parent">
        /// parent from
        /// </param>
        /// <param name="child">
        /// child form
        /// </param>
        /// <returns>
        /// Returns the DialogResult from the child form.
        /// Very Experimental do not use(?)
        /// </returns>
        private static DialogResult DisplayForm(Form parent, Form child)
        {
            // Ownership is added before the modal loop and removed once ShowDialog returns, so the
            // child is not left owned after it closes.
            parent.AddOwnedForm(child);
            DialogResult result = child.ShowDialog();
            parent.RemoveOwnedForm(child);
            return result;
        }

        /// <summary>
        /// raised when an exception is internally thrown somewhere in the code
        /// </summary>
        /// <param name="sender">The source object with the exception</param>
        /// <param name="args">Holds information about the event, like the timestamp and source exception object</param>
        private void HookManager_Exception(object sender, ExceptionEventArgs args)
        {
            // Appends the exception message and stack trace to a dedicated log file instead of
            // showing them.
            Logger.WriteToLog(
                "HookManager.Exception.log", 
                "Exception: " + args.SourceException.Message + Environment.NewLine + args.SourceException.StackTrace);
        }

        /// <summary>
        /// raised when the form has been closed
        /// </summary>
        private void ApplicationForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The tray icon is disposed explicitly so it leaves the notification area. A restart
            // requested through the tray Restart item is carried out here, after the form has
            // closed.
            this.notifyIconSystemTray.Dispose();
            if (Program.ExitRestart)
            {
                VistaSecurity.Restart();
            }
        }

        /// <summary>
        /// Subscribes to game controller changes
        /// </summary>
        private void InitializeGameController()
        {
            GameController.GameControllerChanged += GameController_GameControllerChanged;
        }

        private void GameController_GameControllerChanged(GameController gameController)
        {
             
        }

        /// <summary>
        /// raised when the application is loaded into memory and developer control is released back to the operating system
        /// </summary>
        private void ApplicationForm_Load(object sender, EventArgs e)
        {
            // Loads the form straight into the tray, minimized and invisible, and drops TopMost
            // when the configuration disables showing on top.
            Singleton.WindowState = FormWindowState.Minimized;
            if (Configuration.DisableShowOnTop)
            {
                this.TopMost = false;
            }

            this.Visible = false;
            // Remapping scripts start and the Lua on-load notification is sent only once the form
            // has loaded, not in the constructor.
            ApplicationContentPanel.RemappingPage.StartMacroScripts();

            MacroManager.SendLuaOnLoad();

            // The timeout is given in milliseconds, 60000 being 60 seconds, and the icon's
            // designer title and text are shown.
            this.notifyIconSystemTray.ShowBalloonTip(60000);

            new SimpleMacro(Keys.Z, Keys.None).Enabled = true;
        }

        /// <summary>
        /// raised from the ClientSize property changes
        /// </summary>
        private void ApplicationForm_ClientSizeChanged(object sender, EventArgs e)
        {
            this.ApplicationForm_ClientSizeChanged();
        }

        /// <summary>
        /// raised when the Form is given a request to close
        /// </summary>
        private void ApplicationForm_Closing(object sender, CancelEventArgs e)
        {
            // The exit prompt is skipped only for a forced exit that is not flagged as a session
            // end. If the close is not cancelled, the Lua environments are shut down with the
            // forced flag.
            if (!Program.ExitForced || this.inWindowsShutdown)
            {
                e.Cancel = this.ConfirmExit();
            }

            if (!e.Cancel)
            {
                LuaEnvironment.ShutdownEnvironments(Program.ExitForced);
            }

            // Reset so that a later, unrelated close is not treated as a session end.
            this.inWindowsShutdown = false;
        }

        public StickyKeys StickyKeysMacro { get; set; }

        public static bool DisableExitPrompt { get; set; }

        /// <summary>
        /// Confirms the exit of the application (if enabled)
        /// also checks if the user is currently editing a script
        /// and cancels the exit if so.
        /// </summary>
        /// <returns>True if the shutdown was canceled, False otherwise</returns>
        private bool ConfirmExit()
        {
            // Returns true to cancel the close. When the prompt is disabled by configuration it
            // returns false at once and leaves isClosing true.
            bool cancel = false;

            this.isClosing = true;

            if (Configuration.DisablePromptOnExit)
            {
                return cancel;
            }

            // A hidden or unfocused form is made visible, restored and pushed to the foreground
            // first, so the owned message box does not appear behind other windows.
            if (!this.Focused || !this.Visible)
            {
                this.Visible = true;

                if (this.WindowState == FormWindowState.Minimized)
                {
                    this.WindowState = FormWindowState.Normal;
                }

                Win32.ForceSetForegroundWindow(this.Handle);
            }

            // A message set earlier by a caller is kept. With none set, the text depends on
            // ExitRestart: no restart gives the exit question and a restart gives the restart
            // question.
            if (Program.ExitMessage == null && !Program.ExitRestart)
            {
                Program.ExitMessage = "Are you sure you want to exit?";
            }
            else if (Program.ExitMessage == null)
            {
                Program.ExitMessage = "Are you sure you want to restart?";
            }

            if (Program.ExitMessageTitle == null)
            {
                Program.ExitMessageTitle = "Exit Confirmation";
            }

            DialogResult result = MessageBox.Show(
                this, 
                Program.ExitMessage, 
                Program.ExitMessageTitle, 
                MessageBoxButtons.OKCancel, 
                MessageBoxIcon.Question);

            if (result == DialogResult.Cancel)
            {
                cancel = true;
            }
            else
            {
                // On OK, the result of shutting down the Lua environments becomes the return
                // value, so a true result still keeps the application running.
                cancel = LuaEnvironment.ShutdownEnvironments(false);
            }

            // isClosing ends up matching the final decision.
            this.isClosing = !cancel;

            // A cancelled restart clears ExitRestart, so a later plain exit does not restart the
            // program.
            if (Program.ExitRestart)
            {
                if(cancel)
                {
                    Program.ExitRestart = false;
                }
            }

            /* DON'T CHANGE THIS */
            Program.ExitMessage = null;
            Program.ExitMessageTitle = null;

            // Program.ExitMessage and Program.ExitMessageTitle were cleared just above, so custom
            // text applies to one prompt only and the next prompt falls back to the defaults.
            return cancel;
        }

        /// <summary>
        /// Additional actions to be performed when the Form's client size
        /// changes.
        /// </summary>
        private void ApplicationForm_ClientSizeChanged()
        {
            // Whenever the client size changes, the content is resized. When the form is minimized
            // and hide-on-minimize is enabled, it is also hidden so it lives only in the tray.
            this.ContentPanel.SizeControls();

            if (!Configuration.DisableHideOnMinimize && this.WindowState == FormWindowState.Minimized)
            {
                this.Hide();
                this.Visible = false;
            }
        }

        #region System Tray

        private void notifyIconSystemTray_BalloonTipClosed(object sender, EventArgs e)
        {
        }

        private void notifyIconSystemTray_BalloonTipClicked(object sender, EventArgs e)
        {
            // Clicking the balloon brings the application forward through SwitchTo.
            this.SwitchTo();
        }

        private void notifyIconSystemTray_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Double-clicking the tray icon switches between the hidden and the shown state.
            this.ToggleState();
        }

        /// <summary>
        /// A minimized form is brought back through SwitchTo. Otherwise the form is hidden,
        /// minimized and removed from the taskbar when hide-on-minimize is enabled.
        /// </summary>
        public void ToggleState()
        {
            if (Singleton.WindowState == FormWindowState.Minimized)
            {
                this.SwitchTo();
                return;
            }

            Singleton.Visible = false;
            if (!Configuration.DisableHideOnMinimize)
            {
                Singleton.ShowInTaskbar = false;
            }

            Singleton.WindowState = FormWindowState.Minimized;
            Singleton.Hide();
        }

        /// <summary>
        /// SwitchToStart may bring another window forward and return early, but SwitchToComplete
        /// still runs and restores this form to Normal and visible.
        /// </summary>
        public void SwitchTo()
        {
            this.SwitchToStart();
            SwitchToComplete();
        }

        /// <summary>
        /// The content panel's TabIndex is set between the two phases, after the form is shown and
        /// before it is restored and activated.
        /// </summary>
        public void SwitchTo(int tabIndex)
        {
            this.SwitchToStart();
            ApplicationContentPanel.Singleton.TabIndex = tabIndex;
            SwitchToComplete();
        }

        private void SwitchToStart()
        {
            // If GetWindow returns a window for this handle and the form isn't minimized, the form
            // is only forced to the foreground.
            IntPtr children = Win32.GetWindow(this.Handle, 6u);
            if (children != IntPtr.Zero && this.WindowState != FormWindowState.Minimized)
            {
                Win32.ForceSetForegroundWindow(this.Handle);
                return;
            }

            // When the script studio window is visible, it is brought forward instead of the main
            // form.
            LuaNetStudio studioForm = ApplicationContentPanel.RemappingPage.MacroScriptEnvironment.StudioForm;

            /* Bring the form back */
            if (studioForm.Visible)
            {
                studioForm.Show();
                studioForm.Activate();
                Win32.ForceSetForegroundWindow(studioForm.Handle);
                return;
            }

            this.Show();
        }

        private void SwitchToComplete()
        {
            // The form gets a taskbar button while shown only when hide-on-minimize is enabled, to
            // match ToggleState removing it on hide.
            if (!Configuration.DisableHideOnMinimize)
            {
                this.ShowInTaskbar = true;
            }

            this.WindowState = FormWindowState.Normal;
            this.Visible = true;
            this.Activate();
        }

        /// <summary>
        /// Switch to the form from the hidden state
        /// </summary>
        public void ShowNow()
        {
            // Does nothing while the form is minimized. Otherwise it shows, restores and activates
            // the form and forces it to the foreground.
            if (this.WindowState != FormWindowState.Minimized)
            {
                Singleton.Show();
                if (!Configuration.DisableHideOnMinimize)
                {
                    Singleton.ShowInTaskbar = true;
                }

                Singleton.WindowState = FormWindowState.Normal;
                Singleton.Visible = true;
                Singleton.Activate();

                Win32.ForceSetForegroundWindow(this.Handle);
            }
        }

        public void DeliveryTooltipToUser(string title, string message)
        {
            // Uses a 30000 ms, or 30 second, balloon timeout.
            this.DeliveryTooltipToUser(title, message, 30000);
        }

        public void DeliveryTooltipToUser(string title, string message, int interval)
        {
            // The title and text are also stored on the icon, replacing the designer defaults for
            // any later ShowBalloonTip call that passes only a timeout.
            this.notifyIconSystemTray.BalloonTipTitle = title;
            this.notifyIconSystemTray.BalloonTipText = message;
            this.notifyIconSystemTray.ShowBalloonTip(interval, title, message, ToolTipIcon.Info);
        }

        #endregion System Tray

        /// <summary>
        /// Menu positions matter: index 0 is the Open/Hide/Edit Script entry and index 1 is
        /// Register. OnPopup and Open address them by index, so inserting items before them changes
        /// which entries are affected.
        /// </summary>
        public class TrayContextMenu : ContextMenu
        {
            public TrayContextMenu(ApplicationContentPanel contentPanel, NotifyIcon tray)
            {
                this.tray = tray;
                this.applicationContentPanel = contentPanel;

                this.MenuItems.Add("Open", this.Open);
                this.MenuItems[0].DefaultItem = true;

                this.MenuItems.Add("Register", this.Register);


                this.MenuItems.Add("-");

                this.MenuItems.Add("String Substitution", this.StringRepalce);

                this.MenuItems.Add("Input Remapping", this.InputRemapping);

                this.MenuItems.Add("Scripts", this.ShowScripts);

                this.MenuItems.Add("Settings", this.SettingsPage);
                this.MenuItems.Add("Help", this.LaunchHelp);

                this.MenuItems.Add("-");

                this.MenuItems.Add("Check for Update", this.CheckUpdate);
                this.MenuItems.Add("Restart", this.Restart);
                this.MenuItems.Add("Exit", this.Exit);
            }

            protected override void OnPopup(EventArgs e)
            {
                // Each time the menu opens, Register is hidden and the first item's label is
                // recomputed: Edit Script while the studio is visible, otherwise Hide or Open
                // depending on the form's visibility.
                this.MenuItems[1].Visible = false;

                LuaNetStudio studioForm = ApplicationContentPanel.RemappingPage.MacroScriptEnvironment.StudioForm;

                if (studioForm.Visible)
                {
                    this.MenuItems[0].Text = "Edit Script";
                }
                else
                {
                    this.MenuItems[0].Text = Singleton.Visible ? "Hide" : "Open";
                }

                base.OnPopup(e);
            }

            private void Open(object sender, EventArgs e)
            {
                // Dispatches on the label set by OnPopup. Hide hides and minimizes the form. Open
                // and Edit Script both go through SwitchTo, which brings the studio forward when
                // it is visible.
                if (this.MenuItems[0].Text.Equals("Hide"))
                {
                    Singleton.Visible = false;
                    Singleton.WindowState = FormWindowState.Minimized;
                    return;
                }

                Singleton.SwitchTo();
            }

            private void LaunchHelp(object sender, EventArgs e)
            {
                // A minimized help window is shown, restored and activated. Otherwise it is just
                // shown.
                if (Singleton.Help.WindowState == FormWindowState.Minimized)
                {
                    Singleton.Help.Show();
                    Singleton.Help.WindowState = FormWindowState.Normal;
                    Singleton.Help.Visible = true;
                    Singleton.Help.Activate();
                }
                else
                {
                    Singleton.Help.Show();
                }
            }

            private void SettingsPage(object sender, EventArgs e)
            {
                this.applicationContentPanel.SelectConfigTab();
            }

            private void InputRemapping(object sender, EventArgs e)
            {
                this.applicationContentPanel.SelectRemappingTab();
            }

            private void Exit(object sender, EventArgs e)
            {
                // The taskbar button is restored before Close. Close raises Closing, and with it
                // the ConfirmExit prompt.
                if (!Configuration.DisableHideOnMinimize)
                {
                    Singleton.ShowInTaskbar = true;
                }

                Singleton.Close();
            }

            private void Restart(object sender, EventArgs e)
            {
                if (!Configuration.DisableHideOnMinimize)
                {
                    Singleton.ShowInTaskbar = true;
                }

                // The flag is set before Close so that ConfirmExit uses the restart wording and
                // FormClosed calls VistaSecurity.Restart.
                Program.ExitRestart = true;
                Singleton.Close();
            }

            private void Register(object sender, EventArgs e)
            {
            }

            private void ShowScripts(object sender, EventArgs e)
            {
                this.applicationContentPanel.SelectScriptsTab();
            }

            private void StringRepalce(object sender, EventArgs e)
            {
                this.applicationContentPanel.SelectStringReplaceTab();
            }

            private void CheckUpdate(object sender, EventArgs e)
            {
            }

            private NotifyIcon tray;
            private ApplicationContentPanel applicationContentPanel;
        }

        /// <summary>
        /// A static event with explicit accessors over fgWindowChanged. Its sender is the new
        /// foreground window handle, not the form.
        /// </summary>
        public static event EventHandler ForegroundWindowChanged
        {
            add
            {
                fgWindowChanged += value;
            }

            remove
            {
                fgWindowChanged -= value;
            }
        }

        public static IntPtr ForegroundWindow { get; private set; }

        /// <summary>
        /// On the first tick the current foreground window is recorded without raising the event.
        /// Later ticks raise it only for a non-zero, different handle: A to A raises nothing, A to
        /// B raises with B, and A to zero is ignored and keeps A.
        /// </summary>
        private void timerWatchForegroundWindow_Tick(object sender, EventArgs e)
        {
            if (ForegroundWindow == IntPtr.Zero)
            {
                ForegroundWindow = Win32.GetForegroundWindow();
                return;
            }

            IntPtr newFgWindow = Win32.GetForegroundWindow();
            if (newFgWindow != IntPtr.Zero && newFgWindow != ForegroundWindow)
            {
                ForegroundWindow = newFgWindow;
                if (fgWindowChanged != null)
                {
                    fgWindowChanged(newFgWindow, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Keys.None disables the text capture and leaves its previous binding untouched. Any other
        /// key enables it with the given key and modifiers.
        /// </summary>
        public void ChangeTextCaptureKey(Keys key, Keys modifiers)
        {
            if (key == Keys.None)
            {
                this.textCapture.Enabled = false;
            }
            else
            {
                this.textCapture.Enabled = true;
                this.textCapture.HotKey = key;
                this.textCapture.Modifiers = modifiers;
            }
        }

        private void gameControlerEngine1_Tick(object sender, EventArgs e)
        {
           
        }

        private bool isPerfCounterInitialized;

        /// <summary>
        /// On first use the counter is set to the current process's "% Processor Time" instance,
        /// located by process name. Rate counters like this need two samples, so the first
        /// NextValue call normally returns 0.
        /// </summary>
        private float GetCpuUsage()
        {
            if (!this.isPerfCounterInitialized)
            {
                this.perfCounter.CategoryName = "Process";
                this.perfCounter.CounterName = "% Processor Time";
                this.perfCounter.InstanceName = Process.GetCurrentProcess().ProcessName;
                this.isPerfCounterInitialized = true;
            }

            return this.perfCounter.NextValue();
        }

        MouseCaptureMacro mousePostionCapture;
        TextCaptureMacro textCapture;

        /// <summary>
        /// The logger timer disables itself on its first tick, so it fires once, 1500 ms after
        /// being enabled.
        /// </summary>
        private void logger_Tick(object sender, EventArgs e)
        {
            this.logger.Enabled = false;
        }

        #endregion Methods
    }
}
