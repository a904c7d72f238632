namespace KeyboardOverdrive.Forms
{
    /// <summary>
    /// Handles a change of an environment's scripts, given in run order.
    /// </summary>
    public delegate void ScriptFilesChangedHandler(string[] files);
}
