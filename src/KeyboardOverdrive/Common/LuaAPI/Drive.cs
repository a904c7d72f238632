namespace KeyboardOverdrive.Common.LuaAPI
{
    /// <summary>
    /// Drives, for scripts.
    /// </summary>
    public static class Drive
    {
        /// <summary>
        /// Ejects the media of a drive such as "D:".
        /// </summary>
        /// <returns>True if the media was ejected.</returns>
        public static bool Eject(string drive)
        {
            return Wmi.EjectMedia(drive);
        }
    }
}
