using System;
using System.Collections.Generic;

namespace KeyboardOverdrive.Macros.Serialized
{
    /// <summary>
    /// A stored input remapping: which device input is remapped to which, and its options
    /// (ScopeName, Events, ScriptText, MatchDiangleEvents).
    /// </summary>
    [Serializable]
    public class InputRemapping
    {
        public string FromDevice { get; private set; }
        public string FromInput { get; private set; }
        public string ToDevice { get; private set; }
        public string ToInput { get; private set; }
        public bool IsAnalog { get; private set; }
        public bool IsEnabled { get; private set; }
        public Dictionary<string, string> Properties { get; private set; }

        public InputRemapping(string fromDevice, string fromInput, string toDevice, string toInput, bool isAnalog, bool isEnabled, Dictionary<string, string> properties)
        {
            this.FromDevice = fromDevice;
            this.FromInput = fromInput;
            this.ToDevice = toDevice;
            this.ToInput = toInput;
            this.IsAnalog = isAnalog;
            this.IsEnabled = isEnabled;
            this.Properties = properties;
        }
    }
}
