/*
 * Returns the text of an enum value's DescriptionAttribute, or falls back to the value's name
 * split into words by NameCapitalizer.
 */
using System;
using System.Reflection;
using System.ComponentModel;

namespace MelviLix.Helpers
{
    public static class EnumHelper
    {
        public static string GetEnumDescription(Enum value)
        {
            // For a value with no field of its own, such as an undefined number or a flags
            // combination, fi is null and the name fallback is used.
            FieldInfo fi = value.GetType().GetField(value.ToString());

            if (fi != null)
            {
                DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);

                if (attributes != null && attributes.Length > 0)
                    return attributes[0].Description;
            }

            return NameCapitalizer.SplitCamelCase(value.ToString());
        }
    }
}
