using System.Windows.Forms;
using KeyboardOverdrive.Classes;

namespace KeyboardOverdrive.Common.LuaAPI
{
    /// <summary>
    /// Sends keyboard input to the foreground program, as if the user typed it.
    /// </summary>
    public static class Keyboard
    {
        #region Public methods

        public static void Init()
        {
        }

        /// <summary>
        /// Presses (isUp = false) or releases (isUp = true) a key.
        /// </summary>
        public static void PressKey(Keys key, bool isUp)
        {
            Win32.SendInput(KeyInput((ushort)(key & Keys.KeyCode), 0, isUp ? Win32.KEYEVENTF_KEYUP : 0));
        }

        /// <summary>
        /// Types the text: each character as Unicode input, a line break as the Enter key.
        /// </summary>
        public static void TypeText(string text)
        {
            foreach (char character in text.Replace("\r\n", "\n"))
            {
                if (character == '\n')
                {
                    PressKey(Keys.Return, false);
                    PressKey(Keys.Return, true);
                }
                else
                {
                    Win32.SendInput(KeyInput(0, character, Win32.KEYEVENTF_UNICODE), KeyInput(0, character, Win32.KEYEVENTF_UNICODE | Win32.KEYEVENTF_KEYUP));
                }
            }
        }

        #endregion

        private static Win32.INPUT KeyInput(ushort virtualKey, ushort scan, uint flags)
        {
            Win32.INPUT input = new Win32.INPUT();
            input.type = Win32.INPUT_KEYBOARD;
            input.u.ki.wVk = virtualKey;
            input.u.ki.wScan = scan;
            input.u.ki.dwFlags = flags;
            return input;
        }
    }
}
