using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;

using KeyboardOverdrive.Common.LuaAPI;
using KeyboardOverdrive.Panels;
using KeyboardOverdrive.Monitor;
using KeyboardOverdrive.Controls;
using KeyboardOverdrive.Forms;

namespace KeyboardOverdrive.Macros
{
    public class InputRemappingMacro : Macro
    {
        #region Fields

        private const Keys WindowsModifier = (Keys)0x80000;

        private bool _disposed;
        //Controller Events
        private static int verticalDisplacment; // s/b from -100 to 100.
        private static int horizontalDisplacment; // s/b from -100 to 100.
        //Masks Event
        private Point MouseLocation;
        //Class structure. 
        private Serialized.InputRemapping remapping;
        private bool isEnabled;
        private static int countMoves;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the destination device-input configuration text
        /// </summary>
        public string ToDevice
        {
            get
            {
                return remapping.ToDevice;
            }
        }

        public string ToInput
        {
            get
            {
                return remapping.ToInput;
            }
        }

        public string FromDevice
        {
            get
            {
                return remapping.FromDevice;
            }
        }

        public string FromInput
        {
            get
            {
                return remapping.FromInput;
            }
        }

        public bool BlockEnableEvents { get; set; }


        public override string Filename
        {
            get 
            {
                return remapping.FromDevice + "." + remapping.FromInput.Replace(" ", ".");
            }
        }

        private DataGridViewRow[] GridViewRows
        {
            get
            {
                DataGridViewRowCollection gridViewRows = ApplicationContentPanel.RemappingPage.GridView.Rows;
                DataGridViewRow[] filteredRows = ApplicationContentPanel.RemappingPage.FilteredRows;

                //Merge the rows in to a single DataGridViewRow[]
                List<DataGridViewRow> mergedRows = new List<DataGridViewRow>();
                foreach (DataGridViewRow row in gridViewRows)
                {
                    mergedRows.Add(row);
                }
                mergedRows.AddRange(filteredRows);
                return mergedRows.ToArray();
            }
        }

        public DataGridViewRow MacroRow
        {
            get
            {
                DataGridViewRow[] rows = GridViewRows;

                //Get this macro's row object
                foreach (DataGridViewRow row in rows)
                {
                    object val = row.Cells[2].Value;

                    if (val != null)
                    {
                        string rowFilename = ((string)val).Replace(" ", ".").Replace("[", "").Replace("]", "");
                        if (rowFilename.Equals(this.Filename))
                        {
                            return row;
                        }
                    }
                }

                return null;
            }
        }

        public override bool UserEnabled
        {
            get
            {
                if (Deleted)
                {
                    return false;
                }

                bool isUserEnabled = false;

                //Find the row corresponding to our Macro
                DataGridViewRow row = MacroRow;

                //If we can't find it, maybe GridView has not initialized, fall back to the config files.
                if (row == null)
                {
                    Logger.WriteToLog("default.log", "Debug: GridView not initialized, getting UserEnabled value from config files");

                    Serialized.InputRemapping remapping = (Serialized.InputRemapping)Common.Config.Configuration.RemappingConfigFile.GetDeserializedObject(this.Filename);

                    if (remapping == null)
                    {
                        return false;
                    }

                    return remapping.IsEnabled;
                }

                object obj = row.Cells[0].Value;
                isUserEnabled = (obj != null && obj is bool) ? ((bool)obj) : false;

                return isUserEnabled;
            }


        }

        #endregion

        #region Constructors

        public InputRemappingMacro(string filename, Serialized.InputRemapping remapping)
        {

            this.BlockEnableEvents = false;
            this.SetMacro(remapping);
            this.MouseLocation = Mouse.CursorPosition;

            HookManager.CompletedKeyPress += new KeyEventHandler(HookManager_CompletedKeyPress);
        }

        #endregion

        #region Public Methods

        public void SetMacro(Serialized.InputRemapping remapping)
        {
            this.remapping = remapping;
        }

        /// <summary>
        /// Disposes any scripts and null out the global table variable for this macro
        /// </summary>
        public void ScriptCleanup()
        {
            string macroVarName = this.Filename.Replace(".", "").Replace(" ", "").Replace("]", "").Replace("[", "");

            //Dispose the old macro
            Classes.LuaEnvironment env = ApplicationContentPanel.RemappingPage.MacroScriptEnvironment;
            env.StudioForm.ScriptExecute(macroVarName + " = nil");
        }

