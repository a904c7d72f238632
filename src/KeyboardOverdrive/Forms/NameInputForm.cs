namespace KeyboardOverdrive.Forms
{
    /// <summary>
    /// Asks for a name, such as that of a script or a script environment.
    /// </summary>
    public class NameInputForm : TextDialog
    {
        public NameInputForm()
            : this("New Script", "Enter the name of the new script", "")
        {
        }

        public NameInputForm(string initialName)
            : this("Rename Script", "Enter the new name of the script", initialName)
        {
        }

        public NameInputForm(string title, string prompt, string initialName)
            : base(title, prompt, initialName)
        {
        }

        public string NameText
        {
            get { return InputText; }
        }
    }
}
