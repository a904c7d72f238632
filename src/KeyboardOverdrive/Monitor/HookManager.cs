using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using KeyboardOverdrive.Classes;
using KeyboardOverdrive.Common.LuaAPI;

namespace KeyboardOverdrive.Monitor
{
    /// <summary>
    /// Installs the system-wide low-level keyboard and mouse hooks, on the thread that first
    /// uses this class (the UI thread), and raises their events.
    ///
    /// KeyDown and MouseDown are raised first, for the program's own windows (capture, help).
    /// The Protected events are the ones macros listen to: they are not raised for input the
    /// program sent itself, nor for input a KeyDown or MouseDown handler has handled.
    /// Every handler is called on its own; an exception it throws is raised as Exception.
    /// A handler that sets Handled keeps the input from every other program.
    /// </summary>
    public static class HookManager
    {
        #region Constants

        private const int WM_KEYDOWN = 0x0100;
        private const int WM_KEYUP = 0x0101;
        private const int WM_SYSKEYDOWN = 0x0104;
        private const int WM_SYSKEYUP = 0x0105;
        private const int WM_MOUSEMOVE = 0x0200;
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_LBUTTONUP = 0x0202;
        private const int WM_RBUTTONDOWN = 0x0204;
        private const int WM_RBUTTONUP = 0x0205;
        private const int WM_MBUTTONDOWN = 0x0207;
        private const int WM_MBUTTONUP = 0x0208;

        private const uint LLKHF_INJECTED = 0x10;
        private const uint LLMHF_INJECTED = 0x01;

        private const int VK_SHIFT = 0x10;
        private const int VK_CONTROL = 0x11;
        private const int VK_MENU = 0x12;
        private const int VK_LWIN = 0x5B;
        private const int VK_RWIN = 0x5C;

        // Modifier flag used for the Windows key
        private const Keys WindowsModifier = (Keys)0x80000;

        #endregion

        #region Fields

        private static readonly Win32.HookProc keyboardProc = KeyboardHookProc;
        private static readonly Win32.HookProc mouseProc = MouseHookProc;
        private static readonly IntPtr keyboardHook;
        private static readonly IntPtr mouseHook;

        /// <summary>
        /// Keys whose press was remapped: their release is kept from other programs too.
        /// </summary>
        private static readonly List<Keys> suppressedKeys = new List<Keys>();

        #endregion

        static HookManager()
        {
            IntPtr module = Win32.GetModuleHandle(null);
            keyboardHook = Win32.SetWindowsHookEx(Win32.WH_KEYBOARD_LL, keyboardProc, module, 0);
            mouseHook = Win32.SetWindowsHookEx(Win32.WH_MOUSE_LL, mouseProc, module, 0);
        }

        #region Events

        public static event KeyEventHandler KeyDown;
        public static event KeyEventHandler ProtectedKeyDown;
        public static event KeyEventHandler ProtectedKeyUp;

        /// <summary>
        /// Raised when a key press begun by BeginKeyPress has been released.
        /// </summary>
        public static event KeyEventHandler CompletedKeyPress;

        public static event MouseEventHandler MouseDown;
        public static event MouseEventHandler MouseMove;
        public static event MouseEventHandler ProtectedMouseDown;
        public static event MouseEventHandler ProtectedMouseUp;

        public static event ExceptionEventHandler Exception;

        #endregion

        #region Sending

        /// <summary>
        /// Presses (or releases) a key with its modifiers for a remapped input; the key that was
        /// remapped (suppressionKey) is kept from other programs until it is released.
        /// </summary>
        public static void BeginKeyPress(Keys key, bool shift, bool ctrl, bool alt, bool windows, bool isUpEvent, Keys suppressionKey)
        {
            List<Keys> modifiers = new List<Keys>();
            Keys modifierFlags = Keys.None;
            if (shift) { modifiers.Add(Keys.LShiftKey); modifierFlags |= Keys.Shift; }
            if (ctrl) { modifiers.Add(Keys.LControlKey); modifierFlags |= Keys.Control; }
            if (alt) { modifiers.Add(Keys.LMenu); modifierFlags |= Keys.Alt; }
            if (windows) { modifiers.Add(Keys.LWin); modifierFlags |= WindowsModifier; }

            if (!isUpEvent)
            {
                if (suppressionKey != Keys.None && !suppressedKeys.Contains(suppressionKey))
                {
                    suppressedKeys.Add(suppressionKey);
                }
                foreach (Keys modifier in modifiers)
                {
                    Keyboard.PressKey(modifier, false);
                }
                Keyboard.PressKey(key, false);
            }
            else
            {
                Keyboard.PressKey(key, true);
                for (int i = modifiers.Count - 1; i >= 0; i--)
                {
                    Keyboard.PressKey(modifiers[i], true);
                }
                Raise(CompletedKeyPress, new KeyEventArgs(key | modifierFlags));
            }
        }