        /// <summary>
        /// Disposes the object, protecting us from reentrance
        /// </summary>
        public void ScriptDispose()
        {
            //Do this only once
            if (_disposed)
                return;

            _disposed = true;
            HookManager.CompletedKeyPress -= new KeyEventHandler(HookManager_CompletedKeyPress);

            //Send the Unload callback before we cleanup
            OnMacroUnload();

            //Dispose scripts
            ScriptCleanup();
        }

        #endregion

        #region Public Overrides

        public override bool Enabled
        {
            get
            {
                if (_disposed || Deleted)
                {
                    return false;
                }
                return isEnabled;
            }
            set
            {
                if (_disposed || Deleted)
                {
                    return;
                }
                bool previousState = isEnabled;

                isEnabled = value;

                //Set the enabled events. 
                string[] fromDevicePieces = remapping.FromInput.Split(new char[] { '-' });
                string[] toDevicePieces = remapping.ToInput.Split(new char[] { '-' });
                if (remapping.FromDevice.Equals("Mouse") && remapping.ToDevice.Equals("Mouse"))
                {
                    isEnabled = false;
                    if (isEnabled != previousState)
                        this.InvokeEnabledChanged(); //Fixes while-loop
                }
                else if (remapping.FromInput.Contains("-") && remapping.ToInput.Contains("-") && fromDevicePieces != null && toDevicePieces != null
                    && fromDevicePieces[fromDevicePieces.Length - 1].Equals(toDevicePieces[toDevicePieces.Length - 1]))
                {
                    isEnabled = false;
                    if (isEnabled != previousState)
                        this.InvokeEnabledChanged(); //Fixes while-loop
                }
                else if (this.FromInput.Equals(this.ToInput) && this.FromDevice.Equals(this.ToDevice))
                {
                    isEnabled = false;
                    if (isEnabled != previousState)
                        this.InvokeEnabledChanged(); //Fixes while-loop
                }
                else
                {
                    if (remapping.FromDevice.Equals("Keyboard"))
                    {
                        KeyboardEventsEnabled = isEnabled;
                    }
                    else if (remapping.FromDevice.Equals("Mouse"))
                    {
                        if (remapping.FromInput.Contains("Axis"))
                            this.MouseAnalogEventsEnabled = isEnabled;
                        else
                            this.MouseEventsEnabled = isEnabled;
                    }
                    else if (remapping.FromDevice.Equals("Controller"))
                    {
                        if (remapping.FromInput.StartsWith("Button"))
                            this.ControllerButtonEventsEnabled = isEnabled;
                        if (remapping.FromInput.Contains("Axis"))
                            this.ControllerAnalogEventsEnabled = isEnabled;
                        if (remapping.FromInput.StartsWith("POV"))
                            this.ControllerPovEventsEnabled = isEnabled;
                    }

                    if (!this.BlockEnableEvents)
                    {
                        if (isEnabled && (!previousState))
                        {
                            this.OnMacroEnable();
                        }
                        else if (!isEnabled)
                        {
                            if (previousState)
                            {
                                this.OnMacroDisable();
                            }
                        }
                    }

                    if (isEnabled != previousState)
                        this.InvokeEnabledChanged();
                }
            }
        }

        public override string Scope
        {
            get
            {
                return remapping.Properties["ScopeName"];
            }
        }

        public override Dictionary<string, string> Properties
        {
            get
            {
                return remapping.Properties;
            }
        }

        #endregion

        #region Event Listeners


        protected override void HookManager_KeyDown(object sender, KeyEventArgs e)
        {
            //Ignore system keys/modifiers by themselves
            if (e.KeyCode == Keys.LControlKey || e.KeyCode == Keys.RControlKey || e.KeyCode == Keys.LMenu || e.KeyCode == Keys.RMenu || e.KeyCode == Keys.LShiftKey || e.KeyCode == Keys.RShiftKey)
                return;

            if (!(remapping.Properties["Events"].Equals("") || remapping.Properties["Events"].Equals("Down and Up") || remapping.Properties["Events"].Equals("Down")))
                return;

            if (RemapKeyboardEvent(e.KeyCode, e.Modifiers, false))
            {
                e.Handled = true;
            }
        }

