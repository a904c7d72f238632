/*
 * Exposes a DirectInput game controller to scripts as capability counts, axis, slider and
 * point-of-view readings, button states and an idle timer. The count properties, Buttons and
 * IsPressed check for a missing device and return -1, null or false, while the axis, slider and
 * point-of-view readings assume a device was given. Each reading fetches CurrentJoystickState on
 * its own.
 */
using System;
using Microsoft.DirectX;
using Microsoft.DirectX.DirectInput;

namespace KeyboardOverdrive.Source.Lua_API {
    /// <summary>
    /// Controller model for path scripts
    /// </summary>
    public class ControllerModel {

        /// <summary>
        /// DI game controller object
        /// </summary>
        private Device joystick;
        /// <summary>
        /// Last time we saw a controller event
        /// </summary>
        private DateTime lastGameControllerEvent = DateTime.Now;

        /// <summary>
        /// joystick may be null; the idle timer starts at construction, when
        /// lastGameControllerEvent is initialised.
        /// </summary>
        public ControllerModel(Device joystick) {
            this.joystick = joystick;
        }

        public int PointOfViewCount {
            get {
                if(joystick == null) {
                    // -1 marks a missing device, distinct from a real count of zero.
                    return -1;
                }
                return joystick.Caps.NumberPointOfViews;
            }
        }

        /// <summary>
        /// Controller idle time
        /// </summary>
        public int IdleTime {
            get {
                // Milliseconds since lastGameControllerEvent, rounded to an int: 2.5 seconds after
                // construction this returns 2500.
                return Convert.ToInt32((DateTime.Now - lastGameControllerEvent).TotalMilliseconds);
            }
            // The assigned value is ignored; any assignment just stamps the current time.
            private set {
                lastGameControllerEvent = DateTime.Now;
            }
        }

        /// <summary>
        /// Returns controller axis count
        /// </summary>
        public int AxisCount {
            get {
                if(joystick == null) {
                    return -1;
                }
                return joystick.Caps.NumberAxes;
            }
        }

        /// <summary>
        /// Returns controller button count
        /// </summary>
        public int ButtonCount {
            get {
                if(joystick == null) {
                    return -1;
                }
                return joystick.Caps.NumberButtons;
            }
        }

        public int[] PointOfView {
            get {
                return joystick.CurrentJoystickState.GetPointOfView();
            }
        }

        /// <summary>
        /// X axis
        /// </summary>
        public int AxisX {
            get {
                return joystick.CurrentJoystickState.X;
            }
        }

        /// <summary>
        /// Y axis
        /// </summary>
        public int AxisY {
            get {
                return joystick.CurrentJoystickState.Y;
            }
        }

        /// <summary>
        /// Z axis
        /// </summary>
        public int AxisZ {
            get {
                return joystick.CurrentJoystickState.Z;
            }
        }

        /// <summary>
        /// X rotation
        /// </summary>
        public int AxisRX {
            get {
                return joystick.CurrentJoystickState.Rx;
            }
        }

        /// <summary>
        /// Y rotation
        /// </summary>
        public int AxisRY {
            get {
                return joystick.CurrentJoystickState.Ry;
            }
        }

        /// <summary>
        /// Z rotation
        /// </summary>
        public int AxisRZ {
            get {
                return joystick.CurrentJoystickState.Rz;
            }
        }

        /// <summary>
        /// Slider A
        /// </summary>
        public int SliderA {
            get {
                JoystickState state = joystick.CurrentJoystickState;
                int[] slider = state.GetSlider();
                // First entry of GetSlider; SliderB takes the second.
                return slider[0];
            }
        }

        /// <summary>
        /// Slider B
        /// </summary>
        public int SliderB {
            get {
                JoystickState state = joystick.CurrentJoystickState;
                int[] slider = state.GetSlider();
                return slider[1];
            }
        }

        public bool[] Buttons {
            get {
                if(joystick == null) {
                    return null;
                }
                JoystickState state = joystick.CurrentJoystickState;
                byte[] tmp = state.GetButtons();
                // One bool per byte, sized from what GetButtons returns rather than from
                // ButtonCount.
                bool[] ret = new bool[tmp.Length];
                for(int x = 0; x < ret.Length; x++) {
                    // Any nonzero byte counts as pressed: bytes {0, 128} become {false, true}.
                    ret[x] = !(tmp[x] == 0);
                }
                return ret;
            }
        }

        public bool IsPressed(int index) {
            // The && keeps Buttons from being read when there is no device; an index outside the
            // button array throws IndexOutOfRangeException.
            return joystick != null && Buttons[index];
        }
    }
}
