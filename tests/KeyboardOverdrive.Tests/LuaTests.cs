using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using KeyboardOverdrive.Classes;
using KeyboardOverdrive.Common.Config;
using KeyboardOverdrive.Forms;
using KeyboardOverdrive.Panels;
using LuaInterface;
using Xunit;

namespace KeyboardOverdrive.Tests
{
    [Collection("Program")]
    public class LuaTests
    {
        private static string ConsoleText(LuaNetStudio studio)
        {
            return studio.Output.Controls.OfType<TextBox>().First(box => box.ReadOnly).Text;
        }

        private static LuaEnvironment Start(string name, params string[] scripts)
        {
            Assert.NotNull(StandIn.Program);
            return new LuaEnvironment(StandIn.ScriptEnvironment(name, scripts), true);
        }

        [Fact]
        public void EnvironmentRunsItsScriptsInOrderIntoItsConsole()
        {
            StandIn.Run(() =>
            {
                LuaNetStudio studio = ApplicationContentPanel.ScriptPage.OpenScriptFile("Tests", "second") ? ApplicationContentPanel.ScriptPage.Studio : null;
                Assert.NotNull(studio);
                Assert.True(studio.IsLuaRunning);
                Assert.Equal("first" + Environment.NewLine + "second" + Environment.NewLine, ConsoleText(studio));
                studio.Close();
            });
        }

        [Fact]
        public void ErrorOfAControllerEventHandlerIsShownInItsOwnEnvironment()
        {
            StandIn.Run(() =>
            {
                LuaEnvironment pad = Start("Pad", "pad.lua", "GameController.ButtonChanged:Add(function(sender, args) error('pad handler failed') end)");
                LuaEnvironment other = Start("Other", "other.lua", "print('other')");
                File.WriteAllText(StandIn.JoystickPath, "buttons 0\n");
                StandIn.Pump(1200);
                File.WriteAllText(StandIn.JoystickPath, "buttons 1\n");
                StandIn.Pump(100);
                File.Delete(StandIn.JoystickPath);
                StandIn.Pump(100);

                Assert.Contains("pad handler failed", ConsoleText(pad.StudioForm));
                Assert.Equal("other" + Environment.NewLine, ConsoleText(other.StudioForm));
                pad.Close();
                other.Close();
            });
        }

        [Fact]
        public void OpenedScriptsRotateThroughTheFiveRecentLinksOfTheStartPage()
        {
            StandIn.Run(() =>
            {
                Assert.NotNull(StandIn.Program);
                foreach (string script in new[] { "first", "second", "first", "second", "second" })
                {
                    Assert.True(ApplicationContentPanel.ScriptPage.OpenScriptFile("Tests", script));
                }
                ApplicationContentPanel.ScriptPage.Studio.Close();

                string[] links = Enumerable.Range(1, 5).Select(i => Configuration.AppConfigFile.GetString("ScriptLinks", "Link" + i)).ToArray();
                Assert.Equal(new[] { "Tests\\second.lua", "Tests\\first.lua", "", "", "" }, links);
                Assert.Equal(new[] { "Tests\\second.lua", "Tests\\first.lua" }, ApplicationContentPanel.StartPage.Controls.OfType<GroupBox>().First()
                    .Controls.OfType<LinkLabel>().Where(link => link.Visible).Select(link => link.Text));
            });
        }

        [Fact]
        public void ScriptRemappingRunsItsOnExecuteWhenItsKeyIsPressed()
        {
            StandIn.Run(() =>
            {
                Assert.NotNull(StandIn.Program);
                LuaNetStudio studio = ApplicationContentPanel.RemappingPage.MacroScriptEnvironment.StudioForm;
                string script = studio.GetDefaultScriptText("Keyboard.U").Replace("local function OnExecute()\n", "local function OnExecute()\nprint('executed')\n");
                Configuration.RemappingConfigFile.SaveSerializedObject("Keyboard.U", new KeyboardOverdrive.Macros.Serialized.InputRemapping("Keyboard", "U", "Script", "", false, true,
                    new System.Collections.Generic.Dictionary<string, string> { { "ScopeName", "<All Programs>" }, { "Events", "Down" }, { "ScriptText", script }, { "MatchDiangleEvents", "False" } }));
                ApplicationContentPanel.RemappingPage.StartMacroScripts();

                StandIn.Press("U");
                Assert.EndsWith("executed" + Environment.NewLine, ConsoleText(studio));
                Configuration.RemappingConfigFile.DeleteObject("Keyboard.U");
            });
        }

