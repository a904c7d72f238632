/*
 * Holds the application's per-user settings and macro archives as static state, set up once by the
 * static constructor. The constructor builds the config folder paths under APPDATA, loads the INI
 * settings file, and opens four SerialObjectArchive files whose key is tied to the system drive's
 * volume serial. Each settings property reads its value from the INI file on get, and writes and
 * saves the file on every set. The scope helpers walk the three macro archives, read each
 * deserialized object's Properties dictionary by reflection, and delete or rewrite entries by
 * their ScopeName. The remaining helpers parse dotted parameter names such as "a.b[2]" and join
 * string arrays.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using KeyboardOverdrive.Classes;
using System.Diagnostics;
using KeyboardOverdrive.Common.LuaAPI;
using KeyboardOverdrive.Macros.Serialized;

namespace KeyboardOverdrive.Common.Config
{
    public static class Configuration
    {
        #region Application Config File

        /* Config Files */
        public static IniConfigFile AppConfigFile { get; private set; }

        /// <summary>
        /// The scopes archive sits directly in the config folder, while the three macro archives
        /// below sit in the Macros subfolder.
        /// </summary>
        public static SerialObjectArchive ScopesConfigFile { get; private set; }
        public static SerialObjectArchive SequenceConfigFile { get; private set; }
        public static SerialObjectArchive StringSubstitutionConfigFile { get; private set; }
        public static SerialObjectArchive RemappingConfigFile { get; private set; }
        public static string MacroConfigFolderPath { get; private set; }

        /// <summary>
        /// Ends with a directory separator, so callers append file and folder names without adding
        /// one; EnsureUserConfigFolder depends on this.
        /// </summary>
        public static string ConfigFolderPath { get; private set; }

        /* Application Settings */
        public static bool DisableShowOnTop
        {
            get => AppConfigFile.GetBoolean("Settings", "DisableShowOnTop");
            // Each setter saves the INI file at once, so setting several properties in a row
            // writes the file once per property.
            set
            {
                AppConfigFile.Set("Settings", "DisableShowOnTop", value);
                AppConfigFile.Save();
            }
        }

        public static bool DisableHideFromTaskbar
        {
            // Stored under the INI key DisableHideFromSystemTray, so existing files and any other
            // reader must use that key, not the property name.
            get => AppConfigFile.GetBoolean("Settings", "DisableHideFromSystemTray");
            set
            {
                AppConfigFile.Set("Settings", "DisableHideFromSystemTray", value);
                AppConfigFile.Save();
            }
        }

        public static bool DisableHideOnMinimize
        {
            get => AppConfigFile.GetBoolean("Settings", "DisableHideOnMinimize");
            set
            {
                AppConfigFile.Set("Settings", "DisableHideOnMinimize", value);
                AppConfigFile.Save();
            }
        }

        public static bool DisablePromptOnExit
        {
            get => AppConfigFile.GetBoolean("Settings", "DisablePromptOnExit");
            set
            {
                AppConfigFile.Set("Settings", "DisablePromptOnExit", value);
                AppConfigFile.Save();
            }
        }

        public static bool DisableUpdateCheck
        {
            get => AppConfigFile.GetBoolean("Settings", "DisableUpdateCheck");
            set
            {
                AppConfigFile.Set("Settings", "DisableUpdateCheck", value);
                AppConfigFile.Save();
            }
        }

        public static string StringCaptureHotKey
        {
            // Kept as raw text; no format check is done here.
            get => AppConfigFile.GetString("Settings", "StringCaptureHotKey");
            set
            {
                AppConfigFile.Set("Settings", "StringCaptureHotKey", value);
                AppConfigFile.Save();
            }
        }

        public static bool StartWithWindows
        {
            get => AppConfigFile.GetBoolean("Settings", "StartWithWindows");
            set
            {
                AppConfigFile.Set("Settings", "StartWithWindows", value);
                AppConfigFile.Save();
            }
        }

        public static bool DisableStickyKeys
        {
            get => AppConfigFile.GetBoolean("Settings", "DisableStickyKeys");
            set
            {
                AppConfigFile.Set("Settings", "DisableStickyKeys", value);
                AppConfigFile.Save();
            }
        }

        public static bool RunElevated
        {
            get => AppConfigFile.GetBoolean("Settings", "RunElevated");
            set
            {
                AppConfigFile.Set("Settings", "RunElevated", value);
                AppConfigFile.Save();
            }
        }

        /// <summary>
        /// Clamped to 40..200 on read, so a stored 250 returns 200 and a stored 10 returns 40. Any
        /// text Convert.ToInt32 rejects makes the getter return 75.
        /// </summary>
        public static int ControllerMouseSpeed
        {
            get
            {
                try
                {
                    int ret = Convert.ToInt32(AppConfigFile.GetString("Settings", "ControllerMouseSpeed"));
                    if (ret < 40)
                        ret = 40;
                    if (ret > 200)
                        ret = 200;
                    return ret;
                }
                catch
                {
                    return 75;
                }
            }
            set
            {
                // The setter stores the number as text without clamping, so an out-of-range value
                // stays in the file and is only clamped when read.
                AppConfigFile.Set("Settings", "ControllerMouseSpeed", "" + value);
                AppConfigFile.Save();
            }
        }

        #endregion

        /// <summary>
        /// Runs once, before the first use of any Configuration member, so every path, the INI file
        /// and all archives are ready by then. An exception here surfaces as
        /// TypeInitializationException and leaves the class unusable for the rest of the process.
        /// </summary>
        static Configuration()
        {
            /* Get Application Config Folder */
            string appData = Environment.GetEnvironmentVariable("APPDATA");
            // With APPDATA at ...\AppData\Roaming this yields ...\Roaming\<vendor
            // folder>\KeyboardOverdrive\ with a trailing separator. If APPDATA is unset, the null
            // concatenates as empty and the path starts at the root of the current drive.
            ConfigFolderPath = appData + Path.DirectorySeparatorChar + "Mellalia.com" + Path.DirectorySeparatorChar + "KeyboardOverdrive" + Path.DirectorySeparatorChar;
            MacroConfigFolderPath = ConfigFolderPath + "Macros" + Path.DirectorySeparatorChar;

            /* Application Config */
            AppConfigFile = new IniConfigFile(ConfigFolderPath + "KeyboardOverdrive.ini");
            AppConfigFile.Load();

            /* Program Scope Exceptions Archive */
            ScopesConfigFile = GetArchive(ConfigFolderPath + "Scopes.mzip");

            /* Sequence Macro Archive */
            SequenceConfigFile = GetArchive(MacroConfigFolderPath + "Sequence.mzip");

            /* StringSubstitution Macro Archive */
            StringSubstitutionConfigFile = GetArchive(MacroConfigFolderPath + "StringSubstitution.mzip");

            /* InputRemapping Macro Archive */
            RemappingConfigFile = GetArchive(MacroConfigFolderPath + "Remapping.mzip");
        }

        /// <summary>
        /// Builds the archive key from a fixed prefix plus the volume serial of the system drive,
        /// so the same archive file is opened with a different key on a volume with another serial.
        /// If the SystemDrive variable is missing, the lookup returns null and ToString throws.
        /// </summary>
        private static SerialObjectArchive GetArchive(string path)
        {
            /* Read the System Drive's Serial Number  */
            var sysEnvironment = Environment.GetEnvironmentVariables();
            string drive = sysEnvironment["SystemDrive"].ToString();
            string serial = Win32.GetVolumeSerial(drive);

            string key = "ARCHIVE_KEY_PLACEHOLDER" + serial;

            SerialObjectArchive configArchive = new SerialObjectArchive(path, key);

            return configArchive;
        }

        /// <summary>
        /// Deletes from the Remapping, Sequence and StringSubstitution archives every entry whose
        /// Properties["ScopeName"] equals scopeName (ordinal, case-sensitive). Matches are gathered
        /// first and deleted after each archive's scan. An entry that fails to deserialize, or
        /// lacks Properties or a ScopeName key, is shown in a message box and skipped. The Scopes
        /// archive and MacroManager's in-memory list are not touched.
        /// </summary>
        public static void RemoveMacrosByScope(string scopeName)
        {
            List<string> jobList;
            foreach (SerialObjectArchive sourceArchive in new SerialObjectArchive[] { Configuration.RemappingConfigFile, Configuration.SequenceConfigFile, Configuration.StringSubstitutionConfigFile })
            {
                string[] entries = sourceArchive.GetDirectory("");
                jobList = new List<string>();
                foreach (string item in entries)
                {
                    try
                    {
                        object obj = sourceArchive.GetDeserializedObject(item);

                        // Properties is read by reflection so that one loop serves every macro
                        // type; the cast throws if the property is not a Dictionary<string,
                        // string>.
                        Dictionary<string, string> properties = (Dictionary<string, string>)obj.GetType().InvokeMember("Properties", BindingFlags.GetProperty, null, obj, new object[] { });
                        if (properties["ScopeName"].Equals(scopeName))
                        {
                            jobList.Add(item);
                        }
                    } catch (Exception e)
                    {
                        MessageBox.Show(Forms.ApplicationForm.Singleton, e.Message + Environment.NewLine + e.StackTrace, "Exception");
                    }
                }

                foreach (string item in jobList)
                {
                    sourceArchive.DeleteObject(item);
                }
            }
        }

        /// <summary>
        /// Sets ScopeName to newScopeName on every macro entry in the three macro archives whose
        /// scope equals scopeName, saving each changed object under its own entry name. Errors are
        /// shown per entry and skipped, so a rename can end up partial when some entries fail.
        /// </summary>
        public static void ChangeMacroScope(string scopeName, string newScopeName)
        {
            foreach (SerialObjectArchive sourceArchive in new SerialObjectArchive[] { Configuration.RemappingConfigFile, Configuration.SequenceConfigFile, Configuration.StringSubstitutionConfigFile })
            {
                string[] entries = sourceArchive.GetDirectory("");
                foreach (string item in entries)
                {
                    try
                    {
                        object obj = sourceArchive.GetDeserializedObject(item);

                        Dictionary<string, string> properties = (Dictionary<string, string>)obj.GetType().InvokeMember("Properties", BindingFlags.GetProperty, null, obj, new object[] { });
                        if (properties["ScopeName"].Equals(scopeName))
                        {
                            properties["ScopeName"] = newScopeName;
                            sourceArchive.SaveSerializedObject(item, obj);
                        }
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show(Forms.ApplicationForm.Singleton, e.Message + Environment.NewLine + e.StackTrace, "Exception");
                    }
                }
            }
        }

        //
        // Config Files
        //
        public static void EnsureUserConfigFolder(string configFolderPath)
        {
            /* Ensure the config folders exists */
            string macroFolder = configFolderPath + "Macros";
            // Both subfolder paths are plain concatenations, which also rely on configFolderPath
            // ending with a separator.
            string scriptFolder = configFolderPath + "ScriptConsoles";
            // With a trailing separator, GetDirectoryName only strips that separator. Example:
            // ...\Roaming\V\KeyboardOverdrive\ gives settingsPath ...\Roaming\V\KeyboardOverdrive
            // and appDataPath ...\Roaming\V.
            string settingsPath = Path.GetDirectoryName(configFolderPath);
            string appDataPath = Path.GetDirectoryName(settingsPath);

            // Parents are created before children, and a folder that already exists is skipped.
            if (Directory.Exists(appDataPath) == false)
            {
                Directory.CreateDirectory(appDataPath);
            }

            if (Directory.Exists(settingsPath) == false)
            {
                Directory.CreateDirectory(settingsPath);
            }

            if (Directory.Exists(scriptFolder) == false)
            {
                Directory.CreateDirectory(scriptFolder);
            }

            if (Directory.Exists(macroFolder) == false)
            {
                Directory.CreateDirectory(macroFolder);
            }
        }

        /// <summary>
        /// True for any dotted name such as "a.b"; unlike getNumberOfElements, it throws on null.
        /// </summary>
        public static bool hasMultipleElements(string parameterName)
        {
            return (parameterName.Contains(".") == true);
        }

        public static int getNumberOfElements(string parameterName)
        {
            int count = 1;
            int stringLen = 0;
            if (parameterName == null) return 0;
            // Only dots before the last character are counted, so a trailing dot adds nothing:
            // "a.b.c" gives 3, "a.b." gives 2, "" gives 1 and null gives 0.
            stringLen = (parameterName.Length - 1);
            for (int i = 0; i < stringLen; i++)
            {
                if (parameterName[i] == '.')
                    count++;
            }
            return count;
        }

        /// <summary>
        /// Returns the index-th dot-separated part, with an optional [n] suffix split into Name and
        /// Index. Example: for "a.b[3].c", index 1 gives "b" and 3, index 2 gives "c" and -1, and
        /// index 3 gives null and -1. A negative index throws IndexOutOfRangeException.
        /// </summary>
        public static Element getElement(string parameterName, int index)
        {
            char[] delims = new char[1] { '.' };
            string[] splits = parameterName.Split(delims);
            Element e = default(Element);
            if (index >= splits.Length)
            {
                e.Name = null;
                e.Index = -1;
            }
            else if (splits[index].Contains("["))
            {
                char[] subDelims = new char[1] { '[' };
                e.Name = splits[index].Split(subDelims)[0];
                // The text after '[' must be an integer once ']' is removed, or Convert.ToInt32
                // throws FormatException; "b[]" leaves an empty string and throws too.
                e.Index = Convert.ToInt32(splits[index].Split(subDelims)[1].Replace("]", ""));
            }
            else
            {
                e.Name = splits[index];
                e.Index = -1;
            }
            return e;
        }

        /// <summary>
        /// Puts sep between items, never before the first: {"a","b","c"} with "," gives "a,b,c". A
        /// null or empty array gives "".
        /// </summary>
        public static string ArrayToString(string[] array, string sep)
        {
            string ret = null;
            if (array != null)
            {
                foreach (string item in array)
                {
                    if (ret != null)
                        ret += sep;
                    ret += item;
                }
            }
            return ret ?? "";
        }

    }
}
