using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using KeyboardOverdrive.Common.LuaAPI;
using KeyboardOverdrive.Macros.Serialized;

namespace KeyboardOverdrive.Macros
{
    /// <summary>
    /// Expands a string substitution: when the text typed in the foreground program ends with
    /// the match text and the trigger is typed (Space if ExpandOnSpace, Enter if ExpandOnEnter),
    /// it removes the typed match text (DeleteMatchText), then types the replacement (or pastes
    /// it, UseClipboard) followed by the trigger. IgnoreCase compares without case.
    /// </summary>
    public class StringSubstitutionMacro : Macro
    {
        #region Fields

        private StringSubstitution substitution;
        private bool isEnabled;

        /// <summary>
        /// What was typed since the last key that does not type text.
        /// </summary>
        private readonly StringBuilder typed = new StringBuilder();

        /// <summary>
        /// The trigger key whose press was replaced: its release is kept from the program too.
        /// </summary>
        private Keys swallowedTrigger = Keys.None;

        #endregion

        public StringSubstitutionMacro(string filename, StringSubstitution macro)
        {
            SetMacro(macro);
        }

        public void SetMacro(StringSubstitution macro)
        {
            substitution = macro;
        }

        #region Properties

        public string MatchText
        {
            get { return substitution.MatchText; }
        }

        public override string Filename
        {
            get { return substitution.MatchText; }
        }

        public override bool UserEnabled
        {
            get { return !Deleted && substitution.IsEnabled; }
        }

        public override string Scope
        {
            get { return Option("ScopeName", "<All Programs>"); }
        }

        public override Dictionary<string, string> Properties
        {
            get { return substitution.Properties; }
        }

        public override bool Enabled
        {
            get { return isEnabled; }
            set
            {
                bool previousState = isEnabled;
                isEnabled = value && !Deleted;
                KeyboardEventsEnabled = isEnabled;
                typed.Length = 0;
                if (isEnabled != previousState)
                {
                    InvokeEnabledChanged();
                }
            }
        }

        #endregion

        #region Keyboard

        protected override void HookManager_KeyDown(object sender, KeyEventArgs e)
        {
            bool isTrigger = (e.KeyCode == Keys.Space && OptionIsSet("ExpandOnSpace"))
                || (e.KeyCode == Keys.Return && OptionIsSet("ExpandOnEnter"));
            if (isTrigger && e.Modifiers == Keys.None && EndsWithMatchText())
            {
                e.Handled = true;
                swallowedTrigger = e.KeyCode;
                Expand(e.KeyCode);
                typed.Length = 0;
                return;
            }

            char character = CharacterOf(e);
            if (character != '\0')
            {
                typed.Append(character);
            }
            else if (e.KeyCode == Keys.Back && e.Modifiers == Keys.None && typed.Length > 0)
            {
                typed.Length--;
            }
            else if (!IsModifierKey(e.KeyCode))
            {
                typed.Length = 0;
            }
        }

        protected override void HookManager_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == swallowedTrigger)
            {
                e.Handled = true;
                swallowedTrigger = Keys.None;
            }
        }

        private bool EndsWithMatchText()
        {
            string text = typed.ToString();
            StringComparison comparison = OptionIsSet("IgnoreCase") ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            return MatchText.Length > 0 && text.EndsWith(MatchText, comparison);
        }

        private void Expand(Keys trigger)
        {
            if (OptionIsSet("DeleteMatchText"))
            {
                for (int i = 0; i < MatchText.Length; i++)
                {
                    Keyboard.PressKey(Keys.Back, false);
                    Keyboard.PressKey(Keys.Back, true);
                }
            }

            if (OptionIsSet("UseClipboard"))
            {
                Clipboard.SetText(substitution.ReplaceText);
                Keyboard.PressKey(Keys.LControlKey, false);
                Keyboard.PressKey(Keys.V, false);
                Keyboard.PressKey(Keys.V, true);
                Keyboard.PressKey(Keys.LControlKey, true);
            }
            else
            {
                Keyboard.TypeText(substitution.ReplaceText);
            }

            Keyboard.PressKey(trigger, false);
            Keyboard.PressKey(trigger, true);
        }

        /// <summary>
        /// The character a key types, or '\0' for a key that types none.
        /// </summary>
        private static char CharacterOf(KeyEventArgs e)
        {
            if (e.Control || e.Alt)
            {
                return '\0';
            }
            if (e.KeyCode >= Keys.A && e.KeyCode <= Keys.Z)
            {
                char letter = (char)('a' + (e.KeyCode - Keys.A));
                return e.Shift ? char.ToUpperInvariant(letter) : letter;
            }
            if (!e.Shift && e.KeyCode >= Keys.D0 && e.KeyCode <= Keys.D9)
            {
                return (char)('0' + (e.KeyCode - Keys.D0));
            }
            if (e.KeyCode >= Keys.NumPad0 && e.KeyCode <= Keys.NumPad9)
            {
                return (char)('0' + (e.KeyCode - Keys.NumPad0));
            }
            return '\0';
        }

        private static bool IsModifierKey(Keys key)
        {
            return key == Keys.LShiftKey || key == Keys.RShiftKey || key == Keys.ShiftKey
                || key == Keys.LControlKey || key == Keys.RControlKey || key == Keys.ControlKey
                || key == Keys.LMenu || key == Keys.RMenu || key == Keys.Menu;
        }

        private string Option(string name, string defaultValue)
        {
            return new PropertyDictionaryWrapper(substitution.Properties).GetValue(name, defaultValue);
        }

        private bool OptionIsSet(string name)
        {
            return new PropertyDictionaryWrapper(substitution.Properties).GetBooleanValue(name, true);
        }

        #endregion

        #region Other input (a string substitution listens to the keyboard only)

        protected override void Mouse_MouseDown(object sender, MouseEventArgs e)
        {
        }

        protected override void Mouse_MouseUp(object sender, MouseEventArgs e)
        {
        }

        protected override void Mouse_MouseMove(object sender, MouseEventArgs e)
        {
        }

        protected override void Controller_ButtonChanged(object sender, GameControllerButtonEventArgs args)
        {
        }

        protected override void Controller_PovChanged(object sender, GameControllerPovEventArgs args)
        {
        }

        protected override void Controller_PovDigital(object sender, GameControllerDigitalPovEventArgs args)
        {
        }

        protected override void Controller_AxisChanged(object sender, GameControllerAnalogEventArgs args)
        {
        }

        #endregion
    }
}
