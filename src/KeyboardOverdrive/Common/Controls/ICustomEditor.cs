namespace KeyboardOverdrive.Common.Controls
{
    /// <summary>
    /// Edits a property grid value in a window of its own, such as a script section.
    /// </summary>
    public interface ICustomEditor
    {
        /// <summary>
        /// Opens the editor for the selected property and returns the value to show.
        /// </summary>
        string EditScript(object value);
    }
}
