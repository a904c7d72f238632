using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using KeyboardOverdrive.Common.Config;
using KeyboardOverdrive.Forms;
using KeyboardOverdrive.Macros;
using KeyboardOverdrive.Macros.Serialized;
using KeyboardOverdrive.Panels;
using Xunit;

namespace KeyboardOverdrive.Tests
{
    [Collection("Program")]
    public class SettingsTests
    {
        private static void AddScope(string scope, ProgramScope program)
        {
            Configuration.ScopesConfigFile.CreateEmptyObject(scope);
            Configuration.ScopesConfigFile.SaveSerializedObject(scope + "." + program.Name, program);
        }

        internal static T Control<T>(Control parent, string text) where T : Control
        {
            return All<T>(parent).FirstOrDefault(control => control.Text == text);
        }

        private static System.Collections.Generic.IEnumerable<T> All<T>(Control parent) where T : Control
        {
            foreach (Control control in parent.Controls)
            {
                if (control is T)
                {
                    yield return (T)control;
                }
                foreach (T child in All<T>(control))
                {
                    yield return child;
                }
            }
        }

        /// <summary>
        /// Answers the next dialogs in order, each given by its title, the text to type into it (or null) and the button to press.
        /// </summary>
        internal static void Answer(params string[] dialogs)
        {
            Answer(null, dialogs);
        }

        private static void Answer(Form answered, string[] dialogs)
        {
            StandIn.WhenOpen<Form>(form => form != answered && form.Text == dialogs[0] && form.Visible, dialog =>
            {
                if (dialogs[1] != null)
                {
                    dialog.Controls.OfType<TextBox>().Single().Text = dialogs[1];
                }
                Control<Button>(dialog, dialogs[2]).PerformClick();
                if (dialogs.Length > 3)
                {
                    Answer(dialog, dialogs.Skip(3).ToArray());
                }
            });
        }

        [Fact]
        public void MacroOfAScopeRunsOnlyWhileOneOfItsProgramsIsInFront()
        {
            StandIn.Run(() =>
            {
                Assert.NotNull(StandIn.Program);
                AddScope("Editors", new ProgramScope("notepad", "", true, false));
                Configuration.StringSubstitutionConfigFile.SaveSerializedObject("sig", new StringSubstitution("sig", "Ann", true, new System.Collections.Generic.Dictionary<string, string> { { "ScopeName", "Editors" } }));
                Macro macro = MacroManager.GetMacros(typeof(StringSubstitutionMacro)).Single(m => m.Filename == "sig");

                StandIn.Feed("window calc.exe Calculator");
                StandIn.Pump(500);
                Assert.False(macro.Enabled);
                StandIn.Feed("window notepad.exe Untitled - Notepad");
                StandIn.Pump(500);
                Assert.True(macro.Enabled);
                StandIn.Feed("window calc.exe Calculator");
                StandIn.Pump(500);
                Assert.False(macro.Enabled);

                Configuration.StringSubstitutionConfigFile.DeleteObject("sig");
                Configuration.ScopesConfigFile.DeleteObject("Editors.notepad");
                Configuration.ScopesConfigFile.DeleteObject("Editors");
            });
        }

        [Fact]
        public void ProgramsMatchByModuleNameOrByTitleExactlyOrContained()
        {
            StandIn.Run(() =>
            {
                Assert.NotNull(StandIn.Program);
                AddScope("ByName", new ProgramScope("Notepad", "", true, false));
                AddScope("ByTitle", new ProgramScope("report", "Report.txt - Notepad", false, false));
                AddScope("ByPart", new ProgramScope("any", "Report", false, true));

                StandIn.Feed("window notepad.exe Report.txt - Notepad");
                StandIn.Press();
                Assert.True(MacroManager.IsScopeActive("ByName"));
                Assert.True(MacroManager.IsScopeActive("ByTitle"));
                Assert.True(MacroManager.IsScopeActive("ByPart"));
                StandIn.Feed("window wordpad.exe Report.txt - WordPad");
                StandIn.Press();
                Assert.False(MacroManager.IsScopeActive("ByName"));
                Assert.False(MacroManager.IsScopeActive("ByTitle"));
                Assert.True(MacroManager.IsScopeActive("ByPart"));

                foreach (string entry in new[] { "ByName.Notepad", "ByName", "ByTitle.report", "ByTitle", "ByPart.any", "ByPart" })
                {
                    Configuration.ScopesConfigFile.DeleteObject(entry);
                }
            });
        }

