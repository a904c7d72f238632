using Microsoft.Win32;

namespace KeyboardOverdrive.Classes
{
    /// <summary>
    /// The program's entry under HKCU\Software\Microsoft\Windows\CurrentVersion\Run.
    /// </summary>
    public static class Registry
    {
        private const string RunKeyPath = @"Software\Microsoft\Windows\CurrentVersion\Run";
        private const string ValueName = "KeyboardOverdrive";

        /// <summary>
        /// Gets a value indicating whether the program starts with Windows.
        /// </summary>
        public static bool ContainsStartWithWindows
        {
            get
            {
                using (RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(RunKeyPath))
                {
                    return key != null && key.GetValue(ValueName) != null;
                }
            }
        }

        /// <summary>
        /// Writes or removes the entry that starts the given program with Windows.
        /// </summary>
        public static void SetStartWithWindows(bool startWithWindows, string executablePath)
        {
            using (RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(RunKeyPath))
            {
                if (startWithWindows)
                {
                    key.SetValue(ValueName, "\"" + executablePath + "\"");
                }
                else
                {
                    key.DeleteValue(ValueName, false);
                }
            }
        }
    }
}
