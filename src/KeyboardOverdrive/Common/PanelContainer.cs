/*
 * Keeps user controls reachable both by integer index and by name, using two separate
 * dictionaries. Add stores the control in both and throws ArgumentException if either key already
 * exists. The indexer setters add or replace in one dictionary only. The getters throw
 * KeyNotFoundException for an unknown key.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace KeyboardOverdrive.Common
{
    public class PanelContainer
    {
        private Dictionary<int, UserControl> indices = new Dictionary<int, UserControl>();
        private Dictionary<string, UserControl> names = new Dictionary<string, UserControl>();

        public UserControl this[int index]
        {
            get
            {
                return indices[index];
            }
            set
            {
                indices[index] = value;
            }
        }
        public UserControl this[string name]
        {
            get
            {
                return names[name];
            }
            set
            {
                names[name] = value;
            }
        }

        public void Add(int index, string name, UserControl control)
        {
            indices.Add(index, control);
            names.Add(name, control);
        }
    }
}
