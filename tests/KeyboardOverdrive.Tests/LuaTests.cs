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
                Assert.Equal("", ConsoleText(environment.StudioForm));
                StandIn.Pump(400);
                Assert.Equal("ring" + Environment.NewLine, ConsoleText(environment.StudioForm));
                environment.Close();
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
