/*
 * Holds the settings of a string-replace macro in a form a property grid can show. Each setting is
 * grouped by its CategoryAttribute and captioned by its DescriptionAttribute.
 */
using System.ComponentModel;

namespace KeyboardOverdrive.Macros.PropertySheets
{        
    public class StringReplacePropertySheet
    {
        [CategoryAttribute("Scope"), DescriptionAttribute("Scope")]
        public string Scope { get; set; }

        [CategoryAttribute("Options"), DescriptionAttribute("ExpandOnEnter")]
        public bool ExpandOnEnter { get; set; }

        [CategoryAttribute("Options"), DescriptionAttribute("ExpandOnSpace")]
        public bool ExpandOnSpace { get; set; }

        [CategoryAttribute("Options"), DescriptionAttribute("DeleteMatchText")]
        public bool DeleteMatchText { get; set; }

        [CategoryAttribute("Options"), DescriptionAttribute("IgnoreCase")]
        public bool IgnoreCase { get; set; }

        [CategoryAttribute("Options"), DescriptionAttribute("UseClipboard")]
        public bool UseClipboard { get; set; }

        /// <summary>
        /// A new sheet applies to every program by default, with all five options switched on.
        /// </summary>
        public StringReplacePropertySheet()
        {
            Scope = "<All Programs>";

            ExpandOnEnter = true;
            ExpandOnSpace = true;
            DeleteMatchText = true;
            IgnoreCase = true;
            UseClipboard = true;
        }
    }
}
