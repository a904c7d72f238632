/*
 * Lets Lua scripts look up a loaded macro by its Filename. The search covers either every macro in
 * MacroManager or only those GetMacros returns for the StringSubstitutionMacro or
 * InputRemappingMacro type. Each lookup returns the first exact, case-sensitive match, or null
 * when none matches.
 */
using System;
using System.Windows.Forms;
using KeyboardOverdrive.Macros;

namespace KeyboardOverdrive.Common.LuaAPI
{
    public static class Macros
    {
        public static Macro Get(string macroName)
        {
            Macro macro = null;
            
            // The search stops at the first match, so if two macros share a Filename only the
            // earlier one is ever returned.
            foreach (Macro m in MacroManager.AllMacros)
                if (m.Filename.Equals(macroName))
                {
                    macro = m;
                    break;
                }

            return macro;
        }

        public static Macro GetStringSubstitution(string macroName)
        {
            Macro macro = null;

            // Filtering is done by type, but the result is still typed as Macro, so callers must
            // cast to reach subtype members.
            Macro[] stringSubstitutionMacros = MacroManager.GetMacros(typeof(StringSubstitutionMacro));

            foreach (Macro m in stringSubstitutionMacros)
                if (m.Filename.Equals(macroName))
                {
                    macro = m;
                    break;
                }

            return macro;
        }

        public static Macro GetInputRemapping(string macroName)
        {
            Macro macro = null;

            Macro[] inputRemappingMacros = MacroManager.GetMacros(typeof(InputRemappingMacro));

            foreach (Macro m in inputRemappingMacros)
                if (m.Filename.Equals(macroName))
                {
                    macro = m;
                    break;
                }

            return macro;
        }
    }
}