        protected override void HookManager_KeyUp(object sender, KeyEventArgs e)
        {
            //Ignore system keys/modifiers by themselves
            if (e.KeyCode == Keys.LControlKey || e.KeyCode == Keys.RControlKey || e.KeyCode == Keys.LMenu || e.KeyCode == Keys.RMenu || e.KeyCode == Keys.LShiftKey || e.KeyCode == Keys.RShiftKey)
                return;

            if (!(remapping.Properties["Events"].Equals("") || remapping.Properties["Events"].Equals("Down and Up") || remapping.Properties["Events"].Equals("Up")))
                return;

            if (RemapKeyboardEvent(e.KeyCode, e.Modifiers, true))
            {
                e.Handled = true;
            }
        }

        protected override void Mouse_MouseDown(object sender, MouseEventArgs e)
        {
            MouseEventExtArgs ext = (MouseEventExtArgs)e;

            //Ignore Up events
            if (!(remapping.Properties["Events"].Equals("") || remapping.Properties["Events"].Equals("Down and Up") || remapping.Properties["Events"].Equals("Down")))
                return;

            if (RemapMouseEvent(e.Button, false))
            {
                ext.Handled = true;
            }
        }

        protected override void Mouse_MouseUp(object sender, MouseEventArgs e)
        {
            MouseEventExtArgs ext = (MouseEventExtArgs)e;

            //Ignore Down events
            if (!(remapping.Properties["Events"].Equals("") || remapping.Properties["Events"].Equals("Down and Up") || remapping.Properties["Events"].Equals("Up")))
                return;

            if (RemapMouseEvent(e.Button, true))
            {
                ext.Handled = true;
            }
        }

        protected override void Controller_ButtonChanged(object sender, GameControllerButtonEventArgs args)
        {
            //Ignore Down events
            if (args.IsPressed && !(remapping.Properties["Events"].Equals("") || remapping.Properties["Events"].Equals("Down and Up") || remapping.Properties["Events"].Equals("Down")))
                return;

            //Ignore Up events
            if (!args.IsPressed && !(remapping.Properties["Events"].Equals("") || remapping.Properties["Events"].Equals("Down and Up") || remapping.Properties["Events"].Equals("Up")))
                return;


            RemapControllerEvent(args.ButtonID, !args.IsPressed);
        }


        protected override void Controller_AxisChanged(object sender, GameControllerAnalogEventArgs args)
        {
            //Ignore events from axis that are not selected
            if (!((args.Axis.Equals("Rx") && remapping.FromInput.Equals("RX Axis")) ||
                (args.Axis.Equals("Ry") && remapping.FromInput.Equals("RY Axis")) ||
                (args.Axis.Equals("Rz") && remapping.FromInput.Equals("RZ Axis")) ||
                (args.Axis.Equals("X") && remapping.FromInput.Equals("X Axis")) ||
                (args.Axis.Equals("Y") && remapping.FromInput.Equals("Y Axis")) ||
                (args.Axis.Equals("Z") && remapping.FromInput.Equals("Z Axis")) ||
                (args.Axis.Equals("SliderA") && remapping.FromInput.Equals("SliderA Axis")) ||
                (args.Axis.Equals("SliderB") && remapping.FromInput.Equals("SliderB Axis"))))
            {
                return;
            }


            if (remapping.ToDevice.Equals("Mouse"))
            {
                int adjustedVal = args.Value;

                //Invert this axis value
                if (remapping.Properties["Events"].Equals("Reversed"))
                {
                    adjustedVal = adjustedVal * -1;
                }

                if (remapping.ToInput.Equals("X Axis"))
                {
                    horizontalDisplacment = adjustedVal;
                }
                else
                {
                    verticalDisplacment = adjustedVal;
                }

                if (TimerForm.GetQueuedCallback(new DelayExpiredCallback(RemapToMouseMoveEvent)) == null)
                {
                    TimerForm.QueueCallback(10, new DelayExpiredCallback(RemapToMouseMoveEvent));
                }
            }

        }

        #region POV Event Handling

