/*
 * Declares a Lua API class with no members beyond an empty constructor.
 */
using System.Windows.Forms;

namespace KeyboardOverdrive.Common.LuaAPI
{
    public class Media
    {
        public Media()
        {
        }       
    }
}
