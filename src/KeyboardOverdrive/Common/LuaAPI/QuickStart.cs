using KeyboardOverdrive.Forms;
using LuaInterface;

namespace KeyboardOverdrive.Common.LuaAPI
{
    /// <summary>
    /// The quick-start functions one script environment registered, listed on the Scripts tab.
    /// </summary>
    public class QuickStart
    {
        private readonly LuaNetStudio studio;

        public QuickStart(LuaNetStudio studio)
        {
            this.studio = studio;
            this.LuaEngine = studio.Environment;
            studio.LuaInstanceChanged += Studio_LuaInstanceChanged;
        }

        /// <summary>
        /// The Lua state the functions are looked up in.
        /// </summary>
        public Lua LuaEngine { get; set; }

        /// <summary>
        /// Lists a global function of the environment as a quick start.
        /// </summary>
        public void RegisterMethod(string methodName)
        {
            if (LuaEngine == null || LuaEngine.GetFunction(methodName) == null)
            {
                throw new LuaException(methodName + " is not a function");
            }
            if (Find(methodName) == null)
            {
                QuickStartInternal.Entries.Add(new QuickStartInternal.QuickStartEntry(studio, methodName));
                QuickStartInternal.RaiseEntriesChanged();
            }
        }

        public void UnregisterMethod(string methodName)
        {
            if (QuickStartInternal.Entries.Remove(Find(methodName)))
            {
                QuickStartInternal.RaiseEntriesChanged();
            }
        }

        /// <summary>
        /// The functions go with the Lua state they were registered in.
        /// </summary>
        private void Studio_LuaInstanceChanged(LuaNetStudio sender, Lua newInstance)
        {
            if (QuickStartInternal.Entries.RemoveAll(entry => entry.StudioForm == studio) > 0)
            {
                QuickStartInternal.RaiseEntriesChanged();
            }
        }

        private QuickStartInternal.QuickStartEntry Find(string methodName)
        {
            return QuickStartInternal.Entries.Find(entry => entry.StudioForm == studio && entry.Method.Equals(methodName));
        }
    }
}
