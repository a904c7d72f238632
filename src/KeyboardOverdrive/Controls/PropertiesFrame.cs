using System.Drawing;
using System.Windows.Forms;

namespace KeyboardOverdrive.Controls
{
    /// <summary>
    /// A titled frame of the studio's debug panels.
    /// </summary>
    public class PropertiesFrame : UserControl
    {
        private readonly Label titleLabel = new Label();

        public PropertiesFrame()
        {
            titleLabel.Dock = DockStyle.Top;
            titleLabel.Height = 18;
            titleLabel.BackColor = SystemColors.ActiveCaption;
            titleLabel.ForeColor = SystemColors.ActiveCaptionText;
            titleLabel.TextAlign = ContentAlignment.MiddleLeft;
            Controls.Add(titleLabel);
        }

        public string Title
        {
            get { return titleLabel.Text; }
            set { titleLabel.Text = value; }
        }
    }
}
