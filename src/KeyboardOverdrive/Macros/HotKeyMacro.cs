/*
 * Base for macros fired by one key combination. The key-down hook compares each key event with
 * HotKey and Modifiers, and on an exact match it marks the event handled and calls the subclass's
 * OnHotKey. Key-up, mouse and game controller input are all ignored.
 */
using System.Windows.Forms;
using KeyboardOverdrive.Common;
using KeyboardOverdrive.Classes;
using KeyboardOverdrive.Controls;

namespace KeyboardOverdrive.Macros
{
    public abstract class HotKeyMacro : Macro
    {
        #region Hot Keys

        public Keys HotKey { get; set; }
        public Keys Modifiers { get; set; }

        #endregion

        /// <summary>
        /// HotKey is compared with KeyEventArgs.KeyCode and Modifiers with KeyEventArgs.Modifiers;
        /// KeyCode carries no modifier flags, so a HotKey that includes them never matches.
        /// </summary>
        public HotKeyMacro(Keys hotKey, Keys modifiers)
        {
            this.HotKey = hotKey;
            this.Modifiers = modifiers;
        }

        protected abstract void OnHotKey();

        protected override void HookManager_KeyDown(object sender, KeyEventArgs e)
        {
            #region Hot Key

            // Equality is exact: with Modifiers set to Control, Ctrl+Shift+key does not fire, and
            // Modifiers of None fires only when no modifier is held.
            if (e.KeyCode == HotKey && e.Modifiers == Modifiers)
            {
                // Handled is set before OnHotKey runs, so it stays set even if OnHotKey throws.
                e.Handled = true;
                OnHotKey();
            }

            #endregion
        }

        protected override void HookManager_KeyUp(object sender, KeyEventArgs e)
        {
        }

        #region Other input (a hot key macro listens to the keyboard only)

        protected override void Mouse_MouseDown(object sender, MouseEventArgs e)
        {
        }

        protected override void Mouse_MouseUp(object sender, MouseEventArgs e)
        {
        }

        protected override void Mouse_MouseMove(object sender, MouseEventArgs e)
        {
        }

        protected override void Controller_ButtonChanged(object sender, Common.LuaAPI.GameControllerButtonEventArgs args)
        {
        }

        protected override void Controller_PovChanged(object sender, Common.LuaAPI.GameControllerPovEventArgs args)
        {
        }

        protected override void Controller_PovDigital(object sender, Common.LuaAPI.GameControllerDigitalPovEventArgs args)
        {
        }

        protected override void Controller_AxisChanged(object sender, Common.LuaAPI.GameControllerAnalogEventArgs args)
        {
        }

        #endregion
    }
}
