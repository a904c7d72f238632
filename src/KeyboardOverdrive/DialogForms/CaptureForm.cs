/*
 * Captures one input from the user (a key, a mouse button, a game controller button, a POV
 * direction or an analog axis deflection) and closes as soon as one arrives. The constructor
 * subscribes handlers to the static HookManager and GameController events according to its three
 * flags, and switches macros off. The FormClosed handler detaches those handlers and switches
 * macros back on. Each handler that accepts an input writes the result properties, with InputType
 * saying which of them apply, and then closes the form. Callers read the properties after the form
 * has closed, and InputType None means nothing was captured.
 */
using System;
using System.Windows.Forms;
using KeyboardOverdrive.Monitor;
using KeyboardOverdrive.Forms;
using KeyboardOverdrive.Macros;
using KeyboardOverdrive.Common.LuaAPI;

namespace KeyboardOverdrive.DialogForms
{
    public class CaptureForm : Form
    {
        #region Designer Fields
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;

        #endregion Designer Fields

        #region Constructor and dispose
        /// <summary>
        /// The flags pick which event sources are listened to. allowDigital covers keys and mouse
        /// buttons; without it only Escape is heard, to cancel. allowControllerEvents covers
        /// controller buttons and POV. allowAnalog adds the eight axes, but only together with
        /// allowControllerEvents.
        /// </summary>
        public CaptureForm(bool allowControllerEvents, bool allowAnalog,bool allowDigital)
        {
            this.InitializeComponent();
            // Macros stay off while the form listens, so a pressed key is captured rather than
            // also triggering a macro; CaptureForm_FormClosed sets this back to false.
            MacroManager.DisableAllMacros = true;
                       
            // These are the values returned if the form closes without a capture.
            this.InputType = CaptureInputType.None;
            this.PovValue =PovPosition.Center;
            this.PovPadId = 0;

            if (allowDigital)
            {
                HookManager.KeyDown += new System.Windows.Forms.KeyEventHandler(HookManager_KeyDown);
                HookManager.MouseDown += new MouseEventHandler(HookManager_MouseDown);    
            }
            else
            {
                HookManager.KeyDown += new System.Windows.Forms.KeyEventHandler(HookManager_KeyDown_EscapeOnly);    
            }
            if (allowControllerEvents)
            {
                GameController.ButtonChanged +=new GameControllerButtonEventHandler(GameController_ButtonChanged);
                GameController.PovChanged +=new GameControllerPovEventHandler(GameController_PovChanged);

                if (allowAnalog)
                {
                    GameController.AxisRXChanged += new GameControllerAxisEventHandler(GameController_AxisRXChanged);
                    GameController.AxisRYChanged += new GameControllerAxisEventHandler(GameController_AxisRYChanged);
                    GameController.AxisRZChanged += new GameControllerAxisEventHandler(GameController_AxisRZChanged);
                    GameController.AxisSliderAChanged += new GameControllerAxisEventHandler(GameController_AxisSliderAChanged);
                    GameController.AxisSliderBChanged += new GameControllerAxisEventHandler(GameController_AxisSliderBChanged);
                    GameController.AxisXChanged += new GameControllerAxisEventHandler(GameController_AxisXChanged);
                    GameController.AxisYChanged += new GameControllerAxisEventHandler(GameController_AxisYChanged);
                    GameController.AxisZChanged += new GameControllerAxisEventHandler(GameController_AxisZChanged);
                }
            }
            // With neither digital nor controller input allowed, no handler can capture anything,
            // so the form reports an error and closes from its Load event instead.
            if (!allowControllerEvents && !allowDigital)
            {
                this.Load += new EventHandler(CaptureForm_Load);
            }
        }

