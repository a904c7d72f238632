/*
 * Runs a Lua function, looked up by name, after a delay and can repeat it. It does this by
 * queueing this instance's Callback on TimerForm. It reads the queue entry back to learn whether
 * the timer is running and how far along it is. When the timer is stopped, the elapsed time is
 * kept in stoppedElapsed, so a later Start resumes with only the remaining time.
 */
using System;
using KeyboardOverdrive.Common;
using KeyboardOverdrive.Forms;
using LuaInterface;

namespace KeyboardOverdrive.Common.LuaAPI
{
    public class LuaTimer
    {
        public int Interval { get; set; }
        public bool IsRepeating { get; set; }

        private Lua lua;
        private string callback;

        /// <summary>
        /// Set by Stop and cleared just before the Lua function runs, so a Stop made from inside
        /// that function keeps a repeating timer from queueing itself again.
        /// </summary>
        private bool stopWasCalled;
        private int stoppedElapsed;

        public bool IsStarted
        {
            get 
            {
                return TimerForm.GetQueuedCallback(new DelayExpiredCallback(Callback)) != null;
            }
        }

        public int Elapsed
        {
            get
            {
                QueueEntry entry = TimerForm.GetQueuedCallback(new DelayExpiredCallback(Callback));
                if (entry == null)
                    return stoppedElapsed;

                return GetElapsedTime(entry.ExpireTime);
            }
        }

        /// <summary>
        /// Converts the expiry time into time already spent: an Interval of 1000 with 300 ms left
        /// gives 700. Once the expiry has passed, it returns 0.
        /// </summary>
        private int GetElapsedTime(DateTime whenToStop)
        {
            TimeSpan timeLeft = whenToStop - DateTime.Now;
            if (timeLeft.TotalMilliseconds < 0) { return 0; }

            int remaining = Convert.ToInt32(timeLeft.TotalMilliseconds);
            return Interval - remaining;
        }

        public LuaTimer(Lua luaEngine, int interval, string callback)
        {
            this.lua = luaEngine;
            this.callback = callback;
            this.Interval = interval;
        }

        public void Start()
        {
            if (TimerForm.GetQueuedCallback(new DelayExpiredCallback(Callback)) == null)
            {
                // When the timer is not queued, Elapsed returns stoppedElapsed, so a timer stopped
                // at 400 of 1000 is queued for the remaining 600.
                TimerForm.QueueCallback(Interval - Elapsed, new DelayExpiredCallback(Callback));
            }
        }

        public void Stop()
        {
            stoppedElapsed = 0;
            stopWasCalled = true;
            QueueEntry entry = TimerForm.GetQueuedCallback(new DelayExpiredCallback(Callback));
            if (entry != null)
            {
                stoppedElapsed = GetElapsedTime(entry.ExpireTime);
                if (stoppedElapsed >= Interval)
                {
                    stoppedElapsed = 0;
                }

                TimerForm.CancelQueueCallback(new DelayExpiredCallback(Callback));
            }
        }

        public void Reset()
        {
            bool wasEnabled = IsStarted;
            Stop();
            // Stop keeps the progress made so far; clearing it here makes the restart run a full
            // Interval.
            stoppedElapsed = 0;

            if (wasEnabled)
            {
                Start();
            }
        }

        public void Callback()
        {
            stopWasCalled = false;
            stoppedElapsed = 0;
            // The function is looked up by name on every firing, so the name is resolved against
            // the Lua state at that moment.
            lua.GetFunction(callback).Call();

            if (IsRepeating && !stopWasCalled)
            {
                Start();
            }
        }
    }
}
