using System;
using System.Collections.Generic;
using System.IO;

namespace KeyboardOverdrive.Common.Config
{
    /// <summary>
    /// A settings file made of [Section] headers and key=value lines.
    /// </summary>
    public class IniConfigFile
    {
        #region Fields

        private readonly string path;
        private readonly Dictionary<string, Dictionary<string, string>> sections = new Dictionary<string, Dictionary<string, string>>();

        #endregion

        public IniConfigFile(string path)
        {
            this.path = path;
        }

        #region Load / Save

        /// <summary>
        /// Reads the file; a missing file holds no settings.
        /// </summary>
        public void Load()
        {
            sections.Clear();
            if (!File.Exists(path))
            {
                return;
            }

            string section = "";
            foreach (string rawLine in File.ReadAllLines(path))
            {
                string line = rawLine.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2);
                }
                else if (line.Contains("="))
                {
                    int split = line.IndexOf('=');
                    Set(section, line.Substring(0, split), line.Substring(split + 1));
                }
            }
        }

        /// <summary>
        /// Writes every setting to the file, creating its folder if needed.
        /// </summary>
        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (StreamWriter writer = new StreamWriter(path))
            {
                foreach (KeyValuePair<string, Dictionary<string, string>> section in sections)
                {
                    writer.WriteLine("[" + section.Key + "]");
                    foreach (KeyValuePair<string, string> setting in section.Value)
                    {
                        writer.WriteLine(setting.Key + "=" + setting.Value);
                    }
                    writer.WriteLine();
                }
            }
        }

        #endregion

        #region Get / Set

        /// <summary>
        /// Returns the value of the key, or "" when it is not set.
        /// </summary>
        public string GetString(string section, string key)
        {
            Dictionary<string, string> settings;
            string value;
            if (sections.TryGetValue(section, out settings) && settings.TryGetValue(key, out value))
            {
                return value;
            }
            return "";
        }

        /// <summary>
        /// Returns true only when the key holds "True".
        /// </summary>
        public bool GetBoolean(string section, string key)
        {
            return GetString(section, key).Equals("True", StringComparison.OrdinalIgnoreCase);
        }

        public void Set(string section, string key, bool value)
        {
            Set(section, key, value ? "True" : "False");
        }

        public void Set(string section, string key, string value)
        {
            if (!sections.ContainsKey(section))
            {
                sections.Add(section, new Dictionary<string, string>());
            }
            sections[section][key] = value;
        }

        #endregion
    }
}
