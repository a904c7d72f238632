using System.Collections.Generic;
using System.IO;
using System.Linq;
using KeyboardOverdrive.Common.Config;
using KeyboardOverdrive.Common.LuaAPI;
using KeyboardOverdrive.Macros;
using KeyboardOverdrive.Macros.Serialized;
using KeyboardOverdrive.Panels;
using Xunit;

namespace KeyboardOverdrive.Tests
{
    [Collection("Program")]
    public class ProgramTests
    {
        [Fact]
        public void ProgramStartsWithItsFivePanelsAndLoadsTheStoredMacros()
        {
            StandIn.Run(() =>
            {
                Configuration.StringSubstitutionConfigFile.SaveSerializedObject("afk", new StringSubstitution("afk", "away from keyboard", true, new Dictionary<string, string> { { "ScopeName", "<All Programs>" } }));
                Assert.NotNull(StandIn.Program);

                Assert.IsType<StartPagePanel>(ApplicationContentPanel.Panels[Tab.StartPage]);
                Assert.IsType<StringSubstitutionPanel>(ApplicationContentPanel.Panels[Tab.StringMacros]);
                Assert.IsType<RemappingPanel>(ApplicationContentPanel.Panels[Tab.KeyMappings]);
                Assert.IsType<LuaScriptPanel>(ApplicationContentPanel.Panels[Tab.Scripts]);
                Assert.IsType<AppConfigPanel>(ApplicationContentPanel.Panels[Tab.Settings]);
                Assert.Contains(MacroManager.GetMacros(typeof(StringSubstitutionMacro)), m => m.Filename == "afk" && m.Enabled);
                Assert.Contains("SetScopedMacros", File.ReadAllText(Configuration.ConfigFolderPath + "default.log"));
            });
        }

        [Fact]
        public void ControllerManagerPollsTheControllerIntoGameControllerEvents()
        {
            List<string> events = new List<string>();
            GameControllerButtonEventHandler button = (s, e) => events.Add("button " + e.ButtonID + " " + e.IsPressed);
            GameControllerDigitalPovEventHandler pov = (s, e) => events.Add("pov " + e.Position + (e.Released ? " released" : " pressed"));
            GameControllerAxisEventHandler axis = (s, e) => events.Add("axis " + e.Axis + " " + e.Value);
            StandIn.Run(() =>
            {
                Assert.NotNull(StandIn.Program);
                File.WriteAllText(StandIn.JoystickPath, "buttons 0 0 0 0\npovs -1\nx 0\n");
                StandIn.Pump(1200);
                Assert.NotNull(GameController.Controller);
                Assert.Equal(4, GameController.Controller.ButtonCount);
                Assert.Equal(-5000, GameController.Controller.Range.Min);
                GameController.ButtonChanged += button;
                GameController.PovDigital += pov;
                GameController.AxisXChanged += axis;

                File.WriteAllText(StandIn.JoystickPath, "buttons 0 0 1 0\npovs -1\nx 0\n");
                StandIn.Pump(100);
                File.WriteAllText(StandIn.JoystickPath, "buttons 0 0 1 0\npovs 0\nx 0\n");
                StandIn.Pump(100);
                File.WriteAllText(StandIn.JoystickPath, "buttons 0 0 1 0\npovs 9000\nx 0\n");
                StandIn.Pump(100);
                File.WriteAllText(StandIn.JoystickPath, "buttons 0 0 1 0\npovs 9000\nx -4000\n");
                StandIn.Pump(100);
                File.Delete(StandIn.JoystickPath);
                StandIn.Pump(100);

                GameController.ButtonChanged -= button;
                GameController.PovDigital -= pov;
                GameController.AxisXChanged -= axis;
                Assert.Null(GameController.Controller);
            });

            Assert.Equal(new[] { "button 2 True", "pov Up pressed", "pov Up released", "pov Right pressed", "axis X -4000" }, events);
        }
    }
}
