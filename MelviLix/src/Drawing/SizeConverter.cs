/*
 * Converts "Width;Height" text or an existing Size into a Size. Everything else, including
 * ConvertTo, is left to the TypeConverter base, which throws NotSupportedException for types it
 * cannot handle.
 */
#region
using System.ComponentModel;
#endregion

namespace MelviLix.Drawing
{
    public class SizeConverter : TypeConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext? context, Type? destinationType)
        {
            return destinationType == typeof(Size);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext? iTypeDescriptorContext, Type? type)
        {
            if (type == typeof(string))
            {
                return true;
            }
            else if (type == typeof(Size))
            {
                return true;
            }

            return base.CanConvertFrom(iTypeDescriptorContext, type);
        }

        public override object? ConvertFrom(ITypeDescriptorContext? iTypeDescriptorContext, System.Globalization.CultureInfo? cultureInfo, object? value)
        {
            if (value is string)
            {
                // Spaces are removed before splitting on ';', so "640; 480" gives Size(640, 480).
                // Fewer than two parts throws IndexOutOfRangeException, non-numbers throw
                // FormatException, and further parts are ignored.
                string[] spList = ((string)value).Replace(" ", "").Split(';');
                return new Size(int.Parse(spList[0]), int.Parse(spList[1]));
            }
            else if (value is Size)
            {
                return value;
            }

            return base.ConvertFrom(iTypeDescriptorContext, cultureInfo, value);
        }

        public override object? ConvertTo(ITypeDescriptorContext? iTypeDescriptorContext, System.Globalization.CultureInfo? cultureInfo, object? value, Type? destinationType)
        {
            return base.ConvertTo(iTypeDescriptorContext, cultureInfo, value, destinationType);
        }
    }
}
