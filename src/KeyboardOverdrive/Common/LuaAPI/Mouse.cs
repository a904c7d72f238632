using System.Drawing;
using System.Windows.Forms;
using KeyboardOverdrive.Classes;
using KeyboardOverdrive.Monitor;

namespace KeyboardOverdrive.Common.LuaAPI
{
    /// <summary>
    /// Sends mouse input as if the user made it, and reports the mouse's moves.
    /// </summary>
    public static class Mouse
    {
        #region Constants

        private const uint MOUSEEVENTF_MOVE = 0x0001;
        private const uint MOUSEEVENTF_LEFTDOWN = 0x0002;
        private const uint MOUSEEVENTF_LEFTUP = 0x0004;
        private const uint MOUSEEVENTF_RIGHTDOWN = 0x0008;
        private const uint MOUSEEVENTF_RIGHTUP = 0x0010;
        private const uint MOUSEEVENTF_MIDDLEDOWN = 0x0020;
        private const uint MOUSEEVENTF_MIDDLEUP = 0x0040;

        #endregion

        /// <summary>
        /// Raised whenever the mouse moves.
        /// </summary>
        public static event MouseEventHandler MouseMove;

        public static Point CursorPosition
        {
            get { return Win32.GetCursorPos(); }
        }

        #region Public methods

        /// <summary>
        /// Starts reporting the mouse's moves.
        /// </summary>
        public static void Init()
        {
            HookManager.MouseMove += HookManager_MouseMove;
        }

        public static void MoveRelative(int dx, int dy)
        {
            SendMouseInput(MOUSEEVENTF_MOVE, dx, dy);
        }

        public static void LeftClickMouse(bool isUp)
        {
            SendMouseInput(isUp ? MOUSEEVENTF_LEFTUP : MOUSEEVENTF_LEFTDOWN, 0, 0);
        }

        public static void MiddleClickMouse(bool isUp)
        {
            SendMouseInput(isUp ? MOUSEEVENTF_MIDDLEUP : MOUSEEVENTF_MIDDLEDOWN, 0, 0);
        }

        public static void RightClickMouse(bool isUp)
        {
            SendMouseInput(isUp ? MOUSEEVENTF_RIGHTUP : MOUSEEVENTF_RIGHTDOWN, 0, 0);
        }

        #endregion

        private static void HookManager_MouseMove(object sender, MouseEventArgs e)
        {
            if (MouseMove != null)
            {
                MouseMove(sender, e);
            }
        }

        private static void SendMouseInput(uint flags, int dx, int dy)
        {
            Win32.INPUT input = new Win32.INPUT();
            input.type = Win32.INPUT_MOUSE;
            input.u.mi.dwFlags = flags;
            input.u.mi.dx = dx;
            input.u.mi.dy = dy;
            Win32.SendInput(input);
        }
    }
}
