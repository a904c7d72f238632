using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using KeyboardOverdrive.Common.Config;
using KeyboardOverdrive.Common.Controls;
using KeyboardOverdrive.Common.LuaAPI;
using KeyboardOverdrive.Macros;
using KeyboardOverdrive.Macros.Serialized;
using KeyboardOverdrive.Panels;
using Xunit;

namespace KeyboardOverdrive.Tests
{
    [Collection("Program")]
    public class RemappingTests
    {
        private static void Store(string fromDevice, string fromInput, string toDevice, string toInput, string events, bool isAnalog = false)
        {
            Dictionary<string, string> options = new Dictionary<string, string>
            {
                { "ScopeName", "<All Programs>" }, { "Events", events }, { "ScriptText", "" }, { "MatchDiangleEvents", "False" }
            };
            string name = fromDevice + "." + fromInput.Replace(" ", ".");
            Configuration.RemappingConfigFile.SaveSerializedObject(name, new InputRemapping(fromDevice, fromInput, toDevice, toInput, isAnalog, true, options));
        }

        private static void Remove(params string[] names)
        {
            foreach (string name in names)
            {
                Configuration.RemappingConfigFile.DeleteObject(name);
            }
        }

        private static InputRemappingMacro Macro(string filename)
        {
            return MacroManager.GetMacros(typeof(InputRemappingMacro)).Cast<InputRemappingMacro>().Single(m => m.Filename == filename);
        }

        [Fact]
        public void StoredRemappingSendsItsTargetAndKeepsTheKeyFromPrograms()
        {
            StandIn.Run(() =>
            {
                Assert.NotNull(StandIn.Program);
                Store("Keyboard", "A", "Keyboard", "Ctrl-C", "Down and Up");
                StandIn.TakeLog();
                StandIn.Press("A");
                Assert.Equal(new[] { "send down LControlKey", "send down C", "swallowed down A", "send up C", "send up LControlKey", "swallowed up A" }, StandIn.TakeLog());
                Remove("Keyboard.A");
            });
        }

        [Fact]
        public void CapturedInputsFillARowOfTheTabThatIsSavedAsARemapping()
        {
            StandIn.Run(() =>
            {
                Assert.NotNull(StandIn.Program);
                RemappingPanel panel = ApplicationContentPanel.RemappingPage;
                ApplicationContentPanel.Singleton.SelectRemappingTab();
                panel.GridView.CurrentCell = panel.GridView[2, panel.GridView.NewRowIndex];
                FieldInfo povHandlers = typeof(GameController).GetField("povChanged", BindingFlags.Static | BindingFlags.NonPublic);
                int povHandlerCount = ((System.Delegate)povHandlers.GetValue(null)).GetInvocationList().Length;

                Capture(panel, 3, "down LShiftKey", "down N", "up N", "up LShiftKey");
                Assert.Equal(povHandlerCount, ((System.Delegate)povHandlers.GetValue(null)).GetInvocationList().Length);
                DataGridViewRow row = panel.GridView.Rows.Cast<DataGridViewRow>().Single(r => "Keyboard [Shift-N]".Equals(r.Cells[2].Value));
                panel.GridView.CurrentCell = row.Cells[2];
                Capture(panel, 6, "down M", "up M");

                InputRemapping stored = (InputRemapping)Configuration.RemappingConfigFile.GetDeserializedObject("Keyboard.Shift-N");
                Assert.Equal(new[] { "Keyboard", "Shift-N", "Keyboard", "M" }, new[] { stored.FromDevice, stored.FromInput, stored.ToDevice, stored.ToInput });
                row.Cells[0].Value = true;
                panel.SaveRow(row);
                StandIn.TakeLog();
                StandIn.Feed("down LShiftKey");
                StandIn.Press("N");
                StandIn.Feed("up LShiftKey");
                StandIn.Press();
                Assert.Equal(new[] { "send down M", "swallowed down N", "send up M", "swallowed up N" }, StandIn.TakeLog());

                panel.GridView.ClearSelection();
                row.Cells[2].Selected = true;
                panel.GridView.DeleteSelectedRows();
                Assert.Null(Configuration.RemappingConfigFile.GetDeserializedObject("Keyboard.Shift-N"));
            });
        }

