using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace KeyboardOverdrive.Common.Controls
{
    /// <summary>
    /// The properties PropertyGridEx shows; the grid shows this collection as its object.
    /// </summary>
    public class CustomPropertyCollection : List<CustomProperty>, ICustomTypeDescriptor
    {
        public void Add(string name, object value, bool isReadOnly, string category, string description, bool visible)
        {
            Add(new CustomProperty(name, value, isReadOnly, category, description, visible));
        }

        #region ICustomTypeDescriptor

        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            List<PropertyDescriptor> descriptors = new List<PropertyDescriptor>();
            foreach (CustomProperty property in this)
            {
                if (property.Visible)
                {
                    descriptors.Add(new CustomProperty.Descriptor(property));
                }
            }
            return new PropertyDescriptorCollection(descriptors.ToArray());
        }

        public PropertyDescriptorCollection GetProperties()
        {
            return GetProperties(null);
        }

        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }

        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        public string GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            return null;
        }

        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        #endregion
    }
}
