using System.Text;
using KeyboardOverdrive.Classes;

namespace KeyboardOverdrive.Common.LuaAPI
{
    /// <summary>
    /// The desktop wallpaper, for scripts.
    /// </summary>
    public static class CurrentWallpaper
    {
        /// <summary>
        /// The path of the wallpaper image.
        /// </summary>
        public static string Path
        {
            get
            {
                StringBuilder path = new StringBuilder(260);
                Win32.SystemParametersInfo(Win32.SPI_GETDESKWALLPAPER, (uint)path.Capacity, path, 0);
                return path.ToString();
            }
            set
            {
                Win32.SystemParametersInfo(Win32.SPI_SETDESKWALLPAPER, 0, value, Win32.SPIF_UPDATEINIFILE | Win32.SPIF_SENDCHANGE);
            }
        }
    }
}
