using System;
using System.IO;
using System.Windows.Forms;
using KeyboardOverdrive.Common.Config;

namespace KeyboardOverdrive.Controls
{
    /// <summary>
    /// Writes time-stamped lines to log files in the program's data folder.
    /// </summary>
    public class Logger : Timer
    {
        private static readonly object fileLock = new object();

        /// <summary>
        /// Appends a time-stamped line to the log file.
        /// </summary>
        public static void WriteToLog(string logFileName, string message)
        {
            lock (fileLock)
            {
                Directory.CreateDirectory(Configuration.ConfigFolderPath);
                File.AppendAllText(Configuration.ConfigFolderPath + logFileName, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + message + Environment.NewLine);
            }
        }
    }
}
