namespace KeyboardOverdrive.Panels
{
    /// <summary>
    /// The pages of the main window, in the order of its tabs.
    /// </summary>
    public static class Tab
    {
        public const int StartPage = 0;
        public const int StringMacros = 1;
        public const int KeyMappings = 2;
        public const int Scripts = 3;
        public const int Settings = 4;
    }
}