        protected override void Controller_PovDigital(object sender, GameControllerDigitalPovEventArgs args)
        {
            //Only manage this event if it is for our PAD
            if (args.ActualPovEvent.PadID != 0)
            {
                return;
            }

            bool isUpEvent = (remapping.Properties["Events"].Equals("") || remapping.Properties["Events"].Equals("Down and Up") || remapping.Properties["Events"].Equals("Up"));
            bool isDownEvent = (remapping.Properties["Events"].Equals("") || remapping.Properties["Events"].Equals("Down and Up") || remapping.Properties["Events"].Equals("Down"));

            if (args.Released && isUpEvent)
            {
                PovPosition pendingPosition = (PovPosition)(args.ActualPovEvent.Value);
                HandlePovUp(args.ActualPovEvent.PadID, args.Position, pendingPosition);
            }
            else if (!args.Released && isDownEvent)
            {
                HandlePovDown(args.ActualPovEvent.PadID, args.Position, args.PreviousPosition);
            }
        }


        protected override void Controller_PovChanged(object sender, GameControllerPovEventArgs args)
        {
            
        }

        private PovPosition MacroPovPosition
        {
            get
            {
                if (remapping.FromInput.Equals("POV Down"))
                {
                    return PovPosition.Down;
                }

                if (remapping.FromInput.Equals("POV DownRight"))
                {
                    return PovPosition.DownRight;
                }

                if (remapping.FromInput.Equals("POV DownLeft"))
                {
                    return PovPosition.DownLeft;
                }

                if (remapping.FromInput.Equals("POV Up"))
                {
                    return PovPosition.Up;
                }

                if (remapping.FromInput.Equals("POV UpLeft"))
                {
                    return PovPosition.UpLeft;
                }

                if (remapping.FromInput.Equals("POV UpRight"))
                {
                    return PovPosition.UpRight;
                }

                if (remapping.FromInput.Equals("POV Left"))
                {
                    return PovPosition.Left;
                }

                if (remapping.FromInput.Equals("POV Right"))
                {
                    return PovPosition.Right;
                }

                return PovPosition.Center;
            }
        }

        private bool IsDiangleMatch(PovPosition macroPovPosition, PovPosition testPovPosition)
        {
            bool useDiangles = System.Convert.ToBoolean(remapping.Properties["MatchDiangleEvents"]);

            if (!useDiangles)
            {
                return false;
            }
            else if ((macroPovPosition == PovPosition.Down) && (testPovPosition == PovPosition.DownLeft || testPovPosition == PovPosition.DownRight))
            {
                return true;
            }
            else if ((macroPovPosition == PovPosition.Up) && (testPovPosition == PovPosition.UpLeft || testPovPosition == PovPosition.UpRight))
            {
                return true;
            }
            else if ((macroPovPosition == PovPosition.Left) && (testPovPosition == PovPosition.DownLeft || testPovPosition == PovPosition.UpLeft))
            {
                return true;
            }
            else if ((macroPovPosition == PovPosition.Right) && (testPovPosition == PovPosition.DownRight || testPovPosition == PovPosition.UpRight))
            {
                return true;
            }
            return false;
        }

        private bool IsMatchingPosition(PovPosition macroPovPosition, PovPosition testPovPosition)
        {
            bool useDiangles = System.Convert.ToBoolean(remapping.Properties["MatchDiangleEvents"]);

            if (macroPovPosition == testPovPosition)
            {
                return true;
            }

            if (!useDiangles)
            {
                return false;
            }

            if (IsDiangleMatch(macroPovPosition, testPovPosition))
            {
                return true;
            }

            return false;
        }

        private void HandlePovUp(int padID, PovPosition previousPosition, PovPosition pendingPosition)
        {

            /*
            Call HandleUpEvent when
            - the current position is released (the previous non-center stick position)
            - the pending position is not currently equal to the current position
              For example, this allows remaping StickDown to Space and DiagnalDown to Ctrl.
              Pushing the stick Down and Right will release the Down input, but the pending stick position
              will be DownRight, so we should release the key.

            We don't have to consider diagnals in this case because the scan rate will not be fast
            enough for the hardware to report a diagnal position. The diagnal will
            only be reported as a transition through the diagnal. 
            */

            bool isPrevMatch = ((this.MacroPovPosition == previousPosition) || IsDiangleMatch(this.MacroPovPosition, previousPosition));
            bool isPendingMatch = IsMatchingPosition(this.MacroPovPosition, pendingPosition);

            if (isPrevMatch && !isPendingMatch)
            {
                SendRemappedEvent(Keys.None, true);
            }
        }

