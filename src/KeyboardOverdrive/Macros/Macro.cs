using System;
using System.Collections.Generic;
using System.Windows.Forms;
using KeyboardOverdrive;
using KeyboardOverdrive.Common.LuaAPI;
using KeyboardOverdrive.Monitor;

namespace KeyboardOverdrive.Macros
{
    public abstract class Macro
    {
        public abstract string Filename { get; }
        public abstract bool Enabled { get; set; }
        public abstract bool UserEnabled { get; }
        public abstract string Scope { get; }

        private bool deletedInstance = false;
        public bool Deleted
        {
            get { return deletedInstance; }
            set
            {
                if(!deletedInstance)
                {
                    if(value)
                        deletedInstance = true;
                }
            }
        }

        public event EventHandler EnabledChanged;
        protected void InvokeEnabledChanged()
        {
            if(EnabledChanged != null)
                EnabledChanged(this, new EventArgs());
        }

        public event EventHandler MacroExecute;
        protected void InvokeMacroExecute()
        {
            if(MacroExecute != null)
                MacroExecute(this, new EventArgs());
        }

        public abstract Dictionary<string,string> Properties { get; }

        public string GetProperty(string propertyName)
        {
            try
            {
                if(Properties.ContainsKey(propertyName))
                    return Properties[propertyName];
            }
            catch {}

            return null;
        }

        // Subscribe / Unsubscribe methods
        private bool keyboardEventsEnabled = false;
        protected bool KeyboardEventsEnabled
        {
            get { return keyboardEventsEnabled; }
            set
            {
                if(!keyboardEventsEnabled && (value != false))
                {
                    HookManager.ProtectedKeyDown += new KeyEventHandler(HookManager_KeyDown);
                    HookManager.ProtectedKeyUp += new KeyEventHandler(HookManager_KeyUp);
                }
                else if(keyboardEventsEnabled && (value == false))
                {
                    HookManager.ProtectedKeyDown -= new KeyEventHandler(HookManager_KeyDown);
                    HookManager.ProtectedKeyUp -= new KeyEventHandler(HookManager_KeyUp);
                }
                
                keyboardEventsEnabled = value;
            }
        }
        protected abstract void HookManager_KeyDown(object sender, KeyEventArgs e);
        protected abstract void HookManager_KeyUp(object sender, KeyEventArgs e);

        private bool mouseEventsEnabled = false;
        protected bool MouseEventsEnabled
        {
            get { return mouseEventsEnabled; }
            set
            {
                if(!mouseEventsEnabled && (value != false))
                {
                    HookManager.ProtectedMouseDown += new MouseEventHandler(Mouse_MouseDown);
                    HookManager.ProtectedMouseUp += new MouseEventHandler(Mouse_MouseUp);
                }
                else if(mouseEventsEnabled && (value == false))
                {
                    HookManager.ProtectedMouseDown -= new MouseEventHandler(Mouse_MouseDown);
                    HookManager.ProtectedMouseUp -= new MouseEventHandler(Mouse_MouseUp);
                }
                
                mouseEventsEnabled = value;
            }
        }
        protected abstract void Mouse_MouseDown(object sender, MouseEventArgs e);
        protected abstract void Mouse_MouseUp(object sender, MouseEventArgs e);

        private bool controllerButtonEventsEnabled = false;
        protected bool ControllerButtonEventsEnabled
        {
            get { return controllerButtonEventsEnabled; }
            set
            {
                if(!controllerButtonEventsEnabled && (value != false))
                    GameController.ButtonChanged += new GameControllerButtonEventHandler(Controller_ButtonChanged);
                else if(controllerButtonEventsEnabled && (value == false))
                    GameController.ButtonChanged -= new GameControllerButtonEventHandler(Controller_ButtonChanged);

                controllerButtonEventsEnabled = value;
            }
        }
        protected abstract void Controller_ButtonChanged(object sender, GameControllerButtonEventArgs args);

        private bool controllerPovEventsEnabled = false;
        protected bool ControllerPovEventsEnabled
        {
            get { return controllerPovEventsEnabled; }
            set
            {
                if(!controllerPovEventsEnabled && (value != false))
                {
                    GameController.PovChanged += new GameControllerPovEventHandler(Controller_PovChanged);
                    GameController.PovDigital += new GameControllerDigitalPovEventHandler(Controller_PovDigital);
                }
                else if(controllerPovEventsEnabled && (value == false))
                {
                    GameController.PovChanged -= new GameControllerPovEventHandler(Controller_PovChanged);
                    GameController.PovDigital -= new GameControllerDigitalPovEventHandler(Controller_PovDigital);
                }

                controllerPovEventsEnabled = value;
            }
        }
        protected abstract void Controller_PovChanged(object sender, GameControllerPovEventArgs args);
        protected abstract void Controller_PovDigital(object sender, GameControllerDigitalPovEventArgs args);

