using System;

namespace KeyboardOverdrive
{
    /// <summary>
    /// Handles an event that carries a text, such as the name of an archive entry.
    /// </summary>
    public delegate void TextHandler(object sender, TextArgs args);

    /// <summary>
    /// Event arguments carrying a text.
    /// </summary>
    public class TextArgs : EventArgs
    {
        public string Text { get; private set; }

        public TextArgs(string text)
        {
            this.Text = text;
        }
    }
}