        [Fact]
        public void EditorPagesKeepTheirTextWhenAPageIsAddedAndAfterARestart()
        {
            StandIn.Run(() =>
            {
                LuaEnvironment environment = Start("Pages", "one.lua", "print('one')", "two.lua", "print('two')\nprint('2')");
                LuaNetStudio studio = environment.StudioForm;
                studio.Show();
                ToolStrip toolbar = studio.Controls.OfType<ToolStrip>().Single(strip => strip.Items.OfType<ToolStripComboBox>().Any());
                ToolStripComboBox select = toolbar.Items.OfType<ToolStripComboBox>().Single();
                select.SelectedIndex = 1;
                StandIn.Type(select.ComboBox, "three\r");
                Assert.Equal("three.lua", select.Text);
                select.SelectedIndex = 1;
                Assert.Equal("print('two')\nprint('2')", studio.Editor.Text);

                toolbar.Items.Cast<ToolStripItem>().Single(item => item.Text == "Restart").PerformClick();
                Assert.Equal("print('two')\nprint('2')", studio.Editor.Text);
                studio.Editor.Select(studio.Editor.TextLength, 0);
                studio.Editor.SelectedText = "\nprint('end')";
                toolbar.Items.Cast<ToolStripItem>().Single(item => item.Text == "Save Script").PerformClick();
                Assert.Equal("print('two')\nprint('2')\nprint('end')", File.ReadAllText(Path.Combine(environment.StudioForm.ScriptPath, "two.lua")).Replace(Environment.NewLine, "\n"));
                environment.Close();
            });
        }

        [Fact]
        public void EnvironmentAddedInTheTabListsTheQuickStartsOfItsRunAndRunsAgainAfterAMistakenRename()
        {
            StandIn.Run(() =>
            {
                Assert.NotNull(StandIn.Program);
                LuaScriptPanel panel = ApplicationContentPanel.ScriptPage;
                SettingsTests.Answer("Add Environment", null, "OK", "Add Environment", "Quick", "OK");
                panel.LuaAdd_Click();
                string path = Path.Combine(Configuration.ConfigFolderPath + "ScriptConsoles", "Quick");
                File.WriteAllText(Path.Combine(path, "qa.lua"), "function qa() print('qa ran') end\nQuickStartRegister('qa')");
                File.AppendAllText(Path.Combine(path, "lua.config"), "qa.lua\n");
                panel.Controls.Find("listBoxEnvironmentSelect", true).OfType<ListBox>().Single().SelectedItem = "Quick";
                ListBox quickLaunch = panel.Controls.Find("listBoxQuickLaunch", true).OfType<ListBox>().Single();
                ToolStrip toolbar = panel.Controls.Find("toolStrip1", true).OfType<ToolStrip>().Single();
                LuaNetStudio studio = panel.Studio;

                toolbar.Items.Cast<ToolStripItem>().Single(item => item.Text == "Restart Environment").PerformClick();
                Assert.Equal(new[] { "qa" }, quickLaunch.Items.Cast<string>());
                quickLaunch.SelectedIndex = 0;
                StandIn.Type(quickLaunch, "\r");
                Assert.EndsWith("qa ran" + Environment.NewLine, ConsoleText(studio));
                toolbar.Items.Cast<ToolStripItem>().Single(item => item.Text == "Disable Environment").PerformClick();
                Assert.Empty(quickLaunch.Items);

                toolbar.Items.Cast<ToolStripItem>().Single(item => item.Text == "Disable Environment").PerformClick();
                SettingsTests.Answer("Rename Script Environment", null, "OK", "Rename Environment", "", "OK", "Error", null, "OK", "Rename Environment", "x/y", "OK", "Error", null, "OK", "Rename Environment", "Quicker", "OK");
                panel.LuaRename_Click();
                Assert.True(studio.IsLuaRunning);
                Assert.Equal(new[] { "qa" }, quickLaunch.Items.Cast<string>());

                SettingsTests.Answer("Remove Settings", null, "OK");
                panel.LuaRemove_Click();
            });
        }

