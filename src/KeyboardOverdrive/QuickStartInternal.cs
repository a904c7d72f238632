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
    }
}