        private void HandlePovDown(int padID, PovPosition position, PovPosition previousPosition)
        {
            /*
              Call HandleDownEvent when
            - the current position is equal to the macro position
            */

            bool isPosMatch = ((this.MacroPovPosition == position) || IsDiangleMatch(this.MacroPovPosition, position));
            bool isPrevMatch = IsMatchingPosition(this.MacroPovPosition, previousPosition);

            if (isPosMatch && !isPrevMatch)
            {
                SendRemappedEvent(Keys.None, false);
            }
        }

        private void HandlePovUpOld(int padID, PovPosition previousPosition, PovPosition pendingPosition)
        {
            string fromInput = remapping.FromInput;
            bool useDiangles = System.Convert.ToBoolean(remapping.Properties["MatchDiangleEvents"]);

            bool down, left, right, up;

            if (useDiangles)
            {
                down = (previousPosition == PovPosition.Down || previousPosition == PovPosition.DownRight || previousPosition == PovPosition.DownLeft);
            }
            else
            {
                down = (previousPosition == PovPosition.Down);
            }

            if (useDiangles)
            {
                left = (previousPosition == PovPosition.Left || previousPosition == PovPosition.UpLeft || previousPosition == PovPosition.DownLeft);
            }
            else
            {
                left = (previousPosition == PovPosition.Left);
            }

            if (useDiangles)
            {
                right = (previousPosition == PovPosition.Right || previousPosition == PovPosition.UpRight || previousPosition == PovPosition.DownRight);
            }
            else
            {
                right = (previousPosition == PovPosition.Right);
            }

            if (useDiangles)
            {
                up = (previousPosition == PovPosition.Up || previousPosition == PovPosition.UpRight || previousPosition == PovPosition.UpLeft);
            }
            else
            {
                up = (previousPosition == PovPosition.Up);
            }

            if ((useDiangles) && (pendingPosition != PovPosition.Center))
            {
                //Ignore if the stick is about to go into these postion, these are effectively another stick position
                if (fromInput.Equals("POV Down") && (pendingPosition == PovPosition.DownLeft || pendingPosition == PovPosition.DownRight))
                {
                    return;
                }
                else if (fromInput.Equals("POV Up") && (pendingPosition == PovPosition.UpLeft || pendingPosition == PovPosition.UpRight))
                {
                    return;
                }
                else if (fromInput.Equals("POV Left") && (pendingPosition == PovPosition.DownLeft || pendingPosition == PovPosition.UpLeft))
                {
                    return;
                }
                else if (fromInput.Equals("POV Right") && (pendingPosition == PovPosition.DownRight || pendingPosition == PovPosition.UpRight))
                {
                    return;
                }
            }

            if ((fromInput.Equals("POV Down") && down) ||
                (fromInput.Equals("POV DownRight") && previousPosition == PovPosition.DownRight) ||
                (fromInput.Equals("POV DownLeft") && previousPosition == PovPosition.DownLeft) ||
                (fromInput.Equals("POV Up") && up) ||
                (fromInput.Equals("POV UpLeft") && previousPosition == PovPosition.UpLeft) ||
                (fromInput.Equals("POV UpRight") && previousPosition == PovPosition.UpRight) ||
                (fromInput.Equals("POV Left") && (left)) ||
                (fromInput.Equals("POV Right") && (right)))
            {
                SendRemappedEvent(Keys.None, true);
            }
        }


