namespace KeyboardOverdrive.Forms
{
    /// <summary>
    /// Called by TimerForm when a queued delay has expired.
    /// </summary>
    public delegate void DelayExpiredCallback();
}
