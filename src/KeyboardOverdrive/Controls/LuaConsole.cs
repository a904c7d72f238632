using System;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using LuaInterface;

namespace KeyboardOverdrive.Controls
{
    /// <summary>
    /// Handles a click on an error line that names a script file and a line (1-based).
    /// </summary>
    public delegate void ErrorClickEventHandler(string filename, int line);

    /// <summary>
    /// The console of a script environment: its output, and a command line that runs what is
    /// typed in the environment's Lua state. Clicking an error line that names a script and a
    /// line raises ErrorClick.
    /// </summary>
    public class LuaConsole : UserControl
    {
        private static readonly Regex errorLocation = new Regex(@"([^\s:""\[\]]+\.lua):(\d+):");

        private readonly TextBox output = new TextBox();
        private readonly TextBox commandLine = new TextBox();
        private Lua environment;

        public LuaConsole()
        {
            output.Multiline = true;
            output.ReadOnly = true;
            output.ScrollBars = ScrollBars.Vertical;
            output.Dock = DockStyle.Fill;
            output.BackColor = SystemColors.Window;
            output.Font = new Font(FontFamily.GenericMonospace, 9F);
            output.MouseDoubleClick += Output_MouseDoubleClick;
            commandLine.Dock = DockStyle.Bottom;
            commandLine.Font = output.Font;
            commandLine.KeyDown += CommandLine_KeyDown;
            Controls.Add(output);
            Controls.Add(commandLine);
        }

        public event ErrorClickEventHandler ErrorClick;

        /// <summary>
        /// The text box commands are typed in.
        /// </summary>
        public TextBoxBase CommandLineComponent
        {
            get { return commandLine; }
        }

        /// <summary>
        /// Sets the Lua state commands run in; null while the environment is stopped.
        /// </summary>
        public void SetEnvironment(Lua lua)
        {
            environment = lua;
        }

        public void WriteConsole(string text)
        {
            WriteConsoleNoNewline(text + Environment.NewLine);
        }

        public void WriteConsoleNoNewline(string text)
        {
            output.AppendText(text);
        }

        /// <summary>
        /// Runs the command line's text and shows what it returns or the error it raises.
        /// </summary>
        private void CommandLine_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Enter)
            {
                return;
            }
            e.Handled = e.SuppressKeyPress = true;

            string command = commandLine.Text;
            commandLine.Clear();
            WriteConsole("> " + command);
            if (environment == null)
            {
                WriteConsole("The script environment is not running.");
                return;
            }

            try
            {
                object[] results = environment.DoString(command);
                if (results != null)
                {
                    foreach (object result in results)
                    {
                        WriteConsole(result == null ? "nil" : result.ToString());
                    }
                }
            }
            catch (LuaException error)
            {
                WriteConsole(error.Message);
            }
        }

        private void Output_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            string text = output.Text;
            int index = output.GetCharIndexFromPosition(e.Location);
            if (text.Length == 0)
            {
                return;
            }

            int start = text.LastIndexOf('\n', Math.Max(0, Math.Min(index, text.Length) - 1)) + 1;
            int end = text.IndexOf('\n', start);
            Match match = errorLocation.Match(text.Substring(start, (end < 0 ? text.Length : end) - start));
            if (match.Success && ErrorClick != null)
            {
                ErrorClick(Path.GetFileName(match.Groups[1].Value), int.Parse(match.Groups[2].Value));
            }
        }
    }
}
