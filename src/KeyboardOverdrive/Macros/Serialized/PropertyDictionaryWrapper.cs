using System.Collections.Generic;

namespace KeyboardOverdrive.Macros.Serialized
{
    /// <summary>
    /// Reads values from a macro's property dictionary, with defaults for missing keys.
    /// </summary>
    public class PropertyDictionaryWrapper
    {
        private readonly Dictionary<string, string> properties;

        public PropertyDictionaryWrapper(Dictionary<string, string> properties)
        {
            this.properties = properties;
        }

        public string GetValue(string key, string defaultValue)
        {
            string value;
            if (properties != null && properties.TryGetValue(key, out value) && value != null)
            {
                return value;
            }
            return defaultValue;
        }

        public bool GetBooleanValue(string key, bool defaultValue)
        {
            bool value;
            return bool.TryParse(GetValue(key, ""), out value) ? value : defaultValue;
        }
    }
}
