using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Globalization;

namespace CYVELIA.SVCARCommon
{
    /// <summary>
    /// A range converter for 'double' or 'int' type properties. It is assigned to a property
    /// with the attribute such as [TypeConverter(typeof(RangeConverter))].
    /// </summary>
    public class RangeConverter : TypeConverter
    {
        // can convert from string and integer to a value
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Decimal is accepted here, but ConvertFrom handles only strings itself and passes
            // other values to the base class.
            return sourceType == typeof(string) || sourceType == typeof(decimal) ||
                   base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// The range converter uses the SVUpDownUserControlAttribute associated with the property to clamp
        /// all the values at runtime based on the attribute parameters. If the value cannot be converted,
        /// the minimum value of the attribute is returned.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture,
                                            object value)
        {
            if (value is string)
            {
                // Without an attribute on the property, range is null and the clamp throws, so it
                // falls into the catch and throws again from there.
                if (context.PropertyDescriptor != null)         // ok, we've got a property
                {
                    AttributeCollection attributes = context.PropertyDescriptor.Attributes;
                    SVUpDownUserControlAttribute range = (SVUpDownUserControlAttribute)attributes[typeof(SVUpDownUserControlAttribute)];

                    NumberFormatInfo nfo = new NumberFormatInfo() { NumberDecimalSeparator = ".", };

                    try
                    {
                        if (context.PropertyDescriptor.PropertyType == typeof(int))
                        {
                            // Parsed with the current culture, while the bounds use a "." decimal
                            // separator.
                            int val = Convert.ToInt32(value);
                            // Clamps rather than rejects. Example: range 0..100 with input "150"
                            // gives 100.
                            val = Math.Max(val, Convert.ToInt32(range.MinValue));       // clamp the min
                            val = Math.Min(val, Convert.ToInt32(range.MaxValue));       // clamp the max
                            return val;

                        }
                        else if (context.PropertyDescriptor.PropertyType == typeof(double))
                        {
                            double val = Convert.ToDouble(value);
                            val = Math.Max(val, Convert.ToDouble(range.MinValue, nfo));       // clamp the min
                            val = Math.Min(val, Convert.ToDouble(range.MaxValue, nfo));       // clamp the max
                            return val;
                        }
                    }
                    catch
                    {
                        // Unparsable input, such as "abc", gives the minimum. Other property types
                        // fall through to the base converter.
                        if (context.PropertyDescriptor.PropertyType == typeof(int))
                        {
                            return Convert.ToInt32(range.MinValue, nfo);
                        }
                        else if (context.PropertyDescriptor.PropertyType == typeof(double))
                        {
                            return Convert.ToDouble(range.MinValue, nfo);
                        }
                    }
                }
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture,
                                        object value, Type destinationType)
        {
            return Convert.ChangeType(value, destinationType, culture);
        }
    }
}
