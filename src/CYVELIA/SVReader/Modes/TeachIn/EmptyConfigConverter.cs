/*
 * Type converter for property-grid rows that shows no summary text but still lets the row expand
 * into child properties.
 */
using System;

namespace CYVELIA.SVReader.Modes.TeachIn
{
    class EmptyConfigConverter : System.ComponentModel.ExpandableObjectConverter
    {
        public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destType)
        {
            // Only conversion to string is blanked; every other target type goes to the base
            // expandable converter.
            if (destType == typeof(string))
                return "";
            else
                return base.ConvertTo(context, culture, value, destType);
        }
    }
}
