/*
 * Lets a property grid show enum values by their Description attribute text and turn that text
 * back into enum values. Conversion goes only to and from strings; for a member without a
 * description, its name is used in both directions.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Drawing.Design;

namespace CYVELIA.SVReader
{
    public class EnumPropertyConverter : EnumConverter
    {
        private Type _enumType;

        public EnumPropertyConverter(Type type)
          : base(type)
        {
            this._enumType = type;
        }

        public override bool CanConvertTo(ITypeDescriptorContext context,
                                          Type destType) =>
                                              destType == typeof(String);
        
        public override object ConvertTo(ITypeDescriptorContext context,
                                         System.Globalization.CultureInfo culture,
                                         object value, Type destType)
        {
            // Finds the enum member's field by its name so its DescriptionAttribute can be read;
            // without one, the value's ToString text is shown.
            FieldInfo fi = this._enumType.GetField(Enum.GetName(this._enumType, value));
            DescriptionAttribute dna =
              (DescriptionAttribute)Attribute.GetCustomAttribute(fi,
                                    typeof(DescriptionAttribute));

            if (dna != null)
                return dna.Description;
            else
                return value.ToString();

        }

        public override bool CanConvertFrom(ITypeDescriptorContext context,
                                            Type srcType) =>
                                                srcType == typeof(String);
        
        public override object ConvertFrom(ITypeDescriptorContext context,
                                           System.Globalization.CultureInfo culture,
                                           object value)
        {
            // Matches the text against each field's description with an exact, case-sensitive
            // comparison. For example, a member Fast with the description "Fast mode" is found
            // from "Fast mode".
            foreach (FieldInfo fi in this._enumType.GetFields())
            {
                DescriptionAttribute dna =
                  (DescriptionAttribute)Attribute.GetCustomAttribute(fi,
                                        typeof(DescriptionAttribute));
                if ((dna != null) && ((string)value == dna.Description))
                    return Enum.Parse(this._enumType, fi.Name);
            }
            // When no description matches, the text is parsed as a member name, so "Fast" also
            // yields Fast; Enum.Parse throws ArgumentException for text that is neither.
            return Enum.Parse(this._enumType, (String)value);

        }
    }
}
