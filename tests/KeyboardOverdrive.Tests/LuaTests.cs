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
