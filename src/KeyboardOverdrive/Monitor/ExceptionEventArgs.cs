using System;

namespace KeyboardOverdrive.Monitor
{
    /// <summary>
    /// Handles an exception thrown by a hook event handler.
    /// </summary>
    public delegate void ExceptionEventHandler(object sender, ExceptionEventArgs args);

    /// <summary>
    /// Holds an exception thrown inside a hook event handler and when it happened.
    /// </summary>
    public class ExceptionEventArgs : EventArgs
    {
        public Exception SourceException { get; private set; }
        public DateTime Timestamp { get; private set; }

        public ExceptionEventArgs(Exception sourceException)
        {
            this.SourceException = sourceException;
            this.Timestamp = DateTime.Now;
        }
    }
}