        [Fact]
        public void TheTabFollowsOnlyTheSelectedEnvironmentWhoseEditorRenamesDeletesAndReplaces()
        {
            StandIn.Run(() =>
            {
                Assert.NotNull(StandIn.Program);
                LuaScriptPanel panel = ApplicationContentPanel.ScriptPage;
                ApplicationContentPanel.Singleton.SelectScriptsTab();
                foreach (string name in new[] { "Left", "Right" })
                {
                    SettingsTests.Answer("Add Environment", null, "OK", "Add Environment", name, "OK");
                    panel.LuaAdd_Click();
                }
                string left = Path.Combine(Configuration.ConfigFolderPath + "ScriptConsoles", "Left");
                File.WriteAllText(Path.Combine(left, "one.lua"), "a = 'a'");
                File.WriteAllText(Path.Combine(left, "two.lua"), "");
                File.WriteAllText(Path.Combine(left, "lua.config"), "one.lua\ntwo.lua\n");
                ListBox environments = panel.Controls.Find("listBoxEnvironmentSelect", true).OfType<ListBox>().Single();
                ListBox scripts = panel.Controls.Find("listBoxScriptOrder", true).OfType<ListBox>().Single();
                environments.SelectedItem = "Left";
                LuaNetStudio studio = panel.Studio;
                studio.StartEnvironment();
                environments.SelectedItem = "Right";

                studio.Show();
                Func<string, ToolStripItem> tool = text => studio.Controls.OfType<ToolStrip>().SelectMany(strip => strip.Items.Cast<ToolStripItem>()).Single(item => item.Text == text);
                ToolStripItem rename = tool("Rename");
                SettingsTests.Answer("Rename Script", "two", "OK", "Error", null, "OK", "Rename Script", null, "OK", "Rename Script", "three", "OK");
                rename.PerformClick();
                rename.PerformClick();
                rename.PerformClick();
                Assert.Equal(new[] { "three.lua", "two.lua" }, studio.GetScriptFiles().Select(Path.GetFileName));
                Assert.Empty(scripts.Items);

                StandIn.WhenOpen<FindReplaceForm>(form => true, form =>
                {
                    TextBox[] boxes = form.Controls.OfType<TextBox>().ToArray();
                    boxes[0].Text = "a";
                    boxes[1].Text = "ab";
                    form.Controls.OfType<Button>().Single(button => button.Text == "Replace All").PerformClick();
                    form.Close();
                });
                tool("Find & Replace").PerformClick();
                Assert.Equal("ab = 'ab'", studio.Editor.Text);
                tool("Save Script").PerformClick();
                studio.Close();

                environments.SelectedIndex = -1;
                ToolStrip toolbar = panel.Controls.Find("toolStrip1", true).OfType<ToolStrip>().Single();
                Assert.False(toolbar.Items.Cast<ToolStripItem>().Single(item => item.Text == "Rename script environment").Enabled);
                environments.SelectedItem = "Left";
                scripts.SelectedIndex = 1;
                SettingsTests.Answer("Confirm Deletion", null, "Yes");
                ((Button)panel.Controls.Find("buttonDelete", true).Single()).PerformClick();
                StandIn.Pump(300);
                studio.Close();
                Assert.Equal(new[] { "three.lua" }, studio.GetScriptFiles().Select(Path.GetFileName));
                Assert.False(File.Exists(Path.Combine(left, "two.lua")));

                foreach (string name in new[] { "Right", "Left" })
                {
                    environments.SelectedItem = name;
                    SettingsTests.Answer("Remove Settings", null, "OK");
                    panel.LuaRemove_Click();
                }
            });
        }

        [Fact]
        public void ScriptOrderMovesInLuaConfig()
        {
            StandIn.Run(() =>
            {
                LuaEnvironment environment = Start("Order", "a.lua", "", "b.lua", "", "c.lua", "");
                environment.StudioForm.RotateScriptDown(0);
                environment.StudioForm.RotateScriptUp(2);
                Assert.Equal(new[] { "b.lua", "c.lua", "a.lua" }, environment.StudioForm.GetScriptFiles().Select(Path.GetFileName));
                environment.Close();
            });
        }

        [Fact]
        public void TimerCallsItsFunctionAfterItsIntervalUnlessStopped()
        {
            StandIn.Run(() =>
            {
                LuaEnvironment environment = Start("Timers",
                    "timers.lua", "function ring(name) print('ring') end\n"
                        + "CreateTimer('kept', 100, 'ring'):Start()\n"
                        + "stopped = CreateTimer('stopped', 100, 'ring')\nstopped:Start()\nstopped:Stop()\n");
                LuaEnvironment other = Start("OtherTimers", "timers.lua", "function ring(name) print('other') end\nCreateTimer('kept', 100000, 'ring')\n");
                Assert.Equal("", ConsoleText(environment.StudioForm));
                StandIn.Pump(400);
                Assert.Equal("ring" + Environment.NewLine, ConsoleText(environment.StudioForm));
                Assert.Equal("", ConsoleText(other.StudioForm));
                environment.Close();
                other.Close();
            });
        }

        [Fact]
        public void RegisteredTypesAnswerWithoutLuanetAndCatchExceptionRethrowsOnlyWhenAsked()
        {
            StandIn.Run(() =>
            {
                LuaEnvironment environment = Start("Api",
                    "api.lua", "print(tostring(luanet == nil and import_type == nil))\n"
                        + "print(tostring(Bit.Xor(5, 1)))\n"
                        + "print(tostring(PovPosition.UpLeft == PovPosition.UpLeft and Keys.A ~= Keys.B))\n"
                        + "CatchException(function() error('kept') end, function(e) print('caught') end)\n"
                        + "print(tostring(pcall(CatchException, function() error('passed on') end, function(e) return true end)))\n");
                Assert.Equal(string.Join(Environment.NewLine, "true", "4", "true", "caught", "false", ""), ConsoleText(environment.StudioForm));

                LuaException error = Assert.Throws<LuaException>(() => environment.StudioForm.Environment.DoString("error('boom')"));
                Assert.Same(environment.StudioForm.Environment, error.Interpreter);
                Assert.Contains("boom", error.Message);
                environment.Close();
            });
        }
    }
}
