using LuaInterface;

namespace KeyboardOverdrive.Forms
{
    /// <summary>
    /// Handles the start (a new Lua state) or stop (null) of a studio's environment.
    /// </summary>
    public delegate void LuaInstanceChangedEvent(LuaNetStudio sender, Lua newInstance);
}
