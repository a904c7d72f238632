using KeyboardOverdrive.Controls;
using KeyboardOverdrive.Forms;
using Microsoft.DirectX.DirectInput;
using System;
using System.Collections.Generic;
using System.Linq;
using LuaInterface;
using System.Windows.Forms;
using System.Reflection;

namespace KeyboardOverdrive.Common.LuaAPI
{
    /// <summary>
    /// This class represents a raw POV value: -1 when centred, else hundredths of a degree (see PovPosition)
    /// </summary>
    public class GameControllerPovEventArgs : EventArgs
    {
        public int PadID { get; set; }
        public int Value { get; set; }

        public GameControllerPovEventArgs(int padID, int value)
        {
            PadID = padID;
            Value = value;
        }
    }

    /// <summary>
    /// This class represents the *digital* 8 direction POV values.
    /// </summary>
    public class GameControllerDigitalPovEventArgs : EventArgs
    {
        public bool Released { get; set; } //True for a release event, false for a press event.
        public PovPosition Position { get; set; }
        public PovPosition PreviousPosition { get; set; }
        public GameControllerPovEventArgs ActualPovEvent { get; set; } //The raw POV event that generated this e vent

        public GameControllerDigitalPovEventArgs(bool released, PovPosition position, GameControllerPovEventArgs povEvent)
        {
            Released = released;
            Position = position;
            ActualPovEvent = povEvent;
            PreviousPosition = position;
        }

        public GameControllerDigitalPovEventArgs(bool released, PovPosition position, PovPosition previousPosition, GameControllerPovEventArgs povEvent)
        {
            Released = released;
            Position = position;
            PreviousPosition = previousPosition;
            ActualPovEvent = povEvent;
        }

    }

    /// <summary>
    /// This class represents to Arguments returned when a button is pressed
    /// </summary>
    public class GameControllerButtonEventArgs : EventArgs
    {
        public int ButtonID { get; set; }
        public bool IsPressed { get; set; }

        public GameControllerButtonEventArgs(int buttonID, bool isPressed)
        {
            this.ButtonID = buttonID;
            this.IsPressed = isPressed;
        }
    }

    /// <summary>
    /// This class represents the x,y,z etc. axis return, and - if available - slider returns
    /// </summary>
    public class GameControllerAnalogEventArgs : EventArgs
    {
        public string Axis { get; set; }
        public int Value { get; set; }

        public GameControllerAnalogEventArgs(string axis, int value)
        {
            Axis = axis;
            Value = value;
        }
    }

    /// <summary>
    /// GameController class
    /// Wrapper for Microsoft.DirectX.DirectInput:
    ///
    /// Features:
    /// - Queuing events while a fullscreen KO window has focus and waits until remote events
    ///   can be shown.
    /// - Raising events when input is availible
    /// </summary>
    public class GameController
    {
        #region members
        private Microsoft.DirectX.DirectInput.Device joystick;
        private Microsoft.DirectX.DirectInput.JoystickState controllerState;
        private IntPtr hWnd;

        private static GameControllerAxisEventHandler axisXChanged;
        private static GameControllerAxisEventHandler axisYChanged;
        private static GameControllerAxisEventHandler axisZChanged;

        private static GameControllerAxisEventHandler axisRXChanged;
        private static GameControllerAxisEventHandler axisRYChanged;
        private static GameControllerAxisEventHandler axisRZChanged;

        private static GameControllerAxisEventHandler axisSliderAChanged;
        private static GameControllerAxisEventHandler axisSliderBChanged;

        private static GameControllerPovEventHandler povChanged;

        private static GameControllerButtonEventHandler buttonChanged;

        private static GameControllerDigitalPovEventHandler povDigital;

        private static PovPosition[] previousPosition = new PovPosition[24];

        private static GameControllerChangedHandler gameControllerChanged;
        #endregion

        static GameController()
        {
            povChanged += new GameControllerPovEventHandler(SimulatedPovUpDown);
        }

        #region events

        /// <summary>
        /// Called whenever the POV hat changes.
        /// There can be multiple, and that is the returned value for each of them.
        /// </summary>
        public static event GameControllerPovEventHandler PovChanged
        {
            add { povChanged += value; }
            remove { povChanged -= value; }
        }

        /// <summary>
        /// Called whenever the POV pressed state goes to down, or up.
        /// This returns one of only eight directions (like a video game d-pad.)
        /// However the arguments to this function is a bit odd. SEE PovPosition and GameControllerDigitalPovEventArgs for more info.
        /// </summary>
        public static event GameControllerDigitalPovEventHandler PovDigital
        {
            add { povDigital += value; }
            remove { povDigital -= value; }
        }

