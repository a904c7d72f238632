using System;
using System.Windows.Forms;
using KeyboardOverdrive.Classes;
using KeyboardOverdrive.Common.Config;
using KeyboardOverdrive.Forms;

namespace KeyboardOverdrive
{
    /// <summary>
    /// Starts the program, and says how it should end.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The switch with which the program, started elevated, only sets whether it starts with Windows.
        /// </summary>
        private const string StartWithWindowsSwitch = "/STARTWITHWINDOWS=";

        /// <summary>
        /// Whether a new copy of the program starts when this one has closed.
        /// </summary>
        public static bool ExitRestart { get; set; }

        /// <summary>
        /// Whether the program closes without asking.
        /// </summary>
        public static bool ExitForced { get; set; }

        public static string ExitMessage { get; set; }
        public static string ExitMessageTitle { get; set; }

        [STAThread]
        public static void Main(string[] args)
        {
            foreach (string argument in args)
            {
                if (argument.StartsWith(StartWithWindowsSwitch, StringComparison.OrdinalIgnoreCase))
                {
                    Registry.SetStartWithWindows(bool.Parse(argument.Substring(StartWithWindowsSwitch.Length)), Application.ExecutablePath);
                    return;
                }
            }

            Configuration.EnsureUserConfigFolder(Configuration.ConfigFolderPath);
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new ApplicationForm());
        }
    }
}
