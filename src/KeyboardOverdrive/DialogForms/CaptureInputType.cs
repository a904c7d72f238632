namespace KeyboardOverdrive.DialogForms
{
    /// <summary>
    /// The kind of input CaptureForm captured.
    /// </summary>
    public enum CaptureInputType
    {
        None,
        Keyboard,
        MouseButton,
        ControllButton,
        ControllerAnalog,
        ControllerPov
    }
}
