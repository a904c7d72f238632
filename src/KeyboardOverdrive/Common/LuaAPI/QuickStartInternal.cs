using System;
using System.Collections.Generic;
using KeyboardOverdrive.Forms;

namespace KeyboardOverdrive.Common.LuaAPI
{
    /// <summary>
    /// The quick-start functions of every script environment.
    /// </summary>
    public static class QuickStartInternal
    {
        public class QuickStartEntry
        {
            public LuaNetStudio StudioForm;
            public string Method;

            public QuickStartEntry(LuaNetStudio studioForm, string method)
            {
                StudioForm = studioForm;
                Method = method;
            }
        }

        private static readonly List<QuickStartEntry> entries = new List<QuickStartEntry>();

        public static List<QuickStartEntry> Entries
        {
            get { return entries; }
        }

        /// <summary>
        /// Raised when an environment's quick starts were registered or unregistered, or went with its Lua state.
        /// </summary>
        public static event EventHandler EntriesChanged;

        internal static void RaiseEntriesChanged()
        {
            if (EntriesChanged != null)
            {
                EntriesChanged(null, EventArgs.Empty);
            }
        }
    }
}
