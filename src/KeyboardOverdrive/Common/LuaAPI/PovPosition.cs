namespace KeyboardOverdrive.Common.LuaAPI
{
    /// <summary>
    /// The eight directions of a POV hat, and its centre. The values are DirectInput's own
    /// (hundredths of a degree clockwise from up, -1 when centred), so that a raw POV value
    /// casts to its direction; the names are saved in remapping data ("POV UpLeft").
    /// </summary>
    public enum PovPosition
    {
        Center = -1,
        Up = 0,
        UpRight = 4500,
        Right = 9000,
        DownRight = 13500,
        Down = 18000,
        DownLeft = 22500,
        Left = 27000,
        UpLeft = 31500
    }
}
