using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections;
using KeyboardOverdrive.Common.LuaAPI;
using KeyboardOverdrive.Controls;

namespace KeyboardOverdrive.Macros
{
    public class StickyKeys: Macro
    {
        Hashtable downKey = new Hashtable();

        private Timer timerWatchSecondPress;
        private Timer timerQueueKeyDown;
        private Timer timerQueueKeyUp;

        public StickyKeys(IContainer formComponents)
        {
            timerWatchSecondPress = new Timer(formComponents);
            timerQueueKeyDown = new Timer(formComponents);
            timerQueueKeyUp = new Timer(formComponents);

            timerWatchSecondPress.Enabled = true;
            timerWatchSecondPress.Interval = 1000;
            timerWatchSecondPress.Tick+=new EventHandler(timerWatchSecondPress_Tick);

            timerQueueKeyDown.Interval = 500;
            timerQueueKeyDown.Tick+=new EventHandler(timerQueueKeyDown_Tick);

            timerQueueKeyUp.Interval = 500;
            timerQueueKeyUp.Tick+=new EventHandler(timerQueueKeyUp_Tick);
        }

        public override string Scope
        {
            get
            {
                return "<All Programs>";
            }
        }

        private bool isEnabled = false;
        public override bool Enabled
        {
            get { return isEnabled; }
            set
            {
                isEnabled = value;
                KeyboardEventsEnabled = value;
            }
        }

        #region Manage Stuck Key
        protected override void HookManager_KeyDown(object sender, KeyEventArgs e)
        {
            if(IsKeyStuck(e.KeyCode))
            {
                e.Handled = ReleaseKey(e.KeyCode);
            }
        }

        protected override void HookManager_KeyUp(object sender, KeyEventArgs e)
        {
            if(holdNextKey)
            {
                e.Handled = PrepareHoldKey(e.KeyCode);
                return;
            }

            // Bypass 3 keys special cases
            if( e.KeyCode.ToString().StartsWith("Capital") || e.KeyCode.ToString().StartsWith("CapsLock")
                || e.KeyCode.ToString().StartsWith("Scroll") || e.KeyCode.ToString().StartsWith("NumLock") )
                return;

            if(waitKeyRelease)
            {
                timerQueueKeyDown.Enabled=true;
                return;
            }

            // Non sticky key and not 'recently pressed ctrl'
            if(!IsKeyStuck(e.KeyCode) && !recentCtrlPress && 
                ( e.KeyCode == Keys.LControlKey || e.KeyCode == Keys.RControlKey ) )
            {
                WatchForSecondKeyPress();
                return;
            }

            // Non sticky key and 'recently pressed ctrl'
            if(!IsKeyStuck(e.KeyCode) && recentCtrlPress &&
                ( e.KeyCode == Keys.LControlKey || e.KeyCode == Keys.RControlKey ) )
            {
                holdNextKey=true;
                return;
            }

            // Non ctrl
            if(recentCtrlPress && (e.KeyCode != Keys.LControlKey && e.KeyCode != Keys.RControlKey))
                recentCtrlPress = false;
        }

        #region Ctrl Double Hit
        private bool recentCtrlPress = false;
        private bool holdNextKey = false;
        private bool waitKeyRelease = false;
        private Keys pendingStickyKey = Keys.None;

        /// <summary>
        /// Start the timer that watch for second key press
        /// </summary>
        private void WatchForSecondKeyPress()
        {
            recentCtrlPress=true;
            timerWatchSecondPress.Enabled = true;
        }

        /// <summary>
        /// Set up sticky key
        /// </summary>
        /// <param name="key">Key that should be stuck</param>
        /// <returns>True (so the event is handled)</returns>
        private bool PrepareHoldKey(Keys key)
        {
            holdNextKey = false;
            recentCtrlPress = false;

            SetKeySticky(key, true);

            pendingStickyKey = key;

            return true;
        }

        /// <summary>
        /// Release the key
        /// </summary>
        /// <param name="key">Key that should be released</param>
        /// <returns>True (so the event is handled)</returns>
        private bool ReleaseKey(Keys key)
        {
            SetKeySticky(key, false);
            recentCtrlPress = false;
            pendingStickyKey = key;

            timerQueueKeyUp.Enabled = true;

            return true;
        }

        #region Timers

        /// <summary>
        /// Stop watching for control double hit
        /// </summary>
        private void timerWatchSecondPress_Tick(object sender, EventArgs e)
        {
            timerWatchSecondPress.Enabled=false;
            recentCtrlPress=false;
        }

        private void timerQueueKeyDown_Tick(object sender, EventArgs e)
        {
            timerQueueKeyDown.Enabled=false;
            Keyboard.PressKey(pendingStickyKey,false);
            SetKeySticky(pendingStickyKey, true);
        }

        private void timerQueueKeyUp_Tick(object sender, EventArgs e)
        {
            timerQueueKeyUp.Enabled=false;
            Keyboard.PressKey(pendingStickyKey, true);
            pendingStickyKey = Keys.None;
        }
        #endregion

        #endregion

        #region Sticky Keys management 

        private bool IsKeyStuck(Keys key)
        {
            return downKey.Contains(key);
        }

        private void SetKeySticky(Keys key, bool isSticky)
        {
            Logger.WriteToLog("default.log", (isSticky?"Sticking":"Unsticking") + ": " + key);

            // Key up
            if(IsKeyStuck(key) && !isSticky)
            {
                downKey.Remove(key);
                return;
            }

            // Key down
            if(!IsKeyStuck(key) && isSticky)
                downKey.Add(key,true);
        }

        #endregion
        #endregion

        #region Unused methods
        protected override void Mouse_MouseDown(object sender, MouseEventArgs e)
        {
            throw new NotImplementedException();
        }

        protected override void Mouse_MouseUp(object sender, MouseEventArgs e)
        {
            throw new NotImplementedException();
        }

        protected override void Controller_ButtonChanged(object sender, GameControllerButtonEventArgs args)
        {
            throw new NotImplementedException();
        }

        protected override void Controller_AxisChanged(object sender, GameControllerAnalogEventArgs args)
        {
            throw new NotImplementedException();
        }

        protected override void Controller_PovDigital(object sender, GameControllerDigitalPovEventArgs args)
        {
            throw new NotImplementedException();
        }

        protected override void Controller_PovChanged(object sender, GameControllerPovEventArgs args)
        {
            throw new NotImplementedException();
        }

        protected override void Mouse_MouseMove(object sender, MouseEventArgs e)
        {
            throw new NotImplementedException();
        }

        public override Dictionary<string, string> Properties
        {
            get { throw new NotImplementedException(); }
        }

        public override string Filename
        {
            get { throw new NotImplementedException(); }
        }

        public override bool UserEnabled
        {
            get { throw new NotImplementedException(); }
        }
        #endregion
    }
}
