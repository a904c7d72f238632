namespace KeyboardOverdrive.Common.LuaAPI
{
    /// <summary>
    /// Handles a change of a game controller axis or slider.
    /// </summary>
    public delegate void GameControllerAxisEventHandler(object sender, GameControllerAnalogEventArgs args);

    /// <summary>
    /// Handles a game controller button pressed or released.
    /// </summary>
    public delegate void GameControllerButtonEventHandler(object sender, GameControllerButtonEventArgs args);

    /// <summary>
    /// Handles a raw change of a POV hat.
    /// </summary>
    public delegate void GameControllerPovEventHandler(object sender, GameControllerPovEventArgs args);

    /// <summary>
    /// Handles one of the eight POV directions pressed or released.
    /// </summary>
    public delegate void GameControllerDigitalPovEventHandler(object sender, GameControllerDigitalPovEventArgs args);

    /// <summary>
    /// Handles a game controller plugged in (controller) or unplugged (null).
    /// </summary>
    public delegate void GameControllerChangedHandler(GameController controller);
}