        [Fact]
        public void RenamingAndDeletingAScopeInSettingsMovesAndRemovesItsMacros()
        {
            StandIn.Run(() =>
            {
                Assert.NotNull(StandIn.Program);
                AppConfigPanel settings = ApplicationContentPanel.ConfigPage;
                ApplicationContentPanel.Singleton.SelectConfigTab();
                Answer("Create Scope", "Games", "OK");
                All<Button>(settings).Single(button => button.Name == "buttonAddScope").PerformClick();
                Answer("Create Scope", "Ga.mes2", "OK");
                All<Button>(settings).Single(button => button.Name == "buttonAddScope").PerformClick();
                Assert.Contains("Games2", Configuration.ScopesConfigFile.GetDirectory("Games"));
                Configuration.ScopesConfigFile.SaveSerializedObject("Games.my.doom", new ProgramScope("my.doom", "", true, false));
                Configuration.StringSubstitutionConfigFile.SaveSerializedObject("gg", new StringSubstitution("gg", "good game", true, new System.Collections.Generic.Dictionary<string, string> { { "ScopeName", "Games" } }));

                ListBox scopes = All<ListBox>(settings).First(list => list.Items.Contains("Games"));
                scopes.SelectedItem = "Games";
                Answer("Rename Scope", "Games2", "OK", "Error", null, "OK", "Rename Scope", "Play", "OK");
                All<Button>(settings).Single(button => button.Name == "buttonRenameScope").PerformClick();
                Assert.Equal(new[] { "Games2", "Play", "Play.my.doom" }, Configuration.ScopesConfigFile.GetDirectory("").Where(n => n.StartsWith("Play") || n.StartsWith("Games")));
                ListBox programs = All<ListBox>(settings).Single(list => list.Name == "listBoxPrograms");
                Assert.Equal(new[] { "my.doom" }, programs.Items.Cast<string>());
                programs.SelectedItem = "my.doom";
                Answer("Program", null, "OK");
                All<Button>(settings).Single(button => button.Name == "buttonEditProgameListEntry").PerformClick();
                Assert.Equal(new[] { "Play", "Play.my.doom" }, Configuration.ScopesConfigFile.GetDirectory("Play"));
                Assert.Equal("Play", ((StringSubstitution)Configuration.StringSubstitutionConfigFile.GetDeserializedObject("gg")).Properties["ScopeName"]);
                foreach (Control tab in new Control[] { ApplicationContentPanel.StringSubstitutionPage, ApplicationContentPanel.RemappingPage })
                {
                    ToolStripComboBox filter = (ToolStripComboBox)tab.GetType().GetField("toolStripComboBoxScopeFilter", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tab);
                    Assert.Contains("Play", filter.Items.Cast<object>());
                    Assert.DoesNotContain("Games", filter.Items.Cast<object>());
                }

                scopes.SelectedItem = "Play";
                Answer("Delete Scope", null, "OK");
                All<Button>(settings).Single(button => button.Name == "buttonDeleteScope").PerformClick();
                Assert.Empty(Configuration.ScopesConfigFile.GetDirectory("Play"));
                Assert.Null(Configuration.StringSubstitutionConfigFile.GetDeserializedObject("gg"));
                scopes.SelectedItem = "Games2";
                Answer("Delete Scope", null, "OK");
                All<Button>(settings).Single(button => button.Name == "buttonDeleteScope").PerformClick();
            });
        }

        [Fact]
        public void ControllerMouseSpeedTakesDigitsOnlyAndStaysWithinItsBounds()
        {
            StandIn.Run(() =>
            {
                Assert.NotNull(StandIn.Program);
                TextBox speed = All<TextBox>(ApplicationContentPanel.ConfigPage).Single(box => box.MaxLength == 3);
                MethodInfo keyPress = typeof(Control).GetMethod("OnKeyPress", BindingFlags.Instance | BindingFlags.NonPublic);
                Func<char, bool> type = c => { KeyPressEventArgs e = new KeyPressEventArgs(c); keyPress.Invoke(speed, new object[] { e }); return e.Handled; };

                Assert.True(type('x'));
                Assert.False(type('7'));
                foreach (string[] entered in new[] { new[] { "250", "200" }, new[] { "15", "40" }, new[] { "120", "120" } })
                {
                    speed.Text = entered[0];
                    type('\r');
                    Assert.Equal(entered[1], speed.Text);
                    Assert.Equal(int.Parse(entered[1]), AppConfigPanel.MaxDisplacement);
                    Assert.Equal(int.Parse(entered[1]), Configuration.ControllerMouseSpeed);
                }
                speed.Text = "75";
                type('\r');
            });
        }