        /// <summary>
        /// Hides the form first so only the message box is seen, then closes with InputType None.
        /// </summary>
        void  CaptureForm_Load(object sender, EventArgs e)
        {
            this.Visible = false;
            MessageBox.Show(ApplicationForm.Singleton, "You can not use capture input for mouse moves, which is the only available input for this field (using the current settings).", "Capture Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            this.InputType = CaptureInputType.None;
            this.Close();
        }

        /// <summary>
        /// Wired to FormClosed in InitializeComponent. It removes every handler any constructor
        /// path could have added, so the static events stop calling into this closed form. Removing
        /// with a new delegate matches the added one because delegates compare equal by target and
        /// method.
        /// </summary>
        void CaptureForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            this.Load -= new EventHandler(CaptureForm_Load);
            HookManager.KeyDown -= new KeyEventHandler(HookManager_KeyDown_EscapeOnly);
            HookManager.KeyDown -= new KeyEventHandler(HookManager_KeyDown);
            HookManager.MouseDown -= new MouseEventHandler(HookManager_MouseDown);

            GameController.ButtonChanged -= new GameControllerButtonEventHandler(GameController_ButtonChanged);
            GameController.PovChanged -= new GameControllerPovEventHandler(GameController_PovChanged);
            GameController.AxisRXChanged -= new GameControllerAxisEventHandler(GameController_AxisRXChanged);
            GameController.AxisRYChanged -= new GameControllerAxisEventHandler(GameController_AxisRYChanged);
            GameController.AxisRZChanged -= new GameControllerAxisEventHandler(GameController_AxisRZChanged);
            GameController.AxisSliderAChanged -= new GameControllerAxisEventHandler(GameController_AxisSliderAChanged);
            GameController.AxisSliderBChanged -= new GameControllerAxisEventHandler(GameController_AxisSliderBChanged);
            GameController.AxisXChanged -= new GameControllerAxisEventHandler(GameController_AxisXChanged);
            GameController.AxisYChanged -= new GameControllerAxisEventHandler(GameController_AxisYChanged);
            GameController.AxisZChanged -= new GameControllerAxisEventHandler(GameController_AxisZChanged);

            // Restores the macro handling that the constructor switched off.
            MacroManager.DisableAllMacros = false;
        }
        #endregion Constructor and dispose

        #region Controller Event Handlers
        /// <summary>
        /// The Center position is ignored so that the hat returning to rest does not count. The
        /// first non-center direction is stored together with the pad it came from.
        /// </summary>
        void GameController_PovChanged(object sender, GameControllerPovEventArgs args)
        {
            if ((PovPosition)args.Value != PovPosition.Center)
            {
                this.InputType = CaptureInputType.ControllerPov;
                this.PovPadId = args.PadID;
                this.PovValue = (PovPosition)args.Value;
                this.Close();
            }
        }

        /// <summary>
        /// Values from -2499 to 2499 are ignored, so a small movement near rest is not captured.
        /// For example, 1800 does nothing, while -3000 closes the form with AxisName "Z" and
        /// IsReversedAnalog false. The other axis handlers work the same way with their own axis
        /// names.
        /// </summary>
        void GameController_AxisZChanged(object sender, GameControllerAnalogEventArgs args)
        {
            if(args.Value >=2500 || args.Value<=-2500)
            {
                this.SetAnalog(args.Value >= 0, "Z");
            }
        }

        void GameController_AxisYChanged(object sender, GameControllerAnalogEventArgs args)
        {
            if (args.Value >= 2500 || args.Value <= -2500)
            {
                this.SetAnalog(args.Value >= 0, "Y");
            }
        }

        void GameController_AxisXChanged(object sender, GameControllerAnalogEventArgs args)
        {
            if (args.Value >= 2500 || args.Value <= -2500)
            {
                this.SetAnalog(args.Value >= 0, "X");
            }
        }

        void GameController_AxisSliderBChanged(object sender, GameControllerAnalogEventArgs args)
        {
            if (args.Value >= 2500 || args.Value <= -2500)
            {
                this.SetAnalog(args.Value >= 0, "SliderB");
            }
        }

        void GameController_AxisSliderAChanged(object sender, GameControllerAnalogEventArgs args)
        {
            if (args.Value >= 2500 || args.Value <= -2500)
            {
                this.SetAnalog(args.Value >= 0, "SliderA");
            }
        }

        void GameController_AxisRZChanged(object sender, GameControllerAnalogEventArgs args)
        {
            if (args.Value >= 2500 || args.Value <= -2500)
            {
                this.SetAnalog(args.Value >= 0, "RZ");
            }
        }  

        void GameController_AxisRYChanged(object sender, GameControllerAnalogEventArgs args)
        {
            if (args.Value >= 2500 || args.Value <= -2500)
            {
                this.SetAnalog(args.Value >= 0, "RY");
            }
        }

