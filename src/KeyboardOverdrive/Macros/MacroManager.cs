/*
 * Keeps the in-memory list of macros and decides which are enabled. LoadMacros, which
 * StartMacrosThread runs on TaskThread, builds StringSubstitutionMacro and InputRemappingMacro
 * objects from Configuration's archives. It then computes scopes and hooks the foreground-window
 * event, so each window switch reruns SetScopedMacros. Archive events keep the list in step: a
 * rename stores a name in renameOldFilename, and the next add-or-update event of either archive
 * uses that name to find the macro to update. SetScopedMacros enables a macro only when
 * DisableAllMacros is false, its scope is "<All Programs>" or active, and the user enabled it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;
using KeyboardOverdrive.Common.LuaAPI;
using KeyboardOverdrive.Forms;
using KeyboardOverdrive.Classes;
using KeyboardOverdrive.Controls;
using KeyboardOverdrive.Common.Config;
using KeyboardOverdrive.Macros.Serialized;

namespace KeyboardOverdrive.Macros
{
    public static class MacroManager
    {
        #region Threaded Task / Member Variables

        /// <summary>
        /// Set by StartMacrosThread and null until it is called.
        /// </summary>
        public static Thread TaskThread { get; private set; }

        #endregion
        #region Macros

        /// <summary>
        /// Holds every known macro, enabled or not. AllMacros and GetMacros return new arrays, so
        /// later changes to this list don't affect arrays already handed out.
        /// </summary>
        private static List<Macro> macroList = new List<Macro>();

        public static Macro[] AllMacros => macroList.ToArray();

        /// <summary>
        /// Shared by both archives: it is set by either FileRename handler, then read and cleared
        /// by the next FileAddOrUpdate handler of either archive, so it applies to one update only.
        /// </summary>
        private static string renameOldFilename = null;

        #endregion
        #region Event Handlers

        /// <summary>
        /// Each call adds another subscription, so calling this twice runs every handler twice per
        /// event. Only the Remapping and StringSubstitution archives are watched.
        /// </summary>
        public static void InitializeEventHandlers()
        {
            /* Input Remapping */
            Configuration.RemappingConfigFile.FileAddOrUpdate += RemappingConfigFile_FileAddOrUpdate;
            Configuration.RemappingConfigFile.FileDeleted += RemappingConfigFile_FileDeleted;
            Configuration.RemappingConfigFile.FileRename += RemappingConfigFile_FileRename;

            /* String Substitution */
            Configuration.StringSubstitutionConfigFile.FileAddOrUpdate += StringSubstitutionConfigFile_FileAddOrUpdate;
            Configuration.StringSubstitutionConfigFile.FileDeleted += StringSubstitutionConfigFile_FileDeleted;
            Configuration.StringSubstitutionConfigFile.FileRename += StringSubstitutionConfigFile_FileRename;
        }

        #endregion
        #region Load / Save Events

        /// <summary>
        /// Calls OnMacroLoad on every InputRemappingMacro, then OnMacroEnable on those already
        /// Enabled; other macro types are skipped. Enabled here is whatever the last
        /// SetScopedMacros run left.
        /// </summary>
        public static void SendLuaOnLoad()
        {
            foreach (Macro item in macroList)
            {
                if (item is InputRemappingMacro)
                {
                    InputRemappingMacro inputRemappingMacro = (InputRemappingMacro)item;
                    inputRemappingMacro.OnMacroLoad();
                    if (inputRemappingMacro.Enabled)
                    {
                        inputRemappingMacro.OnMacroEnable();
                    }
                }
            }
        }

        #endregion
        #region Disable All

        private static bool disableAllMacros = false;
        public static bool DisableAllMacros
        {
            get => disableAllMacros;
            // Setting it reapplies scopes at once: true disables every macro on the spot, and
            // false re-enables those whose scope is active and that the user enabled.
            set
            {
                disableAllMacros = value;
                SetScopedMacros();
            }
        }

        /// <summary>
        /// Disables all macros through DisableAllMacros, disposes each InputRemappingMacro's
        /// script, then empties the list. DisableAllMacros stays true afterwards, so macros added
        /// later stay disabled until it is set back to false.
        /// </summary>
        public static void ShutdownAllMacros()
        {
            MacroManager.DisableAllMacros = true;
            foreach (Macro item in MacroManager.macroList)
            {
                if (item is InputRemappingMacro)
                {
                    InputRemappingMacro irm = (InputRemappingMacro)item;
                    irm.ScriptDispose();
                }
            }

            macroList.Clear();
        }

        #endregion
        #region String Macros

        /* String Substitution Archive Events */
        private static void StringSubstitutionConfigFile_FileDeleted(object sender, TextArgs args)
        {
            // The deleted entry is read back from the archive by name to learn its MatchText; if
            // that yields null, the handler throws and nothing is removed.
            Logger.WriteToLog("default.log", "StringSubstitutionConfigFile_FileDeleted: " + args.Text);

            /* File deleted event - remove StringSubstitutionMacro */
            StringSubstitution macro = ((StringSubstitution)Configuration.StringSubstitutionConfigFile.GetDeserializedObject(args.Text));
            if (macro == null)
            {
                throw new Exception("StringSubstitution not found: " + args.Text);
            }

            /* Search and kill */
            bool deleted;
            // Removes every StringSubstitutionMacro with that MatchText, not just the first. Each
            // removal restarts the scan with a fresh GetMacros snapshot until a pass finds none,
            // so two duplicates take three passes.
            do
            {
                deleted = false;
                Macro[] macros = GetMacros(typeof(StringSubstitutionMacro));
                foreach (Macro item in macros)
                {
                    StringSubstitutionMacro ssMacro = ((StringSubstitutionMacro)item);
                    if (ssMacro.MatchText.Equals(macro.MatchText))
                    {
                        RemoveMacro(ssMacro);
                        deleted = true;
                        break;
                    }
                }
            } while (deleted);
        }

        private static void StringSubstitutionConfigFile_FileRename(object sender, TextArgs args)
        {
            // Only records the name; the macro itself is updated by the next FileAddOrUpdate call,
            // which reads this field.
            renameOldFilename = args.Text;
        }

        private static void StringSubstitutionConfigFile_FileAddOrUpdate(object sender, TextArgs args)
        {
            Logger.WriteToLog("default.log", "StringSubstitutionConfigFile_FileAddOrUpdate: " + args.Text);

            /* File update event - add the new StringSubstitutionMacro or update it */
            StringSubstitution macro = ((StringSubstitution)Configuration.StringSubstitutionConfigFile.GetDeserializedObject(args.Text));
            if (macro == null)
            {
                // Cleared before throwing, so a pending rename cannot be applied to an unrelated
                // later update.
                renameOldFilename = null;
                throw new Exception("StringSubstitution not found: " + args.Text);
            }

            /* Search for existing macro to update */
            Macro[] macros = GetMacros(typeof(StringSubstitutionMacro));
            // The in-memory macro is looked up by MatchText, or by the name stored from the last
            // rename event. The field is cleared before the search, so it covers this one event
            // only.
            string macroFilename = macro.MatchText;
            if (renameOldFilename != null)
            {
                macroFilename = renameOldFilename;
            }
            renameOldFilename = null;

            StringSubstitutionMacro existingMacro = null;
            foreach (Macro item in macros)
            {
                StringSubstitutionMacro ssMacro = ((StringSubstitutionMacro)item);
                if (ssMacro.MatchText.Equals(macroFilename))
                {
                    existingMacro = ssMacro;
                    break;
                }
            }

            /* Either add the new macro or update the old one */
            if (existingMacro != null)
            {
                Logger.WriteToLog("default.log", "Debug: Macro Updated: " + macroFilename);
                // Updating in place keeps the same object in macroList; SetScopedMacros then
                // re-evaluates its Enabled state against the new settings.
                existingMacro.SetMacro(macro);
                SetScopedMacros();
            }
            else
            {
                // The new macro is keyed by the archive entry name args.Text and gets its real
                // Enabled state from the SetScopedMacros call that follows.
                AddMacro(new StringSubstitutionMacro(args.Text, macro));
                Logger.WriteToLog("default.log", "Debug: New macro added!!!");
                SetScopedMacros();
            }
        }

        #endregion
        #region Input Remapping Macros

        /* Remappnig File Archive Events */
        private static void RemappingConfigFile_FileDeleted(object sender, TextArgs args)
        {
            // The entry is read back from the archive to rebuild its in-memory key; a null result
            // throws and nothing is removed.
            Logger.WriteToLog("default.log", "DEBUG: RemappingConfigFile_FileDeleted: " + args.Text);

            /* File deleted event - remove InputRemappingMacro */
            InputRemapping macro = ((InputRemapping)Configuration.RemappingConfigFile.GetDeserializedObject(args.Text));
            if (macro == null)
            {
                throw new Exception("InputRemappingMacro not found");
            }

            /* Search and kill */
            Macro[] macros = GetMacros(typeof(InputRemappingMacro));
            // The key is FromDevice, a dot, then FromInput with spaces turned into dots:
            // "Keyboard" and "Page Up" give "Keyboard.Page.Up". Only the first macro with that
            // Filename is removed.
            string filename = macro.FromDevice + "." + macro.FromInput.Replace(" ", ".");
            foreach (Macro item in macros)
            {
                InputRemappingMacro irMacro = ((InputRemappingMacro)item);
                if (irMacro.Filename.Equals(filename))
                {
                    RemoveMacro(irMacro);
                    Logger.WriteToLog("default.log", "Macro removed!!!");
                    break;
                }
            }
        }

        private static void RemappingConfigFile_FileRename(object sender, TextArgs args)
        {
            renameOldFilename = args.Text;
        }

        private static void RemappingConfigFile_FileAddOrUpdate(object sender, TextArgs args)
        {
            Logger.WriteToLog("default.log", "RemappingConfigFile_FileAddOrUpdate: " + args.Text);

            /* File update event - add the new InputRemappingMacro or update it */
            InputRemapping irMacro = ((InputRemapping)Configuration.RemappingConfigFile.GetDeserializedObject(args.Text));
            if (irMacro == null)
            {
                renameOldFilename = null;
                throw new Exception("InputRemapping not found");
            }

            /* Search for existing macro to update */
            Macro[] macros = GetMacros(typeof(InputRemappingMacro));
            // Same key as in the delete handler, replaced by a pending rename name if one is set.
            // The field is then cleared, so the rename covers only this event.
            string irMacroFilename = irMacro.FromDevice + "." + irMacro.FromInput.Replace(" ", ".");

            if (renameOldFilename != null)
            {
                irMacroFilename = renameOldFilename;
            }
            renameOldFilename = null;

            InputRemappingMacro existingMacro = null;
            foreach (Macro item in macros)
            {
                InputRemappingMacro existIRMacro = ((InputRemappingMacro)item);

                if (existIRMacro.Filename.Equals(irMacroFilename))
                {
                    existingMacro = existIRMacro;
                    break;
                }
            }

            /* Either add the new macro or update the old one */
            if (existingMacro != null)
            {
                /* Turn On/Off Script Engine */
                bool turnScriptOn = false;
                // Only a switch of ToDevice to or from "Script" starts or stops the script engine;
                // a change between two non-script devices, or from Script to Script, does neither.
                if (existingMacro.ToDevice.Equals("Script") == false && irMacro.ToDevice.Equals("Script") == true)
                {
                    turnScriptOn = true;
                }
                bool turnScriptOff = false;
                if (existingMacro.ToDevice.Equals("Script") == true && irMacro.ToDevice.Equals("Script") == false)
                {
                    turnScriptOff = true;
                }

                /* Update macro and macro manager */
                Logger.WriteToLog("default.log", "Changing a existing macro from \"" + irMacroFilename + "\" to \"" + existingMacro.Filename + "\", " + turnScriptOn + ", " + turnScriptOff);
                // BlockEnableEvents stays true across the disable, SetMacro, scope recalculation
                // and reload, and is cleared only after all of them.
                existingMacro.BlockEnableEvents = true;
                if (turnScriptOff)
                {
                    // Disable and unload run before SetMacro, so the script is torn down while the
                    // macro still holds its old settings.
                    existingMacro.Enabled = false;
                    existingMacro.OnMacroDisable();
                    existingMacro.OnMacroUnload();
                }
                existingMacro.SetMacro(irMacro);
                SetScopedMacros();
                if (turnScriptOn)
                {
                    // Load runs after SetScopedMacros, so the Enabled check below sees the state
                    // for the current foreground program.
                    existingMacro.OnMacroLoad();
                    if (existingMacro.Enabled)
                    {
                        existingMacro.OnMacroEnable();
                    }
                }

                existingMacro.BlockEnableEvents = false;
            }
            else
            {
                InputRemappingMacro newMacro = new InputRemappingMacro(args.Text, irMacro);
                Logger.WriteToLog("default.log", "New from \"" + irMacroFilename + "\" to \"" + newMacro.Filename + "\"");
                // BlockEnableEvents is held through AddMacro and the first scope calculation of
                // the new macro.
                newMacro.BlockEnableEvents = true;
                AddMacro(newMacro);
                SetScopedMacros();
                newMacro.BlockEnableEvents = false;
            }
        }

        #endregion
        #region "Header" Load Code

        /// <summary>
        /// Returns each macro whose Scope is "&lt;All Programs&gt;" or equals one of scopeNames
        /// (ordinal, case-sensitive), in macroList order. The break adds each macro at most once.
        /// With an empty scopeNames, only the all-programs macros come back.
        /// </summary>
        public static List<Macro> GetScopedMacros(string[] scopeNames)
        {
            List<Macro> ret = new List<Macro>();

            /* Add in macros with a matching scope name */
            foreach (Macro macro in macroList)
            {
                if (macro.Scope.Equals("<All Programs>"))
                {
                    ret.Add(macro);
                }
                else
                {
                    foreach (string scoptName in scopeNames)
                    {
                        if (macro.Scope.Equals(scoptName))
                        {
                            ret.Add(macro);
                            break;
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Complement of GetScopedMacros: returns macros whose Scope is neither "&lt;All
        /// Programs&gt;" nor in scopeNames.
        /// </summary>
        public static Macro[] GetUnscopedMacros(string[] scopeNames)
        {
            List<Macro> ret = new List<Macro>();

            /* Add in macros without a matching scope name */
            foreach (Macro macro in macroList)
            {
                if (macro.Scope.Equals("<All Programs>") == false)
                {
                    bool found = false;
                    foreach (string scoptName in scopeNames)
                    {
                        if (macro.Scope.Equals(scoptName))
                        {
                            found = true;
                            break;
                        }
                    }
                    if (found == false)
                    {
                        ret.Add(macro);
                    }
                }
            }

            return ret.ToArray();
        }

        /// <summary>
        /// Compares exact runtime types, so subclasses of macroType are not returned. The result is
        /// a copy, so callers may call RemoveMacro while looping over it.
        /// </summary>
        public static Macro[] GetMacros(Type macroType)
        {
            List<Macro> ret = new List<Macro>();

            /* Add in macros with a matching type */
            foreach (Macro macro in macroList)
            {
                if (macro.GetType() == macroType)
                {
                    ret.Add(macro);
                }
            }

            return ret.ToArray();
        }

        #endregion
        #region "Body" Code

        /* AddMacro - add the macro to watch list */
        public static void AddMacro(Macro macro)
        {
            // Adding a macro already in the list does nothing. The macro is not enabled here; that
            // is left to SetScopedMacros.
            if (macroList.Contains(macro) == false)
            {
                macroList.Add(macro);
                Logger.WriteToLog("default.log", "Added Macro: " + macro.Filename);
            }
        }

        public static void RemoveMacro(Macro macro)
        {
            if (macro == null)
            {
                return;
            }
            // The flags are set whether or not the macro is in the list. A flagged macro that gets
            // into the list again is dropped by the next RemoveDeletedMacros.
            macro.Enabled = false;
            macro.Deleted = true;

            if (macroList.Contains(macro))
            {
                bool ret = macroList.Remove(macro);
                Logger.WriteToLog("default.log", "--- RemovedMacro: " + macro.Filename + ", " + ret);
            }

            /* Dispose Script COM Object */
            if (macro is InputRemappingMacro)
            {
                ((InputRemappingMacro)macro).ScriptDispose();
            }
        }

        /// <summary>
        /// Scope archive entries without a dot are scope names. Dotted entries such as
        /// "Games.notepad" are program scopes of the part before the dot and are read by
        /// GetAllProgramScopes.
        /// </summary>
        public static string[] GetAllScopeNames()
        {
            List<string> ret = new List<string>();
            string[] scopes = Configuration.ScopesConfigFile.GetDirectory("");
            foreach (string item in scopes)
            {
                if (item.Contains(".") == false)
                {
                    ret.Add(item);
                }
            }
            return ret.ToArray();
        }

        public static ProgramScope[] GetAllProgramScopes(string scopeName)
        {
            List<ProgramScope> ret = new List<ProgramScope>();
            string[] scopes = Configuration.ScopesConfigFile.GetDirectory("");
            foreach (string item in scopes)
            {
                // The dot in the prefix keeps scope "Game" from picking up entries of scope
                // "Games".
                if (item.StartsWith(scopeName + "."))
                {
                    ProgramScope ps = (ProgramScope)Configuration.ScopesConfigFile.GetDeserializedObject(item);
                    ret.Add(ps);
                }
            }
            return ret.ToArray();
        }

        /// <summary>
        /// True when any program scope of scopeName matches the foreground window: by module name
        /// when IsMatchName is set, otherwise by window title. A scope with no program scopes is
        /// never active.
        /// </summary>
        public static bool IsScopeActive(string scopeName)
        {
            IntPtr hwnd = Win32.GetForegroundWindow();
            string windowTitle = Win32.SafeGetWindowText(hwnd);
            string moduleFilename = Path.GetFileName(Win32.GetForegroundWindowModuleFileName());

            ProgramScope[] programScopes = GetAllProgramScopes(scopeName);
            foreach (ProgramScope ps in programScopes)
            {
                // Strips a trailing .exe or .dll, case-insensitively, so "NOTEPAD.EXE" becomes
                // "NOTEPAD" and then matches a Name of "notepad" through the lowercase comparison
                // below.
                if (moduleFilename.ToLower().EndsWith(".exe"))
                {
                    moduleFilename = moduleFilename.Substring(0, moduleFilename.Length - 4);
                }
                else if (moduleFilename.ToLower().EndsWith(".dll"))
                {
                    moduleFilename = moduleFilename.Substring(0, moduleFilename.Length - 4);
                }

                if (ps.IsMatchName && moduleFilename.ToLower().Equals(ps.Name.ToLower()))
                {
                    return true;
                }

                if (ps.IsMatchName == false)
                {
                    // Title matching is case-sensitive: the wildcard form is a plain substring
                    // test, and the other form needs the whole title to be equal.
                    if (ps.UseWildcardMatch && windowTitle.Contains(ps.Title))
                    {
                        return true;
                    }
                    else if (ps.UseWildcardMatch == false && windowTitle.Equals(ps.Title))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private static string[] GetActiveScopes()
        {
            // Tests every scope in turn, and each IsScopeActive call queries the foreground window
            // again.
            string[] listScopes = GetAllScopeNames();
            List<string> ret = new List<string>();
            foreach (string item in listScopes)
            {
                if (IsScopeActive(item))
                {
                    ret.Add(item);
                }
            }
            return ret.ToArray();
        }

        /* SetScopedMacros */
        public static void SetScopedMacros()
        {
            int enabledCount = 0;
            int disabledCount = 0;

            // Active scopes are recomputed on every call; this runs after archive changes,
            // DisableAllMacros changes and foreground window switches.
            string[] activeScopes = GetActiveScopes();


            Logger.WriteToLog("default.log", "Active Scopes = " + activeScopes.Length);

            // Deleted macros are purged before the snapshot below, so they cannot be re-enabled.
            RemoveDeletedMacros();

            /* Calculate macros where scope matches on of the current program */
            List<Macro> scopedMacros = GetScopedMacros(activeScopes);

            /* Enable or disable macros depending on active */
            Macro[] allMacros = macroList.ToArray();
            foreach (Macro macro in allMacros)
            {
                // A macro is enabled only when macros aren't all disabled, its scope is active and
                // UserEnabled is set; every other case sets Enabled to false. If setting Enabled
                // throws inside the try, the macro is forced off and the error is logged.
                if (DisableAllMacros == false && scopedMacros.Contains(macro))
                {
                    try
                    {
                        if (macro.UserEnabled)
                        {
                            macro.Enabled = true;
                            enabledCount++;
                        }
                        else
                        {
                            macro.Enabled = false;
                            disabledCount++;
                        }
                    }
                    catch (Exception e)
                    {
                        if (macro != null)
                        {
                            macro.Enabled = false;
                        }
                        Logger.WriteToLog("default.log", "Exception: " + e.Message + Environment.NewLine + e.StackTrace);
                    }
                }
                else
                {
                    macro.Enabled = false;
                    disabledCount++;
                }
            }

            Logger.WriteToLog("default.log", "SetScopedMacros: Found " + activeScopes.Length + " active scopes, Enabled = " + enabledCount + ", Disabled = " + disabledCount);
        }

        private static void RemoveDeletedMacros()
        {
            // Iterates a copy, so items can be removed from macroList during the loop.
            Macro[] allMacros = macroList.ToArray();
            foreach (Macro macro in allMacros)
            {
                if (macro.Deleted)
                {
                    if (macroList.Contains(macro))
                    {
                        macroList.Remove(macro);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing unless scopeName is a scope entry in the Scopes archive; otherwise it
        /// removes every in-memory macro with that Scope through RemoveMacro. This touches only
        /// macroList; Configuration.RemoveMacrosByScope is what deletes the archive entries.
        /// </summary>
        public static void DeleteScope(string scopeName)
        {
            /* Remove Scope */
            string[] scopes = GetAllScopeNames();
            bool foundScope = false;
            foreach (string item in scopes)
            {
                if (item.Equals(scopeName))
                {
                    foundScope = true;
                    break;
                }
            }

            if (foundScope == false)
            {
                return;
            }

            /* Remove Macros */
            List<Macro> jobList = new List<Macro>();
            // Matches are collected first because RemoveMacro changes macroList, which can't be
            // modified inside its own foreach.
            foreach (Macro macro in macroList)
            {
                if (macro.Scope.Equals(scopeName))
                {
                    jobList.Add(macro);
                }
            }

            foreach (Macro macro in jobList)
            {
                RemoveMacro(macro);
            }

            jobList.Clear();
        }

        #endregion
        #region Load / Save of Macros

        public static void StartMacrosThread()
        {
            /* start up the remapping thread */
            TaskThread = new Thread(new ThreadStart(LoadMacros));
            // Highest priority applies to this load thread only.
            TaskThread.Priority = ThreadPriority.Highest;
            TaskThread.Start();
        }

        public static void LoadMacros()
        {
            // The order matters. Bad string entries are purged before loading, and remappings
            // purge their own bad entries when loaded. SetScopedMacros then sets each macro's
            // Enabled state. The window handler is hooked last, so window switches don't start
            // recalculations from it before loading ends.
            PurgeBadStringSubstitutions();

            LoadStringSubstitutions();

            LoadInputRemappingMacros();

            SetScopedMacros();

            ApplicationForm.ForegroundWindowChanged += OnForegroundWindowChanged;
        }

        private static void OnForegroundWindowChanged(object sender, EventArgs e)
        {
            SetScopedMacros();
        }

        private static void PurgeBadStringSubstitutions()
        {
            // Deletes every entry whose stored MatchText differs from its entry name, such as an
            // entry "btw" holding MatchText "bbtw". After any deletion, the directory is read
            // again and rescanned until a full pass deletes nothing. Entries that fail to
            // deserialize or yield null are kept.
            bool purgeBadFiles;
            do
            {
                string[] sFiles = Configuration.StringSubstitutionConfigFile.GetDirectory("");
                purgeBadFiles = false;
                foreach (string item in sFiles)
                {
                    try
                    {
                        StringSubstitution macro = (StringSubstitution)Configuration.StringSubstitutionConfigFile.GetDeserializedObject(item);
                        if (macro != null && macro.MatchText != item)
                        {
                            Configuration.StringSubstitutionConfigFile.DeleteObject(item);
                            purgeBadFiles = true;
                            continue;
                        }
                    }
                    catch (Exception) { }
                }
            } while (purgeBadFiles);
        }

        private static void LoadStringSubstitutions()
        {
            string[] sFiles = Configuration.StringSubstitutionConfigFile.GetDirectory("");
            foreach (string item in sFiles)
            {
                try
                {
                    StringSubstitution macro = (StringSubstitution)Configuration.StringSubstitutionConfigFile.GetDeserializedObject(item);
                    if (macro != null)
                    {
                        // A second guard against entries whose name is not their MatchText: these
                        // are logged and skipped, not deleted.
                        if (macro.MatchText != item)
                        {
                            Logger.WriteToLog("default.log", "Skipped loading of macro with bad filename: " + item);
                            continue;
                        }

                        Macro newMacro = new StringSubstitutionMacro(item, macro);
                        AddMacro(newMacro);
                    }
                }
                catch (Exception e)
                {
                    // A failing entry is logged and skipped, so one bad file doesn't stop the rest
                    // from loading.
                    Logger.WriteToLog("default.log", e.Message + Environment.NewLine + e.StackTrace);
                }
            }
        }

        /// <summary>
        /// Deletes entries named exactly "Controller.&lt;n&gt;" where n is a non-negative integer.
        /// "Controller.3" goes, while "Controller.X", "Controller.-1" and "Controller.Button.3"
        /// stay. Names are collected first and deleted after the scan.
        /// </summary>
        public static void PurgeBadInputRemappings()
        {
            List<string> removeKeys = new List<string>();

            string[] remappings = Configuration.RemappingConfigFile.GetDirectory("");
            foreach (string item in remappings)
            {
                string[] keys = item.Split('.');
                if (keys.Length == 2 && keys[0].Equals("Controller"))
                {
                    int index = -1;
                    try
                    {
                        index = Convert.ToInt32(keys[1]);
                    }
                    catch { }
                    if (index >= 0)
                    {
                        removeKeys.Add(item);
                    }
                }
            }

            foreach (string item in removeKeys)
            {
                Configuration.RemappingConfigFile.DeleteObject(item);
            }
        }

        private static void LoadInputRemappingMacros()
        {
            // The purge runs first, so those entries never become macros.
            PurgeBadInputRemappings();

            string[] remappings = Configuration.RemappingConfigFile.GetDirectory("");
            foreach (string item in remappings)
            {
                try
                {
                    InputRemapping macro = (InputRemapping)Configuration.RemappingConfigFile.GetDeserializedObject(item);
                    if (macro != null)
                    {
                        Macro newMacro = new InputRemappingMacro(item, macro);
                        AddMacro(newMacro);
                    }
                }
                catch (Exception e)
                {
                    // The error is shown in a message box with no owner. The loop continues, but
                    // this thread waits until the box is closed.
                    MessageBox.Show(e.Message + Environment.NewLine + e.StackTrace, "Exception");
                }
            }
        }

        #endregion
    }
}
