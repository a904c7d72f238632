using System;
using System.Diagnostics;
using System.ComponentModel;
using System.Security.Principal;

namespace KeyboardOverdrive.Common {
	public static class SchTasks {
		private static string Username { get { return Environment.UserDomainName + "\\" + Environment.UserName; } }

        /// <summary>
        /// Gets a value indicating whether the current user has elevated privileges (i.e. bypasses UAC).
        /// </summary>
        /// <value><c>true</c> if the current user has elevated privileges (i.e. bypasses UAC); otherwise, <c>false</c>.</value>
        private static bool IsAdmin
        {
            get
            {
                var user = WindowsIdentity.GetCurrent();
                var principal = new WindowsPrincipal(user);
                return principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
        }

        private static string StripQuotes(string value)
        {
            if (value == null)
                return null;
            return value.Replace("\"", string.Empty);
        }

        private static void RunSchTasks(string arguments)
        {
            if (IsAdmin == false)
            {
                throw new NotSupportedException("RunSchTasks must be called with administrator privileges");
            }
            var start = new ProcessStartInfo();
            start.UseShellExecute = false;
            start.WorkingDirectory = Environment.SystemDirectory;
            start.FileName = "schtasks.exe";
            start.Arguments = arguments;
            start.CreateNoWindow = true;
            try {
                using (var proc = Process.Start(start)) {
                    proc.WaitForExit();
                }
            }
            catch (Win32Exception) {
                // we didn't have administrator privileges
            }
        }

        /// <summary>
        /// Creates a new scheduled task.
        /// </summary>
        /// <param name="taskName">The name that will identify the task.</param>
        /// <param name="executablePath">The full path to the executable</param>
        /// <param name="executableArguments">Arguments to supply the executable when running on the schedule.</param>
        public static void Create(string taskName, string executablePath, string executableArguments) {
            var args = "/Create ";
            if (executableArguments == null) {
                args += "/tr \"'" + StripQuotes(executablePath) + "'\" ";
            }
            else {
                args += "/tr \"'" + StripQuotes(executablePath) + "' \\\"" + StripQuotes(executableArguments) + "\\\"\" ";
            }
            args += "/sc MONTHLY /TN \"" + StripQuotes(taskName) + "\"" ;

            RunSchTasks(args);
        }

        /// <summary>
        /// Deletes the scheduled task with the given name.
        /// </summary>
        /// <param name="taskName">Name of the task to be removed.</param>
        public static void Delete(string taskName) {
            string args = "/Delete /f /tn \"" + StripQuotes(taskName) + "\"";
            RunSchTasks(args);
        }

        /// <summary>
        /// Runs the schedule task.
        /// </summary>
        /// <param name="taskName">Name of the schedule task to run.</param>
        public static void Run(string taskName) {
            string args = "/Run /tn \"" + StripQuotes(taskName) + "\"";
            RunSchTasks(args);
        }
    }
}
