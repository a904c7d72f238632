/*
 * Lists script environments by short name in a ListBox and keeps a name-to-LuaEnvironment table
 * alongside the items. Each subfolder of the config folder's ScriptConsoles directory becomes an
 * environment, and its studio form is hidden rather than closed. Rename and remove update the
 * table and the list together and move the selection. InsertionSortWrapper provides sorted
 * insertion of strings into the item list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using KeyboardOverdrive.Classes;
using KeyboardOverdrive.Forms;

namespace KeyboardOverdrive.Controls
{
    public class ScriptListBox : ListBox
    {
        public InsertionSortWrapper SortedItems { get; private set; }

        /// <summary>
        /// Returns a new array on each call, so callers can change it without touching envTable.
        /// </summary>
        public LuaEnvironment[] Environments
        {
            get
            {
                LuaEnvironment[] envCopy = new LuaEnvironment[envTable.Count];
                envTable.Values.CopyTo(envCopy, 0);
                return envCopy;
            }
        }
        private Dictionary<string, LuaEnvironment> envTable = new Dictionary<string, LuaEnvironment>();

        public ScriptListBox()
        {
            SortedItems = new InsertionSortWrapper(this.Items);
        }
        
        private void Console_FormClosing(object sender, FormClosingEventArgs e)
        {
            // While the list box is not being disposed, closing a studio form is cancelled and the
            // form is only hidden, so its environment survives. If the form's flag asks for it,
            // the main form is shown again once and the flag is cleared.
            if (!this.Disposing)
            {
                LuaNetStudio console = (LuaNetStudio)sender;
                e.Cancel = true;
                console.Hide();
                if (console.RedisplayAppliationForm)
                {
                    console.RedisplayAppliationForm = false;
                    ApplicationForm.Singleton.Show();
                }
            }
        }

        public void LoadScriptEnvironments(String configFolderPath)
        {
            // The folder path is joined by plain concatenation, so it must end with a separator.
            String[] folders = Directory.GetDirectories(configFolderPath + "ScriptConsoles");
            AddScriptEnvironments(folders);
        }

        private LuaEnvironment AddScriptEnvironmentInternal(String folder)
        {
            LuaEnvironment env = new LuaEnvironment(folder, true);

            bool enabled = env.StudioForm.IsLuaRunning;
            // Items.Add appends, so environments appear in the order Directory.GetDirectories
            // returns them rather than sorted.
            Items.Add(env.ShortScriptEnvironmentName);
            env.StudioForm.FormClosing += new FormClosingEventHandler(Console_FormClosing);

            return env;
        }

        public LuaEnvironment AddScriptEnvironment(String folder)
        {
            LuaEnvironment env = AddScriptEnvironmentInternal(folder);

            env.StudioForm.LuaInstanceChanged += new LuaInstanceChangedEvent(Studio_LuaInstanceChanged_AlwaysChecking);
            // Dictionary.Add throws ArgumentException when the short name is already in use.
            envTable.Add(env.ShortScriptEnvironmentName, env);

            return env;
        }

        private void AddScriptEnvironments(String[] folders)
        {
            foreach (String folder in folders)
            {
                AddScriptEnvironment(folder);
            }
        }

        /// <summary>
        /// Scans envTable for the environment whose studio raised the change and stops at the first
        /// match.
        /// </summary>
        private void Studio_LuaInstanceChanged_AlwaysChecking(LuaNetStudio sender, LuaInterface.Lua newLua)
        {
            System.Collections.IEnumerator enumerator = envTable.Values.GetEnumerator();
            while (enumerator.MoveNext())
            {
                LuaEnvironment env = (LuaEnvironment)enumerator.Current;
                if (env.StudioForm == sender)
                {
                    string name = env.ShortScriptEnvironmentName;
                    return;
                }
            }
        }

        public LuaEnvironment GetEnvironment(string shortName)
        {
            // A missing name yields null instead of an exception.
            try
            {
                return envTable[shortName];
            }
            catch (KeyNotFoundException)
            {
            }
            return null;
        }

        public void RenameEnvironment(string oldName, string newName)
        {
            LuaEnvironment env = envTable[oldName];

            envTable.Remove(oldName);
            envTable.Add(newName, env);

            // The list text is replaced at the selected index, so the renamed environment must be
            // the selected item. With nothing selected the index is -1, and the assignment throws
            // ArgumentOutOfRangeException.
            int selIndex = this.SelectedIndex;
            Items[selIndex] = newName;

            SelectedItem = newName;
        }

        public void RemoveScriptEnvironment(string name)
        {
            LuaEnvironment env = envTable[name];
            
            env.StudioForm.LuaInstanceChanged -= new LuaInstanceChangedEvent(Studio_LuaInstanceChanged_AlwaysChecking);            
            envTable.Remove(name);

            int selIndex = this.SelectedIndex;
            int count = Items.Count;

            // Moves the selection off the item before it is removed. With 3 items, index 0 or 1
            // moves down to 1 or 2, and the last index, 2, moves up to 1. A single item leaves the
            // selection alone.
            if ((count > 1 && selIndex < count - 1) || (count > 1 && selIndex == 0))
            {
                this.SelectedIndex = this.SelectedIndex + 1;
            }
            else if (count > 1 && selIndex > 0)
            {
                this.SelectedIndex = this.SelectedIndex - 1;
            }

            Items.Remove(name);
        }

        public class InsertionSortWrapper
        {
            public InsertionSortWrapper this[ObjectCollection collection]
            {
                get 
                { 
                    return new InsertionSortWrapper(collection);
                }
            }

            private ObjectCollection Items { get; set; }

            public InsertionSortWrapper(ObjectCollection actualItems)
            {
                Items = actualItems;
            }

            public void Add(String text)
            {
                int index = GetInsertionIndex(text);
                Items.Insert(index, text);
            }

            /// <summary>
            /// Returns the first index whose string is equal to or sorts after text, so equal
            /// strings are inserted before existing ones. For items a and c, adding b gives index
            /// 1. A non-string item ends the scan, and the text is appended at the end.
            /// </summary>
            private int GetInsertionIndex(String text)
            {
                //let's just do a linear search

                for (int i = 0; i < Items.Count; i++)
                {
                    if (!(Items[i] is String))
                    {
                        return Items.Count;
                    }
                    else
                    {
                        ObjectCompareResult result = ObjectCompare((String)Items[i], text);
                        if (result == ObjectCompareResult.Equals || result == ObjectCompareResult.GreaterThan)
                        {
                            return i;
                        }
                    }
                }

                return Items.Count;
            }

            private enum ObjectCompareResult
            {
                LessThan, Equals, GreaterThan
            }

            private ObjectCompareResult ObjectCompare(String left, String right)
            {
               // String.CompareTo uses the current culture's ordering.
               int result = left.CompareTo(right);
               if (result > 0) { return ObjectCompareResult.GreaterThan; }
               else if (result < 0) { return ObjectCompareResult.LessThan; }
               else { return ObjectCompareResult.Equals; }

            }
        }
    }
}
