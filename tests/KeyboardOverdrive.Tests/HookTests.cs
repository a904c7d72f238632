using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using KeyboardOverdrive.Classes;
using KeyboardOverdrive.Common.LuaAPI;
using KeyboardOverdrive.Monitor;
using Xunit;

namespace KeyboardOverdrive.Tests
{
    [Collection("Program")]
    public class HookTests
    {
        [Fact]
        public void FedKeysReachHandlersAndHandledOnesAreSwallowed()
        {
            List<string> seen = new List<string>();
            KeyEventHandler keyDown = (s, e) => { seen.Add("down " + e.KeyData); e.Handled = e.KeyCode == Keys.B; };
            KeyEventHandler keyUp = (s, e) => seen.Add("up " + e.KeyCode);
            StandIn.Run(() =>
            {
                HookManager.KeyDown += keyDown;
                HookManager.ProtectedKeyUp += keyUp;
                StandIn.TakeLog();
                StandIn.Feed("window notepad.exe Untitled - Notepad", "down LShiftKey", "down A", "up A", "up LShiftKey", "down B");
                Win32.GetForegroundWindow();
                HookManager.KeyDown -= keyDown;
                HookManager.ProtectedKeyUp -= keyUp;
            });

            Assert.Equal(new[] { "down LShiftKey", "down A, Shift", "up A", "up LShiftKey", "down B" }, seen);
            Assert.Equal(new[] { "swallowed down B" }, StandIn.TakeLog());
        }

        [Fact]
        public void SentKeysComeOutWithTheirModifiersAndTheRemappedKeyStaysHidden()
        {
            StandIn.Run(() =>
            {
                StandIn.TakeLog();
                Keyboard.PressKey(Keys.X, false);
                Keyboard.PressKey(Keys.X, true);
                HookManager.BeginKeyPress(Keys.C, false, true, true, false, false, Keys.A);
                HookManager.BeginKeyPress(Keys.C, false, true, true, false, true, Keys.A);
                StandIn.Feed("up A", "up A");
                Win32.GetForegroundWindow();
            });

            Assert.Equal(new[]
            {
                "send down X", "send up X",
                "send down LControlKey", "send down LMenu", "send down C",
                "send up C", "send up LMenu", "send up LControlKey",
                "swallowed up A"
            }, StandIn.TakeLog());
        }

        [Fact]
        public void ForegroundModuleAndTitleFollowTheFeed()
        {
            string module = null, title = null;
            StandIn.Run(() =>
            {
                StandIn.Feed("window notepad.exe Untitled - Notepad");
                Win32.GetForegroundWindow();
                module = Path.GetFileName(Win32.GetForegroundWindowModuleFileName());
                title = Win32.SafeGetWindowText(Win32.GetForegroundWindow());
            });

            Assert.Equal("notepad.exe", module);
            Assert.Equal("Untitled - Notepad", title);
        }
    }
}
