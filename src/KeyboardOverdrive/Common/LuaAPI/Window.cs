/*
 * Wraps a native window handle for scripts. It exposes the window's text, visibility, minimized
 * and maximized state, and z-order neighbours, plus the active, focused, foreground and desktop
 * windows, through Win32 helpers. Instances come from GetWindow, which returns the windowList
 * entry with a matching handle or else a new wrapper. The static constructor subscribes to
 * ApplicationForm's foreground change. Each change purges wrappers whose handles no longer name
 * windows, then raises the static ForegroundWindowChanged event with the new foreground window.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using KeyboardOverdrive.Classes;
using KeyboardOverdrive.Forms;

namespace KeyboardOverdrive.Common.LuaAPI
{
    public delegate void WindowChangeHandler(Window window, EventArgs e);

    /// <summary>
    /// Wrapper for native functions and values
    /// </summary>
    public class Window
    {
        #region Private members

        static List<Window> windowList;

        static WindowChangeHandler fgWindowChanged;
        #endregion
        #region Public accessor members
        /// <summary>
        /// Get the native window handle as an Int32
        /// </summary>
        public Int32 Hwnd { get { return (Int32)HwndPtr; } }

        /// <summary>
        /// Get the native window handle as an IntPtr
        /// </summary>
        public IntPtr HwndPtr { get; private set; }

        /// <summary>
        /// Top, Bottom, Next and Previous ask GetWindow for the window at that z-order position
        /// relative to this one. Each returns null when the call yields a zero handle.
        /// </summary>
        public Window Top {
            get { 
                IntPtr newHwnd = Win32.GetWindow(HwndPtr, GW_HWNDFIRST);
                if (newHwnd == IntPtr.Zero)
                    return null;
                return GetWindow(newHwnd);
            } 
        }

        public Window Bottom {
            get {
                IntPtr newHwnd = Win32.GetWindow(HwndPtr, GW_HWNDLAST);
                if (newHwnd == IntPtr.Zero)
                    return null;
                return GetWindow(newHwnd);
            }
        }

        public Window Next {
            get {
                IntPtr newHwnd = Win32.GetWindow(HwndPtr, GW_HWNDNEXT);
                if (newHwnd == IntPtr.Zero)
                    return null;
                return GetWindow(newHwnd);
            }
        }

        public Window Previous {
            get {
                IntPtr newHwnd = Win32.GetWindow(HwndPtr, GW_HWNDPREV);
                if (newHwnd == IntPtr.Zero)
                    return null;
                return GetWindow(newHwnd);
            }
        }

        /// <summary>
        /// Relation codes for the native GetWindow call used by the four z-order properties above.
        /// </summary>
        const uint GW_HWNDFIRST = 0;
        const uint GW_HWNDNEXT = 2;
        const uint GW_HWNDLAST = 1;
        const uint GW_HWNDPREV = 3;

        const int SW_MINIMIZE = 6;

        private Window(IntPtr hwnd)
        {
            HwndPtr = hwnd;
        }

        static Window()
        {
            windowList = new List<Window>();

            ApplicationForm.ForegroundWindowChanged += new EventHandler(ForegroundWindowChangedEventHandler);

            windowList.Clear();
        }

        private static Window GetWindow(Int32 hwnd)
        {
            return GetWindow(new IntPtr(hwnd));
        }

        private static Window GetWindow(IntPtr hwnd)
        {
            foreach (Window w in windowList)
            {
                if (w.Hwnd == hwnd.ToInt32())
                {
                    return w;
                }
            }

            return new Window(hwnd);
        }

        private static void PurgeOldWindows()
        {
            Window windowToDelete;

            // Removes one invalid entry per pass and then rescans, because the list cannot be
            // changed while a foreach is enumerating it. The loop ends after a pass finds nothing
            // to remove.
            do
            {
                windowToDelete = null;
                foreach (Window w in windowList)
                {
                    if (w.HandleValid == false)
                    {
                        windowToDelete = w;
                        break;
                    }
                }

                if (windowToDelete != null)
                {
                    windowList.Remove(windowToDelete);
                }
            } while (windowToDelete != null);
        }

        private static void HookManager_ShowWindow(object sender, EventArgs e)
        {
        }
        #endregion
        #region Events

        /// <summary>
        /// Handlers are stored in the static fgWindowChanged delegate and are called from
        /// ForegroundWindowChangedEventHandler.
        /// </summary>
        public static event WindowChangeHandler ForegroundWindowChanged
        {
            add { fgWindowChanged += value; }
            remove { fgWindowChanged -= value; }
        }

        static void ForegroundWindowChangedEventHandler(object sender, EventArgs e)
        {
            // Purging first drops wrappers for closed windows from windowList before the new
            // foreground window is looked up.
            PurgeOldWindows();

            if (fgWindowChanged != null)
            {
                fgWindowChanged(GetWindow(ApplicationForm.ForegroundWindow), new EventArgs());
            }
        }

        #endregion
        #region Public properties

        public static Window ActiveWindow
        {
            get { return GetWindow(Win32.GetActiveWindow()); }
            // This setter and the two below do nothing when the handle no longer names a window.
            set { if (value.HandleValid) { Win32.SetActiveWindow(value.HwndPtr); } }
        }

        public static Window KeyboardFocus
        {
            get { return GetWindow(Win32.GetFocus()); }
            set { if (value.HandleValid) { Win32.SetFocus(value.HwndPtr); } }
        }

        public static Window ForegroundWindow
        {
            get { return GetWindow(Win32.GetForegroundWindow()); }
            set { if (value.HandleValid) { Win32.SetForegroundWindow(value.HwndPtr); } }
        }

        public static Window DesktopWindow
        {
            get { return GetWindow(Win32.GetDesktopWindow()); }
        }

        public string Text
        {
            get { return Win32.SafeGetWindowText(HwndPtr); }
            set { Win32.SetWindowText(HwndPtr, value); }
        }

        public bool Visible
        {
            get { return Win32.IsWindowVisible(HwndPtr); }
            set { if (value) { Show(); } else { Hide(); } }
        }

        public bool Minimized
        {
            get { return Win32.IsIconic(HwndPtr); }
            // Setting false restores only a window that is currently minimized; any other window
            // is left as it is. Maximized follows the same rule.
            set { if (value) { Win32.ShowWindow(HwndPtr, SW_MINIMIZE); } else if (Win32.IsIconic(HwndPtr)) { Win32.ShowWindow(HwndPtr, Win32.SW_RESTORE); } }            
        }

        public bool Maximized
        {
            get { return Win32.IsZoomed(HwndPtr); }
            set { if (value) { Win32.ShowWindow(HwndPtr, Win32.SW_SHOWMAXIMIZED); } else if (Win32.IsZoomed(HwndPtr)) { Win32.ShowWindow(HwndPtr, Win32.SW_RESTORE); } }          
        }

        public Rectangle Rectangle
        {
            get
            {
               return Win32.GetWindowClientRectangle(HwndPtr);
            }
        }

        public bool HandleValid
        {
            get
            {
               return Win32.IsWindow(HwndPtr);
            }
        }
        #endregion
        #region Public methods
        /// <summary>
        /// Empty, but calling any static member runs the static constructor first if it has not yet
        /// run, which hooks the foreground change event.
        /// </summary>
        public static void Init()
        {
        }

        public void BringToTop()
        {
            Win32.BringWindowToTop(HwndPtr);
        }

        public void ForceToForeground()
        {
            Win32.ForceSetForegroundWindow(HwndPtr);
        }

        public void Show()
        {
            Win32.ShowWindow(HwndPtr, Win32.SW_SHOW);
        }

        public void Hide()
        {
            Win32.ShowWindow(HwndPtr, Win32.SW_HIDE);
        }
        #endregion
    }
}
