using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace KeyboardOverdrive.Forms
{
    /// <summary>
    /// Shows where the help on a subject is, and opens it in the default browser on request.
    /// The help site itself is outside the program.
    /// </summary>
    public class HelpForm : Form
    {
        private readonly TextBox textBoxAddress = new TextBox();

        public HelpForm()
        {
            Label label = new Label();
            Button buttonOpen = new Button();

            label.Text = "The help on this subject is at:";
            label.Location = new Point(12, 12);
            label.AutoSize = true;
            textBoxAddress.ReadOnly = true;
            textBoxAddress.Location = new Point(12, 32);
            textBoxAddress.Size = new Size(360, 20);
            buttonOpen.Text = "Open in Browser";
            buttonOpen.AutoSize = true;
            buttonOpen.Location = new Point(12, 62);
            buttonOpen.Click += ButtonOpen_Click;

            Text = "Mellalia Keyboard Overdrive Help";
            ClientSize = new Size(384, 100);
            StartPosition = FormStartPosition.CenterScreen;
            Controls.AddRange(new Control[] { label, textBoxAddress, buttonOpen });
            textBoxAddress.Text = "http://help.mellalia.com/";
        }

        /// <summary>
        /// Shows the form on a help subject or address.
        /// </summary>
        public void SelectSubject(string subject)
        {
            textBoxAddress.Text = subject;
            Show();
            if (WindowState == FormWindowState.Minimized)
            {
                WindowState = FormWindowState.Normal;
            }
            Activate();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }

        private void ButtonOpen_Click(object sender, EventArgs e)
        {
            try
            {
                Process.Start(textBoxAddress.Text);
            }
            catch (Win32Exception exception)
            {
                MessageBox.Show(this, "No browser could be started: " + exception.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
    }
}
