using System;
using System.ComponentModel;
using System.Windows.Forms;
using KeyboardOverdrive.Common.LuaAPI;
using KeyboardOverdrive.Forms;

namespace KeyboardOverdrive.Game
{
    /// <summary>
    /// Polls the game controller while the program runs, on the UI thread: looks for a
    /// plugged-in controller once a second, and reads the one found fifty times a second,
    /// which raises the GameController events.
    /// </summary>
    public class ControllerManager : Component
    {
        private const int PollInterval = 20;
        private const int SearchInterval = 1000;

        private readonly Timer pollTimer;
        private int sinceSearch = SearchInterval;

        public ControllerManager(IContainer container)
        {
            container.Add(this);
            pollTimer = new Timer(container);
            pollTimer.Interval = PollInterval;
            pollTimer.Tick += PollTimer_Tick;
            pollTimer.Enabled = true;
        }

        private void PollTimer_Tick(object sender, EventArgs e)
        {
            if (GameController.Controller != null)
            {
                GameController.UpdateCurrentControllerEvents();
                return;
            }

            sinceSearch += PollInterval;
            if (sinceSearch >= SearchInterval)
            {
                sinceSearch = 0;
                GameController.LoadAndVerifyGameController(ApplicationForm.Singleton.Handle);
            }
        }
    }
}
