using System;
using System.Collections.Generic;

namespace KeyboardOverdrive.Macros.Serialized
{
    /// <summary>
    /// A stored string substitution: the match text, its replacement and its options
    /// (ScopeName, ExpandOnEnter, ExpandOnSpace, DeleteMatchText, IgnoreCase, UseClipboard).
    /// </summary>
    [Serializable]
    public class StringSubstitution
    {
        public string MatchText { get; private set; }
        public string ReplaceText { get; private set; }
        public bool IsEnabled { get; private set; }
        public Dictionary<string, string> Properties { get; private set; }

        public StringSubstitution(string matchText, string replaceText, bool isEnabled, Dictionary<string, string> properties)
        {
            this.MatchText = matchText;
            this.ReplaceText = replaceText;
            this.IsEnabled = isEnabled;
            this.Properties = properties;
        }
    }
}
