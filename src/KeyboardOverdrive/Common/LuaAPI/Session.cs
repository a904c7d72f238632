using KeyboardOverdrive.Classes;

namespace KeyboardOverdrive.Common.LuaAPI
{
    /// <summary>
    /// The user's Windows session, for scripts.
    /// </summary>
    public static class Session
    {
        public static void Lock()
        {
            Win32.LockWorkStation();
        }

        public static void LogOff()
        {
            Win32.ExitWindowsEx(Win32.EWX_LOGOFF, 0);
        }
    }
}