        private bool controllerAnalogEventsEnabled = false;
        protected bool ControllerAnalogEventsEnabled
        {
            get { return controllerAnalogEventsEnabled; }
            set
            {
                if(!controllerAnalogEventsEnabled && (value != false))
                {
                    GameController.AxisXChanged += new GameControllerAxisEventHandler(Controller_AxisChanged);
                    GameController.AxisYChanged += new GameControllerAxisEventHandler(Controller_AxisChanged);
                    GameController.AxisZChanged += new GameControllerAxisEventHandler(Controller_AxisChanged);
                    GameController.AxisRXChanged += new GameControllerAxisEventHandler(Controller_AxisChanged);
                    GameController.AxisRYChanged += new GameControllerAxisEventHandler(Controller_AxisChanged);
                    GameController.AxisRZChanged += new GameControllerAxisEventHandler(Controller_AxisChanged);
                    GameController.AxisSliderAChanged += new GameControllerAxisEventHandler(Controller_AxisChanged);
                    GameController.AxisSliderBChanged += new GameControllerAxisEventHandler(Controller_AxisChanged);
                }
                else if(controllerAnalogEventsEnabled && (value == false))
                {
                    GameController.AxisXChanged -= new GameControllerAxisEventHandler(Controller_AxisChanged);
                    GameController.AxisYChanged -= new GameControllerAxisEventHandler(Controller_AxisChanged);
                    GameController.AxisZChanged -= new GameControllerAxisEventHandler(Controller_AxisChanged);
                    GameController.AxisRXChanged -= new GameControllerAxisEventHandler(Controller_AxisChanged);
                    GameController.AxisRYChanged -= new GameControllerAxisEventHandler(Controller_AxisChanged);
                    GameController.AxisRZChanged -= new GameControllerAxisEventHandler(Controller_AxisChanged);
                    GameController.AxisSliderAChanged -= new GameControllerAxisEventHandler(Controller_AxisChanged);
                    GameController.AxisSliderBChanged -= new GameControllerAxisEventHandler(Controller_AxisChanged);
                }

                controllerAnalogEventsEnabled = value;
            }
        }
        protected abstract void Controller_AxisChanged(object sender, GameControllerAnalogEventArgs args);

        private bool mouseAnalogEventsEnabled = false;
        protected bool MouseAnalogEventsEnabled
        {
            get { return mouseAnalogEventsEnabled; }
            set
            {
                if(!mouseAnalogEventsEnabled && (value != false))
                    Mouse.MouseMove += new MouseEventHandler(Mouse_MouseMove);
                else if(mouseAnalogEventsEnabled && (value == false))
                    Mouse.MouseMove -= new MouseEventHandler(Mouse_MouseMove);

                mouseAnalogEventsEnabled = value;
            }
        }
        protected abstract void Mouse_MouseMove(object sender, MouseEventArgs e);

        // Utility functions
        protected static Keys ConvertStringToKeys(string keyString)
        {
            Keys keys = Keys.None;

            // Asxx-Bxxx-Cxxx-Dxxx => Dxxx (get last element)
            if(keyString.Contains("-"))
            {
                string[] kStrings = keyString.Split(new char[]{'-'});
                keyString = kStrings[kStrings.Length-1];
            }

            // Keys.D1 => D1 (remove Keys. prefix)
            if(keyString.Contains("Keys."))
            {
                keyString = keyString.Split(new char[]{'.'})[1];
                if(Enum.IsDefined(typeof(Keys), keyString))
                    keys = (Keys) Enum.Parse(typeof(Keys),keyString,true);
            }
            else if(Enum.IsDefined(typeof(Keys), keyString))
                keys = (Keys) Enum.Parse(typeof(Keys),keyString,true);
            
            return keys;
        }

        // Modifier flag used for the Windows key
        private const Keys WinSysModifier = (Keys) 0x80000;

        // Convert a Macro 'Keyboard' column string to .NET modifier keys
        // such as "Alt-Shift-A"
        protected static Keys ConvertStringToModifers(string keyString)
        {
            Keys modifers = Keys.None;

            // Asxx-Bxxx-Cxxx-Dxxx => ...
            if(keyString.Contains("-"))
            {
                keyString = keyString.Replace("Ctrl", "Control");
                string[] modString = keyString.Split(new char[]{'-'});

                for(int i = 0; i < modString.Length-1; i++) // skip last
                {
                    if(modString[i].Equals("WinSys"))
                    {
                        modifers |= WinSysModifier;
                    }

                    if(Enum.IsDefined(typeof(Keys), modString[i]))
                        modifers |= (Keys) Enum.Parse(typeof(Keys),modString[i],true);
                }
            }
            
            return modifers;
        }
    }
}
