using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace KeyboardOverdrive.Common.Controls
{
    /// <summary>
    /// The property grid editor ("...") that hands the value to its owner's editor.
    /// </summary>
    public class MyEditor : UITypeEditor
    {
        private readonly ICustomEditor owner;

        public MyEditor(ICustomEditor owner)
        {
            this.owner = owner;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            return owner.EditScript(value);
        }
    }
}
