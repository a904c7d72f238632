using System.Windows.Forms;
using System.Drawing;

namespace KeyboardOverdrive.Controls
{
    /// <summary>
    /// Overrides the paint behavior for the ComboBox for when the control is disabled so that the combobox can be made read-only
    /// </summary>
    public class ExComboBox: System.Windows.Forms.ComboBox
    {
        public ExComboBox()
        {
        }

        protected override void OnPaintBackground(PaintEventArgs pe)
        {
            this.ForeColor = System.Drawing.Color.DarkBlue;
            base.OnPaintBackground(pe);
            this.ForeColor = System.Drawing.Color.DarkBlue;
        }
    }
}
