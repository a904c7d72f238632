using System.Collections.Generic;
using System.Windows.Forms;
using KeyboardOverdrive.Common.Config;
using KeyboardOverdrive.Common.LuaAPI;
using KeyboardOverdrive.Forms;
using KeyboardOverdrive.Panels;

namespace KeyboardOverdrive.Macros
{
    /// <summary>
    /// On its hot key (the one in Settings, else the one given) it copies the foreground
    /// program's selected text and adds it as a new string substitution, asking for its match text.
    /// </summary>
    public class TextCaptureMacro : HotKeyMacro
    {
        /// <summary>
        /// How long the foreground program is given to copy its selection.
        /// </summary>
        private const int CopyDelay = 200;

        private bool isEnabled;

        public TextCaptureMacro(Keys hotKey, Keys modifiers)
            : base(hotKey, modifiers)
        {
            string configuredKey = Configuration.StringCaptureHotKey;
            if (!configuredKey.Equals(""))
            {
                HotKey = ConvertStringToKeys(configuredKey);
                Modifiers = ConvertStringToModifers(configuredKey);
            }
        }

        public override string Filename
        {
            get { return "TextCapture"; }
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

        protected override void OnHotKey()
        {
            Keyboard.PressKey(Keys.LControlKey, false);
            Keyboard.PressKey(Keys.C, false);
            Keyboard.PressKey(Keys.C, true);
            Keyboard.PressKey(Keys.LControlKey, true);
            TimerForm.QueueCallback(CopyDelay, new DelayExpiredCallback(AddCopiedText));
        }

        private void AddCopiedText()
        {
            if (Clipboard.ContainsText())
            {
                ApplicationContentPanel.StringSubstitutionPage.AddFromClipboard(Clipboard.GetText());
            }
        }
    }
}