        #endregion

        #region Hook procedures

        private static IntPtr KeyboardHookProc(int nCode, IntPtr wParam, IntPtr lParam)
        {
            if (nCode >= 0)
            {
                Win32.KBDLLHOOKSTRUCT data = (Win32.KBDLLHOOKSTRUCT)Marshal.PtrToStructure(lParam, typeof(Win32.KBDLLHOOKSTRUCT));
                int message = wParam.ToInt32();
                Keys key = (Keys)data.vkCode;
                bool injected = (data.flags & LLKHF_INJECTED) != 0;
                KeyEventArgs e = new KeyEventArgs(key | CurrentModifiers());

                if (message == WM_KEYDOWN || message == WM_SYSKEYDOWN)
                {
                    Raise(KeyDown, e);
                    if (!e.Handled && !injected)
                    {
                        Raise(ProtectedKeyDown, e);
                    }
                }
                else if (message == WM_KEYUP || message == WM_SYSKEYUP)
                {
                    if (!injected)
                    {
                        Raise(ProtectedKeyUp, e);
                    }
                    if (suppressedKeys.Remove(key))
                    {
                        e.Handled = true;
                    }
                }

                if (e.Handled)
                {
                    return new IntPtr(1);
                }
            }
            return Win32.CallNextHookEx(keyboardHook, nCode, wParam, lParam);
        }

        private static IntPtr MouseHookProc(int nCode, IntPtr wParam, IntPtr lParam)
        {
            if (nCode >= 0)
            {
                Win32.MSLLHOOKSTRUCT data = (Win32.MSLLHOOKSTRUCT)Marshal.PtrToStructure(lParam, typeof(Win32.MSLLHOOKSTRUCT));
                int message = wParam.ToInt32();
                bool injected = (data.flags & LLMHF_INJECTED) != 0;
                bool isDown = message == WM_LBUTTONDOWN || message == WM_RBUTTONDOWN || message == WM_MBUTTONDOWN;
                bool isUp = message == WM_LBUTTONUP || message == WM_RBUTTONUP || message == WM_MBUTTONUP;

                MouseButtons button = MouseButtons.None;
                if (message == WM_LBUTTONDOWN || message == WM_LBUTTONUP)
                {
                    button = MouseButtons.Left;
                }
                else if (message == WM_RBUTTONDOWN || message == WM_RBUTTONUP)
                {
                    button = MouseButtons.Right;
                }
                else if (message == WM_MBUTTONDOWN || message == WM_MBUTTONUP)
                {
                    button = MouseButtons.Middle;
                }

                MouseEventExtArgs e = new MouseEventExtArgs(button, isDown ? 1 : 0, data.pt.X, data.pt.Y, 0);
                if (message == WM_MOUSEMOVE)
                {
                    Raise(MouseMove, e);
                }
                else if (isDown)
                {
                    Raise(MouseDown, e);
                    if (!e.Handled && !injected)
                    {
                        Raise(ProtectedMouseDown, e);
                    }
                }
                else if (isUp && !injected)
                {
                    Raise(ProtectedMouseUp, e);
                }

                if (e.Handled)
                {
                    return new IntPtr(1);
                }
            }
            return Win32.CallNextHookEx(mouseHook, nCode, wParam, lParam);
        }

        private static Keys CurrentModifiers()
        {
            Keys modifiers = Keys.None;
            if (Win32.GetAsyncKeyState(VK_SHIFT) < 0)
            {
                modifiers |= Keys.Shift;
            }
            if (Win32.GetAsyncKeyState(VK_CONTROL) < 0)
            {
                modifiers |= Keys.Control;
            }
            if (Win32.GetAsyncKeyState(VK_MENU) < 0)
            {
                modifiers |= Keys.Alt;
            }
            if (Win32.GetAsyncKeyState(VK_LWIN) < 0 || Win32.GetAsyncKeyState(VK_RWIN) < 0)
            {
                modifiers |= WindowsModifier;
            }
            return modifiers;
        }

        /// <summary>
        /// Calls every handler on its own, so that one that throws does not keep the others from the event.
        /// </summary>
        private static void Raise(Delegate handlers, EventArgs e)
        {
            if (handlers == null)
            {
                return;
            }

            foreach (Delegate handler in handlers.GetInvocationList())
            {
                try
                {
                    handler.Method.Invoke(handler.Target, new object[] { null, e });
                }
                catch (TargetInvocationException exception)
                {
                    if (Exception != null)
                    {
                        Exception(handler.Target, new ExceptionEventArgs(exception.InnerException));
                    }
                }
            }
        }

        #endregion
    }
}
