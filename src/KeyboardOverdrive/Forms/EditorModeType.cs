namespace KeyboardOverdrive.Forms
{
    /// <summary>
    /// What the script studio shows: the script editor or the console, with or without the debug panels.
    /// </summary>
    public enum EditorModeType
    {
        ScriptEditMode,
        ScriptEditDebugMode,
        ConsoleMode,
        ConsoleDebugMode
    }
}