        /// <summary>
        /// Called whenever the analog x-axis changes.
        /// </summary>
        public static event GameControllerAxisEventHandler AxisXChanged
        {
            add { axisXChanged += value; }
            remove { axisXChanged -= value; }
        }

        /// <summary>
        /// Called whenever the analog y-axis changes.
        /// </summary>
        public static event GameControllerAxisEventHandler AxisYChanged
        {
            add { axisYChanged += value; }
            remove { axisYChanged -= value; }
        }

        /// <summary>
        /// Called whenever the analog z-axis changes.
        /// </summary>
        public static event GameControllerAxisEventHandler AxisZChanged
        {
            add { axisZChanged += value; }
            remove { axisZChanged -= value; }
        }

        /// <summary>
        /// Called whenever the analog rx-axis changes.
        /// </summary>
        public static event GameControllerAxisEventHandler AxisRXChanged
        {
            add { axisRXChanged += value; }
            remove { axisRXChanged -= value; }
        }

        /// <summary>
        /// Called whenever the analog ry-axis changes.
        /// </summary>
        public static event GameControllerAxisEventHandler AxisRYChanged
        {
            add { axisRYChanged += value; }
            remove { axisRYChanged -= value; }
        }

        /// <summary>
        /// Called whenever the analog rz-axis changes.
        /// </summary>
        public static event GameControllerAxisEventHandler AxisRZChanged
        {
            add { axisRZChanged += value; }
            remove { axisRZChanged -= value; }
        }

        /// <summary>
        /// Called whenever the slider1-axis (on joysticks that have them.)
        /// </summary>
        public static event GameControllerAxisEventHandler AxisSliderAChanged
        {
            add { axisSliderAChanged += value; }
            remove { axisSliderAChanged -= value; }
        }

        /// <summary>
        /// Called whenever the slider2-axis (on joysticks that have them.)
        /// </summary>
        public static event GameControllerAxisEventHandler AxisSliderBChanged
        {
            add { axisSliderBChanged += value; }
            remove { axisSliderBChanged -= value; }
        }

        /// <summary>
        /// Called whenever any button on the game controller is pressed.
        /// </summary>
        public static event GameControllerButtonEventHandler ButtonChanged
        {
            add { buttonChanged += value; }
            remove { buttonChanged -= value; }
        }

        /// <summary>
        /// this event is fired when the current/active joystick has changed
        /// </summary>
        public static event GameControllerChangedHandler GameControllerChanged
        {
            add
            {
                if (gameControllerChanged != null)
                {
                    lock (gameControllerChanged)
                    {
                        gameControllerChanged += value;
                    }
                }
                else
                    gameControllerChanged += value;
            }
            remove
            {
                if (gameControllerChanged != null)
                {
                    lock (gameControllerChanged)
                    {
                        gameControllerChanged -= value;
                    }
                }
            }
        }
        #endregion


        #region PUBLIC
        public static GameController Controller { get; private set; }

        /// <summary>
        /// Checks if there exists a joystick and if so:
        /// - assigns it to Controller
        /// - initializes it.
        /// </summary>
        /// <param name="handle"></param>
        /// <returns>
        /// true if a new joystick has been assigned (after a hot plug)
        /// false if there was no change (after update or after unplug)
        /// </returns>
        public static bool LoadAndVerifyGameController(IntPtr handle)
        {
            GameController oldController = Controller;

            // there was no controller before
            if (Controller == null)
            {
                Controller = new GameController(handle);
                if (!InitGameController())
                    Controller = null; // no controller found
            }

            // the controller has not changed (update or unplug)
            if (Controller == oldController)
                return false;
            else
            {
                // controller got plugged in
                if (gameControllerChanged != null) gameControllerChanged(Controller);
                return true; 
            }
        }