        [Fact]
        public void InputsPickedInTheTabThenTickedAreSavedAndTheEventsChoiceActs()
        {
            StandIn.Run(() =>
            {
                Assert.NotNull(StandIn.Program);
                RemappingPanel panel = ApplicationContentPanel.RemappingPage;
                ApplicationContentPanel.Singleton.SelectRemappingTab();
                DataGridViewEx grid = panel.GridView;
                GridTests.Pick(grid, 2, grid.NewRowIndex, new string[0], "Keyboard", "J");
                DataGridViewRow row = grid.Rows.Cast<DataGridViewRow>().Single(r => "Keyboard [J]".Equals(r.Cells[2].Value));
                GridTests.Pick(grid, 3, row.Index, new string[0], "Keyboard", "K");
                grid.CurrentCell = row.Cells[0];
                StandIn.Key(grid, Keys.Space);
                grid.CurrentCell = row.Cells[2];
                Assert.True(Macro("Keyboard.J").Enabled);

                PropertyGrid sheet = panel.Controls.OfType<DataGridViewPanel>().Single().PropertyGrid;
                GridItem root = sheet.SelectedGridItem;
                while (root.Parent != null)
                {
                    root = root.Parent;
                }
                GridItem events = root.GridItems.Cast<GridItem>().SelectMany(category => category.GridItems.Cast<GridItem>()).Single(item => item.Label == "Events");
                events.PropertyDescriptor.SetValue(sheet.SelectedObject, "Down");
                typeof(PropertyGrid).GetMethod("OnPropertyValueChanged", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(sheet, new object[] { new PropertyValueChangedEventArgs(events, "Down and Up") });
                StandIn.TakeLog();
                StandIn.Press("J");
                Assert.Equal(new[] { "send down K", "swallowed down J", "swallowed up J" }, StandIn.TakeLog());

                // an input that another row maps already is refused
                GridTests.Pick(grid, 2, grid.NewRowIndex, new[] { "Shift" }, "Keyboard", "U");
                GridTests.Pick(grid, 2, grid.NewRowIndex, new[] { "Shift" }, "Keyboard", "U");
                Assert.Single(grid.Rows.Cast<DataGridViewRow>(), r => "Keyboard [Shift-U]".Equals(r.Cells[2].Value));
                grid.CancelEdit();
                grid.EndEdit();

                grid.ClearSelection();
                row.Cells[2].Selected = true;
                grid.Rows.Cast<DataGridViewRow>().Single(r => "Keyboard [Shift-U]".Equals(r.Cells[2].Value)).Cells[2].Selected = true;
                grid.DeleteSelectedRows();
            });
        }

        /// <summary>
        /// Presses a capture button of the tab (From, or To) and, once its capture window is open, feeds the input.
        /// </summary>
        private static void Capture(RemappingPanel panel, int button, params string[] input)
        {
            StandIn.WhenOpen<KeyboardOverdrive.DialogForms.CaptureForm>(form => true, form =>
            {
                StandIn.Press();
                StandIn.Feed(input);
            });
            panel.Controls.OfType<ToolStrip>().Single().Items[button].PerformClick();
            StandIn.Pump(200);
        }

        [Fact]
        public void EventsChoiceNothingAndMouseButtonsDecideWhatIsSent()
        {
            StandIn.Run(() =>
            {
                Assert.NotNull(StandIn.Program);
                Store("Keyboard", "Q", "Keyboard", "W", "Down");
                Store("Keyboard", "E", "Keyboard", "R", "Up");
                Store("Keyboard", "Y", "Nothing", "", "Down and Up");
                Store("Mouse", "Right Button", "Keyboard", "Escape", "Down and Up");
                StandIn.TakeLog();

                StandIn.Press("Q", "E", "Y");
                StandIn.Feed("mousedown right", "mouseup right");
                StandIn.Press();
                Assert.Equal(new[]
                {
                    "send down W", "swallowed down Q", "swallowed up Q",
                    "send up R", "swallowed up E",
                    "swallowed down Y", "swallowed up Y",
                    "send down Escape", "swallowed mouse right down", "send up Escape", "swallowed mouse right up"
                }, StandIn.TakeLog());
                Remove("Keyboard.Q", "Keyboard.E", "Keyboard.Y", "Mouse.Right.Button");
            });
        }

        [Fact]
        public void RowsThatWouldMapAnInputOntoItselfOrMouseOntoMouseStayDisabled()
        {
            StandIn.Run(() =>
            {
                Assert.NotNull(StandIn.Program);
                Store("Keyboard", "F", "Keyboard", "F", "Down and Up");
                Store("Keyboard", "Shift-G", "Keyboard", "Ctrl-G", "Down and Up");
                Store("Mouse", "Left Button", "Mouse", "Right Button", "Down and Up");
                Store("Keyboard", "H", "Keyboard", "J", "Down and Up");

                Assert.False(Macro("Keyboard.F").Enabled);
                Assert.False(Macro("Keyboard.Shift-G").Enabled);
                Assert.False(Macro("Mouse.Left.Button").Enabled);
                Assert.True(Macro("Keyboard.H").Enabled);
                Remove("Keyboard.F", "Keyboard.Shift-G", "Mouse.Left.Button", "Keyboard.H");
            });
        }

        [Fact]
        public void ControllerButtonsPovDirectionsAndAxesSendTheirTargets()
        {
            StandIn.Run(() =>
            {
                Assert.NotNull(StandIn.Program);
                Store("Controller", "Button 1", "Keyboard", "Space", "Down and Up");
                Store("Controller", "Button 11", "Mouse", "Left Button", "Down and Up");
                Store("Controller", "POV Up", "Keyboard", "Up", "Down and Up");
                Store("Controller", "X Axis", "Mouse", "X Axis", "Normal", true);
                File.WriteAllText(StandIn.JoystickPath, "buttons 0 0 0 0 0 0 0 0 0 0 0 0\npovs -1\nx 0\ny 0\n");
                StandIn.Pump(1200);
                StandIn.TakeLog();

                File.WriteAllText(StandIn.JoystickPath, "buttons 1 0 0 0 0 0 0 0 0 0 0 0\npovs -1\nx 0\ny 0\n");
                StandIn.Pump(60);
                File.WriteAllText(StandIn.JoystickPath, "buttons 0 0 0 0 0 0 0 0 0 0 1 0\npovs 0\nx 0\ny 0\n");
                StandIn.Pump(60);
                File.WriteAllText(StandIn.JoystickPath, "buttons 0 0 0 0 0 0 0 0 0 0 0 0\npovs -1\nx 0\ny 0\n");
                StandIn.Pump(60);
                Assert.Equal(new[] { "send down Space", "send down Up", "send up Space", "send mouse left down", "send up Up", "send mouse left up" }, StandIn.TakeLog());

                File.WriteAllText(StandIn.JoystickPath, "buttons 0 0 0 0 0 0 0 0 0 0 0 0\npovs -1\nx 5000\ny 0\n");
                StandIn.Pump(60);
                string move = StandIn.TakeLog().First();
                Assert.Equal("send mouse move 14 0", move);

                File.Delete(StandIn.JoystickPath);
                StandIn.Pump(60);
                Remove("Controller.Button.1", "Controller.Button.11", "Controller.POV.Up", "Controller.X.Axis");
            });
        }

        [Fact]
        public void StickyKeysHoldTheKeyPressedAfterCtrlTwiceUntilItIsPressedAgain()
        {
            StandIn.Run(() =>
            {
                Assert.NotNull(StandIn.Program);
                SettingsTests.Control<CheckBox>(ApplicationContentPanel.ConfigPage, "Disable sticky key feature").Checked = false;
                StandIn.Pump(1100);
                StandIn.TakeLog();
                StandIn.Press("LControlKey", "LControlKey", "K", "LControlKey", "LControlKey", "L");
                Assert.Equal(new[] { "swallowed up K", "swallowed up L" }, StandIn.TakeLog());
                foreach (string key in new[] { "K", "L" })
                {
                    StandIn.Feed("down " + key);
                    StandIn.Press();
                    StandIn.Pump(600);
                    StandIn.Feed("up " + key);
                    StandIn.Press();
                }
                Assert.Equal(new[] { "swallowed down K", "send up K", "swallowed down L", "send up L" }, StandIn.TakeLog());
            });
        }
    }
}