        private void HandlePovDownOld(int padID, PovPosition position)
        {
            string fromInput = remapping.FromInput;
            bool useDiangles = System.Convert.ToBoolean(remapping.Properties["MatchDiangleEvents"]);

            bool down, left, right, up;

            if (useDiangles)
            {
                down = (position == PovPosition.Down || position == PovPosition.DownRight || position == PovPosition.DownLeft);
            }
            else
            {
                down = (position == PovPosition.Down);
            }

            if (useDiangles)
            {
                left = (position == PovPosition.Left || position == PovPosition.UpLeft || position == PovPosition.DownLeft);
            }
            else
            {
                left = (position == PovPosition.Left);
            }

            if (useDiangles)
            {
                right = (position == PovPosition.Right || position == PovPosition.UpRight || position == PovPosition.DownRight);
            }
            else
            {
                right = (position == PovPosition.Right);
            }

            if (useDiangles)
            {
                up = (position == PovPosition.Up || position == PovPosition.UpRight || position == PovPosition.UpLeft);
            }
            else
            {
                up = (position == PovPosition.Up);
            }


            if ((fromInput.Equals("POV Down") && down) ||
                (fromInput.Equals("POV DownRight") && position == PovPosition.DownRight) ||
                (fromInput.Equals("POV DownLeft") && position == PovPosition.DownLeft) ||
                (fromInput.Equals("POV Up") && up) ||
                (fromInput.Equals("POV UpLeft") && position == PovPosition.UpLeft) ||
                (fromInput.Equals("POV UpRight") && position == PovPosition.UpRight) ||
                (fromInput.Equals("POV Left") && (left)) ||
                (fromInput.Equals("POV Right") && (right)))
            {
                SendRemappedEvent(Keys.None, false);
            }
        }

        #endregion

        /// <summary>
        /// Called when the mouse moves
        /// Used to map mouse movements
        /// </summary>
        protected override void Mouse_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.X != MouseLocation.X)
            {
                string prop = remapping.Properties["Events"];
                bool revX = prop.Equals("Reversed");
            }

            int y = e.Y;
            int lastY = MouseLocation.Y;

