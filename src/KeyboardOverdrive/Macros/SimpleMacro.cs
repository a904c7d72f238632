using System.Collections.Generic;
using System.Windows.Forms;

namespace KeyboardOverdrive.Macros
{
    /// <summary>
    /// A macro that raises MacroExecute on its hot key and lets the key through.
    /// </summary>
    public class SimpleMacro : HotKeyMacro
    {
        private bool isEnabled;

        public SimpleMacro(Keys hotKey, Keys modifiers)
            : base(hotKey, modifiers)
        {
        }

        public override string Filename
        {
            get { return "SimpleMacro"; }
        }

        public override string Scope
        {
            get { return "<All Programs>"; }
        }

        public override bool UserEnabled
        {
            get { return true; }
        }

        public override Dictionary<string, string> Properties
        {
            get { return new Dictionary<string, string>(); }
        }

        public override bool Enabled
        {
            get { return isEnabled; }
            set
            {
                isEnabled = value;
                KeyboardEventsEnabled = value;
            }
        }

        protected override void HookManager_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == HotKey && e.Modifiers == Modifiers)
            {
                OnHotKey();
            }
        }

        protected override void OnHotKey()
        {
            InvokeMacroExecute();
        }
    }
}
