/*
 * Converts enum values to and from text. It uses each member's DescriptionAttribute text where one
 * exists and otherwise the member name, and it accepts only string as the source and destination
 * type.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace MelviLix.Data.Converters
{
    public class DescriptionEnumConverter : EnumConverter
    {
        private readonly Type mEnumType;

        public DescriptionEnumConverter(Type type) : base(type)
        {
            mEnumType = type;
        }

        public override bool CanConvertTo(ITypeDescriptorContext? context, Type? destType)
        {
            return destType == typeof(string);
        }

        public override object ConvertTo(ITypeDescriptorContext? context, CultureInfo? culture, object? value, Type destType)
        {
            if (value == null)
            {
                return null;
            }

            // Maps the value to its member name, finds the matching field, and reads the
            // DescriptionAttribute from that field.
            DescriptionAttribute descAttribute = (DescriptionAttribute)Attribute.GetCustomAttribute(mEnumType.GetField(Enum.GetName(mEnumType, value)), typeof(DescriptionAttribute));

            if (descAttribute != null)
            {
                return descAttribute.Description;
            }

            return value.ToString();
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type? srcType)
        {
            return srcType == typeof(string);
        }

        public override object? ConvertFrom(ITypeDescriptorContext? context, CultureInfo? culture, object? value)
        {
            if (value == null)
            {
                return null;
            }

            // Walks the enum's public fields and returns the first member whose description equals
            // the text exactly, which is a case-sensitive comparison.
            foreach (var info in mEnumType.GetFields())
            {
                DescriptionAttribute? descAttribute = (DescriptionAttribute)Attribute.GetCustomAttribute(info, typeof(DescriptionAttribute));

                if (descAttribute != null && ((string)value) == descAttribute.Description)
                {
                    return Enum.Parse(mEnumType, info.Name);
                }
            }

            // When no description matches, Enum.Parse reads the text as a member name or a number
            // and throws if it fits neither.
            return Enum.Parse(mEnumType, (string)value);
        }
    }
}