        void GameController_AxisRXChanged(object sender, GameControllerAnalogEventArgs args)
        {
            if (args.Value >= 2500 || args.Value <= -2500)
            {
                this.SetAnalog(args.Value >= 0, "RX");
            }
        }

        /// <summary>
        /// Shared by all eight axis handlers. isReversed arrives as true when the value that
        /// crossed the limit was positive, for example 2600.
        /// </summary>
        private void SetAnalog(bool isReversed, string axisName)
        {
            this.InputType = CaptureInputType.ControllerAnalog;
            this.IsReversedAnalog = isReversed;
            this.AxisName = axisName;
            this.Close();
        }

        /// <summary>
        /// Only a press is captured; the release event is ignored.
        /// </summary>
        void GameController_ButtonChanged(object sender, GameControllerButtonEventArgs args)
        {
            if (args.IsPressed)
            {
                this.InputType = CaptureInputType.ControllButton;
                this.ControllerButtonIndex = args.ButtonID;
                this.Close();
            }
        }


        #endregion Controller Event Handlers

        #region Hook manager event handlers
        /// <summary>
        /// Records the button, and in Key the modifier keys held at the moment of the click, then
        /// marks the hooked event as handled. The cast needs the hook to raise MouseEventExtArgs.
        /// </summary>
        private void HookManager_MouseDown(object sender, MouseEventArgs e)
        {
            MouseEventExtArgs mouse = (MouseEventExtArgs)e;
            this.InputType = CaptureInputType.MouseButton;
            this.MouseButton = e.Button;
            this.Key = Control.ModifierKeys;
            this.Close();
            mouse.Handled = true;
        }

        /// <summary>
        /// Used when digital capture is off. Only a bare Escape, with no modifiers held, is acted
        /// on, and it closes the form with nothing captured.
        /// </summary>
        void HookManager_KeyDown_EscapeOnly(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape && e.Modifiers == Keys.None)
            {
                this.InputType = CaptureInputType.None;
                this.Close();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Modifier and lock keys pressed on their own are skipped. So holding Ctrl and pressing A
        /// waits for the A and stores Keys.A | Keys.Control. Escape gets no special case here and
        /// is captured like any other key.
        /// </summary>
        void HookManager_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.LMenu
                && e.KeyCode != Keys.RMenu
                && e.KeyCode != Keys.LControlKey
                && e.KeyCode != Keys.RControlKey
                && e.KeyCode != Keys.LShiftKey
                && e.KeyCode != Keys.RShiftKey
                && e.KeyCode != Keys.Capital
                && e.KeyCode != Keys.NumLock
                && e.KeyCode !=Keys.Scroll
                && e.KeyCode !=Keys.Capital
                )
            {
                this.InputType = CaptureInputType.Keyboard;
                this.Key = e.KeyCode | e.Modifiers;
                this.Close();
                e.Handled = true;
            }
        }
        #endregion Hook manager event handlers

        #region Readonly properties
        /// <summary>
        /// The kind of input captured. Only the properties for that kind are set; the others keep
        /// their defaults.
        /// </summary>
        public CaptureInputType InputType { get; private set; }
        public MouseButtons MouseButton { get; private set; }
        /// <summary>
        /// Holds the key plus modifiers for Keyboard, and only the held modifiers for MouseButton.
        /// </summary>
        public Keys Key { get; private set; }
        public int ControllerButtonIndex { get; private set; }
        /// <summary>
        /// Set only for ControllerAnalog; true when the axis moved to the positive side.
        /// </summary>
        public bool IsReversedAnalog {get; private set;}
        public string AxisName  { get; private set; }
        /// <summary>
        /// Set only for ControllerPov, together with PovValue.
        /// </summary>
        public int PovPadId { get; private set; }
        public PovPosition PovValue { get; private set; }
        #endregion Readonly properties

        #region Designer Stuff
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Besides building the two labels, this wires FormClosed to CaptureForm_FormClosed, which
        /// the handler cleanup and the macro restore rely on.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(365, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Please press the key or button you would like entered into the selected field.";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 23);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(346, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "For analog controls, displace the control\'s axis to the top or left direction.";
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(368, 49);
            this.ControlBox = false;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CaptureForm";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.CaptureForm_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion Designer Stuff
    }
}
