using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using KeyboardOverdrive.Common.Config;
using KeyboardOverdrive.Forms;
using KeyboardOverdrive.Macros;
using Xunit;

namespace KeyboardOverdrive.Tests
{
    /// <summary>
    /// The tests share one program; it is closed when they are done, while the display is still there.
    /// </summary>
    [CollectionDefinition("Program")]
    public class ProgramCollection : ICollectionFixture<ProgramCollection.Closer>
    {
        public class Closer : IDisposable
        {
            public void Dispose()
            {
                StandIn.Run(StandIn.Close);
            }
        }
    }

    /// <summary>
    /// Runs test code the way the program runs: on one UI thread (the one that installs the
    /// hooks), with the Windows stand-in's feed and log in a fresh folder, and APPDATA there too.
    /// </summary>
    public static class StandIn
    {
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "ko-tests-" + Guid.NewGuid().ToString("N"));
        public static readonly string FeedPath = Path.Combine(Folder, "input.txt");
        public static readonly string LogPath = Path.Combine(Folder, "output.txt");
        public static readonly string JoystickPath = Path.Combine(Folder, "joystick.txt");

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
            Environment.SetEnvironmentVariable("KO_JOYSTICK", JoystickPath);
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

        private static ApplicationForm program;

        /// <summary>
        /// The program, started as Program.Main starts it, its macros loaded (UI thread only).
        /// </summary>
        public static ApplicationForm Program
        {
            get
            {
                if (program == null)
                {
                    Configuration.EnsureUserConfigFolder(Configuration.ConfigFolderPath);
                    ScriptEnvironment("Tests", "first.lua", "print('first')", "second.lua", "print('second')");
                    // saved by an earlier run, the setting is applied while the panels load
                    Configuration.DisableStickyKeys = true;
                    program = new ApplicationForm();
                    program.Show();
                    MacroManager.TaskThread.Join();
                }
                return program;
            }
        }

        /// <summary>
        /// Closes the program, if it was started, and disposes the script editors that it keeps hidden:
        /// Mono's finalizer of their tool strips would touch the display after it has gone (UI thread only).
        /// </summary>
        public static void Close()
        {
            if (program != null)
            {
                KeyboardOverdrive.Program.ExitForced = true;
                program.Close();
                program.Dispose();
            }
            foreach (KeyboardOverdrive.Classes.LuaEnvironment environment in (System.Collections.IEnumerable)typeof(KeyboardOverdrive.Classes.LuaEnvironment).GetField("instanceList", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null))
            {
                environment.StudioForm.Dispose();
            }
        }

        /// <summary>
        /// Creates a script environment's folder under ScriptConsoles: file names and texts, in run order.
        /// </summary>
        public static string ScriptEnvironment(string name, params string[] scripts)
        {
            string path = Path.Combine(Configuration.ConfigFolderPath + "ScriptConsoles", name);
            Directory.CreateDirectory(path);
            string config = "";
            for (int i = 0; i < scripts.Length; i += 2)
            {
                File.WriteAllText(Path.Combine(path, scripts[i]), scripts[i + 1]);
                config += scripts[i] + "\n";
            }
            File.WriteAllText(Path.Combine(path, "lua.config"), config);
            return path;
        }

        /// <summary>
        /// Runs the action on the UI thread and rethrows what it throws; a minute at most.
        /// </summary>
        public static void Run(Action action)
        {
            work = action;
            failure = null;
            workReady.Set();
            if (!workDone.WaitOne(TimeSpan.FromMinutes(1)))
            {
                throw new TimeoutException("The UI thread did not finish in a minute (a dialog may be open).");
            }
            if (failure != null)
            {
                throw new Exception("On the UI thread: " + failure.Message, failure);
            }
        }

        /// <summary>
        /// Lets the UI thread handle its messages and timers for a while (UI thread only).
        /// </summary>
        public static void Pump(int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            do
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
            while (DateTime.Now < end);
        }

        /// <summary>
        /// Appends lines to the feed; they reach the hooks at the UI thread's next call into the stand-in.
        /// </summary>
        public static void Feed(params string[] lines)
        {
            File.AppendAllText(FeedPath, string.Join("\n", lines) + "\n");
        }

        /// <summary>
        /// Acts on the first open form that matches as soon as there is one, such as a dialog (UI thread only).
        /// </summary>
        public static void WhenOpen<T>(Func<T, bool> match, Action<T> act) where T : Form
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(match);
                if (form != null)
                {
                    timer.Stop();
                    act(form);
                }
            };
            timer.Start();
        }

        /// <summary>
        /// Feeds a press (down and up) of each key, and lets the UI thread take them (UI thread only).
        /// </summary>
        public static void Press(params string[] keys)
        {
            foreach (string key in keys)
            {
                Feed("down " + key, "up " + key);
            }
            KeyboardOverdrive.Classes.Win32.GetForegroundWindow();
        }

        /// <summary>
        /// Delivers a key press to the focused control as the message loop does: the control and
        /// the form or grid around it may take it first (UI thread only).
        /// </summary>
        public static void Key(Control control, Keys key)
        {
            Deliver(control, 0x100, (int)key);
        }

        /// <summary>
        /// Types the characters into the focused control as the message loop delivers them (UI thread only).
        /// </summary>
        public static void Type(Control control, string text)
        {
            foreach (char character in text)
            {
                Deliver(control, 0x102, character);
            }
        }

        private static void Deliver(Control control, int messageId, int parameter)
        {
            Message message = Message.Create(control.Handle, messageId, (IntPtr)parameter, IntPtr.Zero);
            if (control.PreProcessControlMessage(ref message) != PreProcessControlState.MessageProcessed)
            {
                typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { message });
            }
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
