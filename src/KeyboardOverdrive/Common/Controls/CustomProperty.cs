using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;

namespace KeyboardOverdrive.Common.Controls
{
    /// <summary>
    /// A property shown by PropertyGridEx: its name is the grid item's label.
    /// </summary>
    public class CustomProperty
    {
        public string Name { get; private set; }
        public object Value { get; set; }
        public bool IsReadOnly { get; private set; }
        public string Category { get; private set; }
        public string Description { get; private set; }
        public bool Visible { get; private set; }

        /// <summary>
        /// The values offered in a drop-down list, or null.
        /// </summary>
        public CustomChoices Choices { get; set; }

        /// <summary>
        /// The editor that edits the value, or null.
        /// </summary>
        public UITypeEditor CustomEditor { get; set; }

        public CustomProperty(string name, object value, bool isReadOnly, string category, string description, bool visible)
        {
            this.Name = name;
            this.Value = value;
            this.IsReadOnly = isReadOnly;
            this.Category = category;
            this.Description = description;
            this.Visible = visible;
        }

        /// <summary>
        /// Describes the property to the grid.
        /// </summary>
        internal class Descriptor : PropertyDescriptor
        {
            private readonly CustomProperty property;

            public Descriptor(CustomProperty property)
                : base(property.Name, new Attribute[] { new CategoryAttribute(CategoryName(property)), new DescriptionAttribute(property.Description) })
            {
                this.property = property;
            }

            /// <summary>
            /// The category, told apart from the properties' names by an invisible character:
            /// Mono's grid loses a category named as one of its properties.
            /// </summary>
            private static string CategoryName(CustomProperty property)
            {
                return property.Category + "\u200B";
            }

            public override Type ComponentType
            {
                get { return typeof(CustomPropertyCollection); }
            }

            public override bool IsReadOnly
            {
                get { return property.IsReadOnly; }
            }

            public override Type PropertyType
            {
                get { return property.Value == null ? typeof(string) : property.Value.GetType(); }
            }

            public override TypeConverter Converter
            {
                get { return property.Choices == null ? base.Converter : new ChoicesConverter(property.Choices); }
            }

            public override object GetEditor(Type editorBaseType)
            {
                return property.CustomEditor ?? base.GetEditor(editorBaseType);
            }

            public override bool CanResetValue(object component)
            {
                return false;
            }

            public override object GetValue(object component)
            {
                return property.Value;
            }

            public override void SetValue(object component, object value)
            {
                property.Value = value;
                OnValueChanged(component, EventArgs.Empty);
            }

            public override void ResetValue(object component)
            {
            }

            public override bool ShouldSerializeValue(object component)
            {
                return false;
            }
        }

        /// <summary>
        /// Offers the choices as the only values.
        /// </summary>
        private class ChoicesConverter : StringConverter
        {
            private readonly CustomChoices choices;

            public ChoicesConverter(CustomChoices choices)
            {
                this.choices = choices;
            }

            public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            {
                return true;
            }

            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
            {
                return true;
            }

            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                return new StandardValuesCollection((ICollection)choices);
            }
        }
    }
}