            MouseLocation = e.Location;
        }

        #endregion

        #region Private Methods

        private bool RemapKeyboardEvent(Keys keyCode, Keys keyMods, bool isUpEvent)
        {
            Keys fromKey = ConvertStringToKeys(remapping.FromInput);
            Keys fromMods = ConvertStringToModifers(remapping.FromInput);

            return ((keyCode == fromKey) && ((keyMods & fromMods) == fromMods) && this.SendRemappedEvent(keyCode, isUpEvent));
        }

        private bool RemapMouseEvent(MouseButtons button, bool isUpEvent)
        {
            return ((button == (MouseButtons.Left) && remapping.FromInput.Equals("Left Button")
                || (button == MouseButtons.Middle) && remapping.FromInput.Equals("Middle Button")
                || (button == MouseButtons.Right) && remapping.FromInput.Equals("Right Button"))
                && SendRemappedEvent(Keys.None, isUpEvent));
        }

        private bool RemapControllerEvent(int buttonID, bool isUpEvent)
        {
            string fromButtonID = (buttonID + 1).ToString();
            if (!remapping.FromInput.EndsWith(" " + fromButtonID))
            {
                return false;
            }
            return SendRemappedEvent(Keys.None, isUpEvent);
        }


        private static void RemapToMouseMoveEvent()
        {
            int deadzone = 1500;
            int absX = System.Math.Abs(horizontalDisplacment);
            int absY = System.Math.Abs(verticalDisplacment);
            if ((absX < deadzone) && (absY < deadzone))
            {
                countMoves = 0;
                TimerForm.CancelQueueCallback(new DelayExpiredCallback(RemapToMouseMoveEvent));
                return;
            }
            countMoves++;


            double exponent = 8000;
            if (countMoves > 15)
            {
                exponent = 7500;
            }

            double exponentX = (((double)absX) / exponent);
            double exponentY = (((double)absY) / exponent);

            int displaceX = System.Convert.ToInt32((System.Math.Pow(AppConfigPanel.MaxDisplacement, exponentX))) * ((horizontalDisplacment < 0) ? (-1) : 1);
            int displaceY = System.Convert.ToInt32((System.Math.Pow(AppConfigPanel.MaxDisplacement, exponentY))) * ((verticalDisplacment < 0) ? (-1) : 1);

            if (displaceX != 0)
            {
                displaceX -= System.Math.Sign(displaceX);
            }
            if (displaceY != 0)
            {
                displaceY -= System.Math.Sign(displaceY);
            }

            if ((displaceX != 0) || (displaceY != 0))
            {
                Mouse.MoveRelative(displaceX, displaceY);
                TimerForm.QueueCallback(10, new DelayExpiredCallback(RemapToMouseMoveEvent));
            }
        }

        private bool SendRemappedEvent(Keys suppressionKey, bool isUpEvent)
        {
            if (remapping.ToDevice.Equals("Keyboard"))
            {
                Keys toKey = ConvertStringToKeys(remapping.ToInput);
                Keys toMods = ConvertStringToModifers(remapping.ToInput);

                bool isShift = ((toMods & Keys.Shift) == Keys.Shift);
                bool isCtrl = ((toMods & Keys.Control) == Keys.Control);
                bool isAlt = ((toMods & Keys.Alt) == Keys.Alt);
                bool isWindows = ((toMods & WindowsModifier) == WindowsModifier);

                HookManager.BeginKeyPress(toKey, isShift, isCtrl, isAlt, isWindows, isUpEvent, suppressionKey);

                return true;
            }
            else if (remapping.ToDevice.Equals("Mouse"))
            {
                if (remapping.ToInput.Equals("Left Button"))
                {
                    Mouse.LeftClickMouse(isUpEvent);
                }
                else if (remapping.ToInput.Equals("Middle Button"))
                {
                    Mouse.MiddleClickMouse(isUpEvent);
                }
                else if (remapping.ToInput.Equals("Right Button"))
                {
                    Mouse.RightClickMouse(isUpEvent);
                }

                return true;
            }
            else if (remapping.ToDevice.Equals("Nothing"))
            {
                return true;
            }
            else if (remapping.ToDevice.Equals("Script"))
            {
                this.OnMacroExecute();
            }

            return false;
        }

        #endregion

        #region Macro Event Support

        private void OnMacroExecute()
        {
            if (OnMacroEvent("OnMacroExecute"))
            {
                this.InvokeMacroExecute();
            }
        }

        public void OnMacroLoad()
        {
            OnMacroEvent("OnMacroLoad");
        }

        public void OnMacroUnload()
        {
            OnMacroEvent("OnMacroUnload");
        }

        public void OnMacroEnable()
        {
            OnMacroEvent("OnMacroEnable");
        }

        public void OnMacroDisable()
        {
            OnMacroEvent("OnMacroDisable");
        }

        private bool OnMacroEvent(string eventName)
        {
            if (!remapping.ToDevice.Equals("Script"))
            {
                return false;
            }

            string macroVarName = this.Filename.Replace(".", "").Replace(" ", "").Replace("]", "").Replace("[", "");

            Classes.LuaEnvironment env = ApplicationContentPanel.RemappingPage.MacroScriptEnvironment;
            env.StudioForm.ScriptExecute("if (" + macroVarName + " and " + macroVarName + "." + eventName + ") then " + macroVarName + "." + eventName + "() end");

            return true;
        }
        #endregion

        private void HookManager_CompletedKeyPress(object sender, KeyEventArgs e)
        {
        }

        private double DisplacementDistance
        {
            get
            {
                double x = horizontalDisplacment;
                double y = verticalDisplacment;
                double disp = Math.Sqrt(x * x + y * y);

                return disp;
            }
        }

        double ToDegrees(double radians)
        {
            return radians * 57.2957795;
        }

        private double DisplacmentAngle
        {
            get
            {
                //Consider using X = -V div U so that increasing angles are clockwise.
                //if you prefer increasing angles to be counter-clockwise, use +V div U instead
                //examples: press right -> 0 deg, down -> 90, left -> 180, up -> -90
                int x = horizontalDisplacment;
                int y = verticalDisplacment;

                if ((y == 0) && (x == 0))
                {
                    return Double.NaN; //undefined
                }
                else if (y == 0)
                {
                    if (x > 0)
                    {
                        return 0;
                    }
                    return Math.PI;  //value of 180 deg  (converted to radians)
                }
                else if (x == 0)
                {
                    return (Math.PI / 2.0) * ((y > 0) ? 1 : -1); //PI/2 == 90deg (radians)
                }
                return Math.Atan2(y, x);

            }
        }
        private int DisplacmentAngleDegrees
        {
            get
            {
                double ang = ToDegrees(DisplacmentAngle);
                int angAsInt = (int)ang;
                if (angAsInt == 179)
                {
                    angAsInt = 180;
                }
                if (angAsInt == 89)
                {
                    angAsInt = 90;
                }
                if (angAsInt == -89)
                {
                    angAsInt = -90;
                }
                return angAsInt;
            }
        }
    }
}
