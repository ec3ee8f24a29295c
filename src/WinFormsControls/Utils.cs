using System;
using System.ComponentModel;
using System.Reflection;

namespace WinFormsControls
{
    public class Utils
    {
       /// <summary>
       /// Throws if the type has no property named propertyName, since the lookup then yields null.
       /// </summary>
       public static void SetBrowsable(Type t, string propertyName, bool value)
        {
            //get the attributes for the property
            AttributeCollection attributes = TypeDescriptor.GetProperties(t)[propertyName].Attributes;

            //find the BrowsableAttribute for the property
            BrowsableAttribute browsableAttr = (BrowsableAttribute)attributes[typeof(BrowsableAttribute)];

            //get a reference to the private field that you want to change
            FieldInfo fld = browsableAttr.GetType().GetField("browsable", BindingFlags.Instance |
                                                           BindingFlags.NonPublic)
                // Mono keeps the value in the auto property's backing field
                ?? browsableAttr.GetType().GetField("<Browsable>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic);

            //change its value and you're done
            if (fld != null && !ReferenceEquals(browsableAttr, BrowsableAttribute.Default)
                && !ReferenceEquals(browsableAttr, BrowsableAttribute.Yes)
                && !ReferenceEquals(browsableAttr, BrowsableAttribute.No))
            {
                // The change reaches every instance of the type, because the attribute object is
                // shared through the type's cached property descriptors.
                fld.SetValue(browsableAttr, value);
            }
        }

        public static void SetReadonly(Type t, string propertyName, bool value)
        {
            //get the attributes for the property
            AttributeCollection attributes = TypeDescriptor.GetProperties(t)[propertyName].Attributes;

            //find the readonlyAttribute for the property
            ReadOnlyAttribute roAttr = (ReadOnlyAttribute)attributes[typeof(ReadOnlyAttribute)];

            //get a reference to the private field that you want to change
            FieldInfo fld = roAttr.GetType().GetField("isReadOnly", BindingFlags.Instance | BindingFlags.NonPublic)
                ?? roAttr.GetType().GetField("<IsReadOnly>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic);

            //change its value and you're done
            if (fld != null && !ReferenceEquals(roAttr, ReadOnlyAttribute.Default)
                && !ReferenceEquals(roAttr, ReadOnlyAttribute.Yes)
                && !ReferenceEquals(roAttr, ReadOnlyAttribute.No))
            {
                // Like SetBrowsable, this affects all instances of the type and silently does
                // nothing if the field is missing or the attribute is not declared on the property.
                fld.SetValue(roAttr, value);
            }
        }
    }
}
