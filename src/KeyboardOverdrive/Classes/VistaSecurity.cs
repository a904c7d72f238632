using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Security.Principal;
using System.Windows.Forms;

namespace KeyboardOverdrive.Classes
{
    /// <summary>
    /// User Account Control helpers: who we run as, and starting the program elevated or not.
    /// </summary>
    public static class VistaSecurity
    {
        private const uint BCM_SETSHIELD = 0x160C;

        /// <summary>
        /// Gets a value indicating whether the program runs with administrator rights.
        /// </summary>
        public static bool IsAdmin
        {
            get { return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator); }
        }

        /// <summary>
        /// Shows or hides the UAC shield on a button whose action needs elevation.
        /// </summary>
        public static void SetButtonShield(Button button, bool showShield)
        {
            button.FlatStyle = FlatStyle.System;
            Win32.SendMessage(button.Handle, BCM_SETSHIELD, IntPtr.Zero, showShield ? new IntPtr(1) : IntPtr.Zero);
        }

        /// <summary>
        /// Starts a program with administrator rights, waiting for it to end if asked.
        /// </summary>
        /// <returns>False if it could not be started, e.g. the user declined.</returns>
        public static bool StartElevated(string path, string arguments, bool wait)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo(path, arguments);
            startInfo.UseShellExecute = true;
            startInfo.Verb = "runas";
            try
            {
                Process process = Process.Start(startInfo);
                if (wait && process != null)
                {
                    process.WaitForExit();
                }
                return true;
            }
            catch (Win32Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Starts a new copy of the program, as the one that is closing now.
        /// </summary>
        public static void Restart()
        {
            Process.Start(Application.ExecutablePath);
        }

        public static void RestartElevated()
        {
            StartElevated(Application.ExecutablePath, "", false);
        }

        /// <summary>
        /// Starts a new copy of the program without asking for elevation.
        /// </summary>
        public static void RestartAsUser()
        {
            ProcessStartInfo startInfo = new ProcessStartInfo(Application.ExecutablePath);
            startInfo.UseShellExecute = false;
            Process.Start(startInfo);
        }
    }
}
