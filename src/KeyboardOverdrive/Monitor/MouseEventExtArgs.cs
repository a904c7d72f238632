using System.Windows.Forms;

namespace KeyboardOverdrive.Monitor
{
    /// <summary>
    /// Mouse event arguments of a hooked mouse event; setting Handled keeps the event from other programs.
    /// </summary>
    public class MouseEventExtArgs : MouseEventArgs
    {
        public bool Handled { get; set; }

        public MouseEventExtArgs(MouseButtons button, int clicks, int x, int y, int delta)
            : base(button, clicks, x, y, delta)
        {
        }
    }
}
