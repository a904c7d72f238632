using System;

namespace KeyboardOverdrive.Macros.Serialized
{
    /// <summary>
    /// A program of a scope, matched by its module name or by its window title
    /// (exactly, or containing the title when UseWildcardMatch is set).
    /// </summary>
    [Serializable]
    public class ProgramScope
    {
        public string Name { get; private set; }
        public string Title { get; private set; }
        public bool IsMatchName { get; private set; }
        public bool UseWildcardMatch { get; private set; }

        public ProgramScope(string name, string title, bool isMatchName, bool useWildcardMatch)
        {
            this.Name = name;
            this.Title = title;
            this.IsMatchName = isMatchName;
            this.UseWildcardMatch = useWildcardMatch;
        }
    }
}
