using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using KeyboardOverdrive.Controls;

namespace KeyboardOverdrive.Forms
{
    /// <summary>
    /// Timer Form: Provides a form for periodic event timers. Without this form, a global timer would have been necessary.
    /// </summary>
    public class TimerForm : Form
    {
        /// <summary>
        /// TimerForm Singleton
        /// </summary>
        public static TimerForm timerForm = new TimerForm();
        /// <summary>
        /// Queued callback queue
        /// </summary>
        private static List<QueueEntry> queue = new List<QueueEntry>();

        private IContainer components;
        private Timer timerSendCallbacks;

        /// <summary>
        /// Constructor.  Called by the Singleton instantiator.
        /// </summary>
        private TimerForm()
        {
            InitializeComponent();
            Hide();
        }

        /// <summary>
        /// Check timer tick.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timerSendCallbacks_Tick(object sender, EventArgs e)
        {
            DateTime now = DateTime.Now;
            bool doAgain = true;
            while (doAgain)
            {
                doAgain = false;
                foreach (QueueEntry entry in queue)
                {
                    if(entry.ExpireTime.CompareTo(now) <= 0)
                    {
                        //  remove the entry before calling the delegate.
                        //  the delegate can call the QueueCallback again.
                        queue.Remove(entry);
                        try
                        {
                            entry.CallbackMethod();
                        }
                        catch (Exception exc)
                        {
                            Logger.WriteToLog("default.log", exc.Message + Environment.NewLine + exc.StackTrace);
                        }
                        //  sending the callback may cause another entry to expire so we need to do the loop through the entries again.
                        doAgain = true;
                        break; //  we need to exit this for-loop because the entries collection has been modified 
                    }
                }
            }
        }

        /// <summary>
        /// Returns a queued callback entry matching the callback method
        /// </summary>
        /// <param name="callback"></param>
        /// <returns></returns>
        public static QueueEntry GetQueuedCallback(DelayExpiredCallback callback)
        {
            foreach (QueueEntry entry in queue)
            {
                if (entry.CallbackMethod.Equals(callback))
                {
                    return entry;
                }
            }
            return null;
        }

        /// <summary>
        /// Queues a callback method with a delay (in milliseconds)
        /// </summary>
        /// <param name="intervalMilliSeconds"></param>
        /// <param name="callback"></param>
        public static void QueueCallback(int intervalMilliSeconds, DelayExpiredCallback callback)
        {
            QueueEntry entry = new QueueEntry(intervalMilliSeconds, DateTime.Now.AddMilliseconds(intervalMilliSeconds), callback);

            queue.Add(entry);
        }

        /// <summary>
        /// Cancels a callback that has been set by QueueCallback by removing it or all instances of it from the queue.
        /// </summary>
        /// <param name="callback"></param>
        public static void CancelQueueCallback(DelayExpiredCallback callback)
        {
            bool doAgain;
            do
            {
                doAgain = false;
                foreach (QueueEntry entry in queue)
                {
                    if (entry.CallbackMethod.Equals(callback))
                    {
                        queue.Remove(entry);
                        doAgain = true;
                        break; //  we need to exit this for-loop because the entries collection has been modified
                    }
                }
            } while (doAgain);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this.timerSendCallbacks = new Timer(this.components);
            this.SuspendLayout();
            // 
            // timerSendCallbacks
            // 
            this.timerSendCallbacks.Enabled = true;
            this.timerSendCallbacks.Interval = 25;
            this.timerSendCallbacks.Tick += new EventHandler(this.timerSendCallbacks_Tick);
            // 
            // TimerForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(104, 19);
            this.ControlBox = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TimerForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.Text = "TimerForm";
            this.WindowState = FormWindowState.Minimized;
            this.ResumeLayout(false);
        }
    }

    /// <summary>
    /// Defines an entry in the timer queue
    /// </summary>
    public class QueueEntry
    {
        public DateTime ExpireTime { get; private set; }
        public int Interval { get; private set; }
        public DelayExpiredCallback CallbackMethod { get; private set; }

        public QueueEntry(int interval, DateTime expireTime, DelayExpiredCallback callback)
        {
            Interval = interval;
            ExpireTime = expireTime;
            CallbackMethod = callback;
        }
    }
}