        [Fact]
        public void OptionsAreSavedAndTakeEffect()
        {
            StandIn.Run(() =>
            {
                Assert.NotNull(StandIn.Program);
                AppConfigPanel settings = ApplicationContentPanel.ConfigPage;
                Control<CheckBox>(settings, "Disable sticky key feature").Checked = true;
                Assert.False(StandIn.Program.StickyKeysMacro.Enabled);
                Control<CheckBox>(settings, "Prompt on exit").Checked = false;
                All<KeyboardOverdrive.Controls.ComboTree>(settings).Single().Text = "Ctrl-Shift-Q";

                IniConfigFile ini = new IniConfigFile(Configuration.ConfigFolderPath + "KeyboardOverdrive.ini");
                ini.Load();
                Assert.True(ini.GetBoolean("Settings", "DisableStickyKeys"));
                Assert.True(ini.GetBoolean("Settings", "DisablePromptOnExit"));
                Assert.Equal("Ctrl-Shift-Q", ini.GetString("Settings", "StringCaptureHotKey"));
                HotKeyMacro textCapture = (HotKeyMacro)typeof(ApplicationForm).GetField("textCapture", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(StandIn.Program);
                Assert.Equal(new[] { Keys.Q, Keys.Control | Keys.Shift }, new[] { textCapture.HotKey, textCapture.Modifiers });

                Control<CheckBox>(settings, "Disable sticky key feature").Checked = false;
                Control<CheckBox>(settings, "Prompt on exit").Checked = true;
                All<KeyboardOverdrive.Controls.ComboTree>(settings).Single().Text = "Ctrl-Alt-Z";
                Assert.True(StandIn.Program.StickyKeysMacro.Enabled);
            });
        }

        [Fact]
        public void TrayMenuOpensHidesShowsTabsAndHelpAndAsksBeforeExitOrRestart()
        {
            StandIn.Run(() =>
            {
                ApplicationForm program = StandIn.Program;
                ContextMenu menu = ((NotifyIcon)typeof(ApplicationForm).GetField("notifyIconSystemTray", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(program)).ContextMenu;
                MethodInfo popup = typeof(Menu).Assembly.GetType("System.Windows.Forms.ContextMenu").GetMethod("OnPopup", BindingFlags.Instance | BindingFlags.NonPublic);
                Func<string, MenuItem> item = text => { popup.Invoke(menu, new object[] { EventArgs.Empty }); return menu.MenuItems.Cast<MenuItem>().Single(i => i.Text == text); };

                item("Input Remapping").PerformClick();
                Assert.True(program.Visible);
                Assert.Equal(Tab.KeyMappings, ApplicationContentPanel.Singleton.TabIndex);
                item("Hide").PerformClick();
                Assert.False(program.Visible);
                item("Open").PerformClick();
                Assert.True(program.Visible);
                item("Settings").PerformClick();
                Assert.Equal(Tab.Settings, ApplicationContentPanel.Singleton.TabIndex);

                item("Help").PerformClick();
                Assert.True(program.Help.Visible);
                program.Help.Hide();

                Answer("Exit Confirmation", null, "Cancel");
                item("Restart").PerformClick();
                Assert.False(KeyboardOverdrive.Program.ExitRestart);
                Answer("Exit Confirmation", null, "Cancel");
                item("Exit").PerformClick();
                Assert.True(program.Visible);
            });
        }

        [Fact]
        public void StartWithWindowsSwitchWritesOrRemovesTheRunEntry()
        {
            KeyboardOverdrive.Program.Main(new[] { "/STARTWITHWINDOWS=true" });
            Assert.True(KeyboardOverdrive.Classes.Registry.ContainsStartWithWindows);
            KeyboardOverdrive.Program.Main(new[] { "/STARTWITHWINDOWS=false" });
            Assert.False(KeyboardOverdrive.Classes.Registry.ContainsStartWithWindows);
        }
    }
}
