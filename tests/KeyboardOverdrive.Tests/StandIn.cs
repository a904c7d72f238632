using System;
using System.IO;
using System.Threading;

namespace KeyboardOverdrive.Tests
{
    /// <summary>
    /// Runs test code the way the program runs: on one UI thread (the one that installs the
    /// hooks), with the Windows stand-in's feed and log in a fresh folder, and APPDATA there too.
    /// </summary>
    public static class StandIn
    {
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "ko-tests-" + Guid.NewGuid().ToString("N"));
        public static readonly string FeedPath = Path.Combine(Folder, "input.txt");
        public static readonly string LogPath = Path.Combine(Folder, "output.txt");

        private static readonly Thread uiThread;
        private static readonly AutoResetEvent workReady = new AutoResetEvent(false);
        private static readonly AutoResetEvent workDone = new AutoResetEvent(false);
        private static Action work;
        private static Exception failure;

        static StandIn()
        {
            Directory.CreateDirectory(Folder);
            File.WriteAllText(FeedPath, "");
            Environment.SetEnvironmentVariable("KO_INPUT", FeedPath);
            Environment.SetEnvironmentVariable("KO_OUTPUT", LogPath);
            Environment.SetEnvironmentVariable("APPDATA", Path.Combine(Folder, "AppData"));
            Environment.SetEnvironmentVariable("SystemDrive", "/");

            uiThread = new Thread(() =>
            {
                while (true)
                {
                    workReady.WaitOne();
                    try
                    {
                        work();
                    }
                    catch (Exception exception)
                    {
                        failure = exception;
                    }
                    workDone.Set();
                }
            });
            uiThread.IsBackground = true;
            uiThread.SetApartmentState(ApartmentState.STA);
            uiThread.Start();
        }

        /// <summary>
        /// Runs the action on the UI thread and rethrows what it throws.
        /// </summary>
        public static void Run(Action action)
        {
            work = action;
            failure = null;
            workReady.Set();
            workDone.WaitOne();
            if (failure != null)
            {
                throw new Exception("On the UI thread: " + failure.Message, failure);
            }
        }

        /// <summary>
        /// Appends lines to the feed; they reach the hooks at the UI thread's next call into the stand-in.
        /// </summary>
        public static void Feed(params string[] lines)
        {
            File.AppendAllText(FeedPath, string.Join("\n", lines) + "\n");
        }

        /// <summary>
        /// Returns the log's lines written since the last call.
        /// </summary>
        public static string[] TakeLog()
        {
            if (!File.Exists(LogPath))
            {
                return new string[0];
            }
            string[] lines = File.ReadAllLines(LogPath);
            File.Delete(LogPath);
            return lines;
        }
    }
}
