/*
 * When the hotkey fires, in any program, this reads the cursor position and the foreground
 * window's rectangle. It turns the cursor into pixel offsets and fractions of that window, then
 * logs the result and copies it to the clipboard as text. Setting Enabled also sets the base
 * class's KeyboardEventsEnabled to the same value.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using KeyboardOverdrive.Classes;
using KeyboardOverdrive.Controls;
using System.Drawing;

namespace KeyboardOverdrive.Macros
{
    public class MouseCaptureMacro : HotKeyMacro
    {
        private bool isEnabled;

        public override string Scope
        {
            get
            {
                return "<All Programs>";
            }
        }

        public MouseCaptureMacro(Keys hotKey, Keys modifiers)
            : base(hotKey, modifiers)
        {
            
        }

        /// <summary>
        /// True if the Macro should be enabled.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                return isEnabled;
            }
            set
            {
                isEnabled = value;
                this.KeyboardEventsEnabled = value;
            }
        }

        /// <summary>
        /// The hotkey override does nothing itself and passes all the work to MouseCapture.
        /// </summary>
        protected override void OnHotKey()
        {
            MouseCapture();
        }

        private void MouseCapture()
        {
            int mouseXRelativeToWindow, mouseYRelativeToWindow;
            double mouseXPercent, mouseYPercent;

            Rectangle windowRectangle = Win32.GetWindowRectangle(Win32.GetForegroundWindow());

            Point cursorPosition = Win32.GetCursorPos();

            // Offsets are screen pixels from the window's top-left corner. For example, a window
            // at X=100 with width 400 and the cursor at X=300 gives 200, and below 200/400 = 0.5.
            mouseXRelativeToWindow = cursorPosition.X - windowRectangle.X;
            mouseYRelativeToWindow = cursorPosition.Y - windowRectangle.Y;

            mouseXPercent = (double)mouseXRelativeToWindow / (double)windowRectangle.Width;
            mouseYPercent = (double)mouseYRelativeToWindow / (double)windowRectangle.Height;

            // A negative offset means the cursor is left of or above the window, and a fraction
            // over 1 means it is right of or below it. A zero width or height gives infinity or
            // NaN, and both fail the <= 1 test, so that capture is rejected.
            bool validCoordinates = mouseXRelativeToWindow >= 0 &&
                                   mouseYRelativeToWindow >= 0 &&
                                   mouseXPercent <= 1 &&
                                   mouseYPercent <= 1;


            if (validCoordinates)
            {
                // The text has the form "x, y: xFraction, yFraction", for example "200, 50: 0.5,
                // 0.25".
                String toClipboard = mouseXRelativeToWindow + ", " + mouseYRelativeToWindow + ": " + mouseXPercent + ", " + mouseYPercent;
                Logger.WriteToLog("default.log", "MouseCapture: " + toClipboard);
                Clipboard.SetText(toClipboard);
            }
            else
                Logger.WriteToLog("default.log", "MouseCapture: Tryed to capture mouse postion but didn't get valid coordinates!");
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
    }
}