        /// <summary>
        /// Checks if the joystick is still there, and if not, unassigns it.
        /// </summary>
        /// <returns>
        /// true if a if the joystick has become invalid (i.e. after unplug)
        /// false if there was no change (after update, or after hot plug, or if no change at all)
        /// </returns>
        public static bool UpdateCurrentControllerEvents()
        {
            // if the previous controller was null, no exceptions were thrown below, since the old controller still pointed to null
            GameController oldController = Controller;
            if (Controller != null)    
                Controller = UpdateEvents();

            // the current controller is null, but the old one wasn't
            if (Controller == null && oldController != null)
            {
                if (gameControllerChanged != null) gameControllerChanged(null);
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Polls the joystick for events and invokes the appropriate delegates
        /// </summary>
        /// <returns></returns>
        private static GameController UpdateEvents()
        {
            // If null, then the device likely disconnected.
            if (Controller == null || Controller.joystick == null)
                return null;

            // Get the current state of the joystick
            JoystickState state, formerState;
            try
            {
                state = Controller.joystick.CurrentJoystickState;
                formerState = Controller.controllerState;
                Controller.controllerState = state;
            }
            catch (Exception)
            {
                Controller.joystick.Dispose();
                return null;
            }

            // invoke events
            InvokeAxisEvents(state, formerState);
            InvokeSliderEvents(state, formerState);
            InvokePovEvents(state, formerState);
            InvokeButtonEvents(state, formerState);

            // pop any queued events
            PopQueuedLocalEvents();
            return Controller;
        }


        static List<GameControllerAnalogEventArgs> queuedEvents = new List<GameControllerAnalogEventArgs>();

        /// <summary>
        /// Queues a local event, so that it can be invoked once KO is in non-fullscreen mode.
        /// </summary>
        /// <param name="eventArgs"></param>
        public static void QueueLocalEvent(GameControllerAnalogEventArgs eventArgs)
        {
            for (int i = 0; i < queuedEvents.Count; ++i)
            {
                GameControllerAnalogEventArgs item = queuedEvents[i];
                if (item.Axis.Equals(eventArgs.Axis))
                {
                    // update it
                    queuedEvents[i] = eventArgs;
                    return;
                }
            }
            queuedEvents.Add(eventArgs);
        }

        public static void RemoveQueuedLocalEvent(GameControllerAnalogEventArgs eventArgs)
        {
            for (int i = 0; i < queuedEvents.Count; ++i)
            {
                GameControllerAnalogEventArgs item = queuedEvents[i];
                if (item.Axis.Equals(eventArgs.Axis))
                {
                    queuedEvents.RemoveAt(i);
                    return;
                }
            }
        }

        #endregion

        private static void PopQueuedLocalEvents()
        {
            GameControllerAnalogEventArgs[] toFire = queuedEvents.ToArray();
            queuedEvents.Clear();

            foreach (GameControllerAnalogEventArgs args in toFire)
            {
                // handle axis
                if (args.Axis.Equals("Rx"))
                    ProtectedInvoke(axisRXChanged, args);

                if (args.Axis.Equals("X"))
                    ProtectedInvoke(axisXChanged, args);
            }
        }

        private DateTime lastGameControllerEvent = DateTime.Now;

        #region BOUNCERS
        /// <summary>
        /// Invokes axis events.
        /// </summary>
        /// <param name="state"></param>
        /// <param name="formerState"></param>
        private static void InvokeAxisEvents(JoystickState state, JoystickState formerState)
        {
            if (formerState.X != state.X)
            {
                // log last time input was detected
                if (Controller != null) Controller.IdleTime = 0;
                ProtectedInvoke(axisXChanged, new GameControllerAnalogEventArgs("X", state.X));
            }

            if (formerState.Y != state.Y)
            {
                // log last time input was detected
                if (Controller != null) Controller.IdleTime = 0;
                ProtectedInvoke(axisYChanged, new GameControllerAnalogEventArgs("Y", state.Y));
            }

            if (formerState.Z != state.Z)
            {
                // log last time input was detected
                if (Controller != null) Controller.IdleTime = 0;
                ProtectedInvoke(axisZChanged, new GameControllerAnalogEventArgs("Z", state.Z));
            }

            if (formerState.Rx != state.Rx)
            {
                // log last time input was detected
                if (Controller != null) Controller.IdleTime = 0;
                ProtectedInvoke(axisRXChanged, new GameControllerAnalogEventArgs("Rx", state.Rx));
            }

            if (formerState.Ry != state.Ry)
            {
                // log last time input was detected
                if (Controller != null) Controller.IdleTime = 0;
                ProtectedInvoke(axisRYChanged, new GameControllerAnalogEventArgs("Ry", state.Ry));
            }

            if (formerState.Rz != state.Rz)
            {
                // log last time input was detected
                if (Controller != null) Controller.IdleTime = 0;
                ProtectedInvoke(axisRZChanged, new GameControllerAnalogEventArgs("Rz", state.Rz));
            }
        }

        /// <summary>
        /// Called when any of the slider events happen.
        /// </summary>
        /// <param name="state"></param>
        /// <param name="formerState"></param>
        private static void InvokeSliderEvents(JoystickState state, JoystickState formerState)
        {
            int[] sliders = state.GetSlider();
            int[] formerSliders = formerState.GetSlider();

            if (sliders == null)
                return;

            if (formerSliders[0] != sliders[0])
            {
                // log last time input was detected
                if (Controller != null) Controller.IdleTime = 0;
                ProtectedInvoke(axisSliderAChanged, new GameControllerAnalogEventArgs("SliderA", sliders[0]));
            }

            if (formerSliders[1] != sliders[1])
            {
                // log last time input was detected
                if (Controller != null) Controller.IdleTime = 0;
                ProtectedInvoke(axisSliderBChanged, new GameControllerAnalogEventArgs("SliderB", sliders[1]));
            }
        }

        /// <summary>
        /// Called when POV (point of view) events happen.
        /// </summary>
        /// <param name="state"></param>
        /// <param name="formerState"></param>
        private static void InvokePovEvents(JoystickState state, JoystickState formerState)
        {
            int[] povs = state.GetPointOfView();
            int[] formerPovs = formerState.GetPointOfView();

            if (povs != null)
            {
                for (int i = 0; i < povs.Length; i++)
                {
                    if (formerPovs[i] != povs[i])
                    {
                        // log last time input was detected
                        if (Controller != null)
                            Controller.IdleTime = 0;

                        Logger.WriteToLog("default.log", "PovButtonStateChange: " + i + ", " + povs[i]);
                        ProtectedInvoke(povChanged, new GameControllerPovEventArgs(i, povs[i]));
                    }
                }
            }
        }


        /// <summary>
        /// Called when the GameController buttons events happen (i.e. a button is pressed or released) 
        /// </summary>
        /// <param name="state"></param>
        /// <param name="formerState"></param>
        private static void InvokeButtonEvents(JoystickState state, JoystickState formerState)
        {
            byte[] buttons = state.GetButtons();

            for (int bit = 0; bit < buttons.Length; bit++)
            {
                bool prev = (formerState.GetButtons()[bit] != 0);
                bool curr = (buttons[bit] != 0);

                if (prev != curr)
                {
                    // log last time input was detected
                    if (Controller != null) Controller.IdleTime = 0;
                    ProtectedInvoke(buttonChanged, new GameControllerButtonEventArgs(bit, curr));
                }
            }
        }
        #endregion

        /// <summary>
        /// Very basic support for handling POV events.
        /// So that you can be lazy and just get Up/Down/etc. commands from the GameController.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private static void SimulatedPovUpDown(object sender, GameControllerPovEventArgs args)
        {
            if (args.PadID >= 24)
                throw new Exception("PadID out of range");
            
            PovPosition PreviousPosition = previousPosition[args.PadID];
            PovPosition NewPosition = (PovPosition)args.Value;
            previousPosition[args.PadID] = NewPosition;

            if ((PreviousPosition == NewPosition) || (povDigital == null))
                return;

            //The previous position should be assigned a Released = true event 
            if (PreviousPosition != PovPosition.Center)
                povDigital(sender, new GameControllerDigitalPovEventArgs(true, PreviousPosition, args));

            //The most recent position should have a corresponding Released = false event
            if (NewPosition != PovPosition.Center)
                povDigital(sender, new GameControllerDigitalPovEventArgs(false, NewPosition, PreviousPosition, args));
        }

        /// <summary>
        /// Invokes the delegate, then logs and outputs any exceptions it might throw 
        /// to the log and if an exception is thrown, to the screen.
        /// </summary>
        /// <param name="handler"></param>
        /// <param name="args"></param>
        private static void ProtectedInvoke(System.Delegate handler, EventArgs args)
        {
            if (handler == null)
                return;

            Delegate[] invocationList = handler.GetInvocationList();

            if (invocationList == null)
                return;

            foreach (Delegate individualHandler in invocationList)
                try
                {
                    individualHandler.Method.Invoke(individualHandler.Target, new object[] { Controller, args });
                }
                catch (TargetInvocationException t)
                {
                    if (t.InnerException is LuaException)
                        LuaNetStudio.LuaExceptionHandler(t.InnerException as LuaException);
                    else
                        throw t.InnerException;
                }
        }

        #region PRIVATE
        private GameController(IntPtr window_handle)
        {
            joystick = null;
            hWnd = window_handle;
        }

        /// <summary>
        /// Initializes the First DirectInput joystick found.
        /// This also tries to enable exclusive use of the joystick, and returns a status.
        /// </summary>
        /// <returns></returns>
        private static bool InitGameController()
        {
            foreach (DeviceInstance deviceInstance in Manager.GetDevices(DeviceClass.GameControl, EnumDevicesFlags.AttachedOnly))
            {
                Controller.joystick = new Microsoft.DirectX.DirectInput.Device(deviceInstance.InstanceGuid);
                break;
            }

            if (Controller.joystick == null)
                return false;

            foreach (DeviceObjectInstance doi in Controller.joystick.Objects)
            {
                if ((doi.ObjectId & (int)DeviceObjectTypeFlags.Axis) != 0)
                    Controller.joystick.Properties.SetRange(ParameterHow.ById, doi.ObjectId, new InputRange(-5000, +5000));
            }

            Controller.joystick.Properties.AxisModeAbsolute = true;
            Controller.joystick.SetCooperativeLevel(Controller.hWnd, CooperativeLevelFlags.NonExclusive | CooperativeLevelFlags.Background);
            Controller.joystick.Acquire();
            Controller.controllerState = Controller.joystick.CurrentJoystickState;

            for (int i = 0; i < Controller.PointOfViewCount; i++)
                previousPosition[i] = (PovPosition)Controller.PointOfView[i];
            return true;
        }

        /// <summary>
        /// Number of point of view hats that can be queried on this device.
        /// Not sure that this value is accurate.
        /// </summary>
        public int PointOfViewCount
        {
            get
            {
                return (joystick == null) ? -1 : joystick.Caps.NumberPointOfViews;
            }
        }

        /// <summary>
        /// Number of milliseconds since last game controller event
        /// </summary>
        public int IdleTime
        {
            get
            {
                return Convert.ToInt32((DateTime.Now - this.lastGameControllerEvent).TotalMilliseconds);
            }
            private set
            {
                this.lastGameControllerEvent = DateTime.Now;
            }
        }

        /// <summary>
        /// Number of Axis that can be detected on this joystick.
        /// </summary>
        public int AxisCount
        {
            get
            {
                return (joystick == null) ? -1 : joystick.Caps.NumberAxes;
            }
        }

        /// <summary>
        /// Number of buttons on the controller.
        /// </summary>
        public int ButtonCount
        {
            get
            {
                return (joystick == null) ? -1 : joystick.Caps.NumberButtons;
            }
        }

        /// <summary>
        /// Range of values that the axis' can take on.
        /// </summary>
        public InputRange Range
        {
            get
            {
                return joystick.Properties.GetRange(ParameterHow.ById, joystick.Objects.Cast<DeviceObjectInstance>().First(doi => (doi.ObjectId & (int)DeviceObjectTypeFlags.Axis) != 0).ObjectId);
            }
        }

        /// <summary>
        /// Returns an array of the pov hats (it's not clear to me how to get the pad ID)
        /// </summary>
        public int[] PointOfView
        {
            get
            {
                return joystick.CurrentJoystickState.GetPointOfView();
            }
        }

        // joy stick - movement
        public int AxisX
        {
            get
            {
                return joystick.CurrentJoystickState.X;
            }
        }

        public int AxisY
        {
            get
            {
                return joystick.CurrentJoystickState.Y;
            }
        }

        public int AxisZ
        {
            get
            {
                return joystick.CurrentJoystickState.Z;
            }
        }

        public int AxisRX
        {
            get
            {
                return joystick.CurrentJoystickState.Rx;
            }
        }

        public int AxisRY
        {
            get
            {
                return joystick.CurrentJoystickState.Ry;
            }
        }

        public int AxisRZ
        {
            get
            {
                return joystick.CurrentJoystickState.Rz;
            }
        }

        public int SliderA
        {
            get
            {
                JoystickState state = joystick.CurrentJoystickState;
                int[] sliders = state.GetSlider();
                return sliders[0];
            }
        }

        public int SliderB
        {
            get
            {
                JoystickState state = joystick.CurrentJoystickState;
                int[] sliders = state.GetSlider();
                return sliders[1];
            }
        }

        public bool[] Buttons
        {
            get
            {
                if (joystick == null)
                    return null;

                JoystickState state = joystick.CurrentJoystickState;
                byte[] buttons = state.GetButtons();

                bool[] ret = new bool[buttons.Length];

                for (int i = 0; i < ret.Length; i++)
                    ret[i] = buttons[i] != 0;

                return ret;
            }
        }

        public bool IsPressed(int index)
        {
            return Buttons[index];
        }
        #endregion
    }
}
