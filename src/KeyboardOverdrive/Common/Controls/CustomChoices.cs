using System;
using System.Collections.Generic;

namespace KeyboardOverdrive.Common.Controls
{
    /// <summary>
    /// The values a custom property can be set to, offered in a drop-down list.
    /// </summary>
    public class CustomChoices : List<string>
    {
        public CustomChoices(string[] choices, bool isSorted)
            : base(choices)
        {
            if (isSorted)
            {
                Sort(StringComparer.CurrentCulture);
            }
        }
    }
}
