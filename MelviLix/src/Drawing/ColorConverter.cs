/*
 * Turns strings into Color values. An empty string gives an empty color, text containing
 * semicolons is read as "A;R;G;B", and any other text becomes a named system color. An existing
 * Color passes through as the same instance, and ConvertTo defers to the TypeConverter base.
 */
#region
using System.ComponentModel;
#endregion

namespace MelviLix.Drawing
{
    public class ColorConverter : TypeConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext? context, Type? destinationType)
        {
            return destinationType == typeof(Color);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext? iTypeDescriptorContext, Type? type)
        {
            if (type == typeof(string))
            {
                return true;
            }
            else if (type == typeof(Color))
            {
                return true;
            }

            return base.CanConvertFrom(iTypeDescriptorContext, type);
        }

        public override object? ConvertFrom(ITypeDescriptorContext? context, System.Globalization.CultureInfo? cultureInfo, object? value)
        {
            if (value is string str)
            {
                if (string.IsNullOrEmpty(str))
                {
                    return new Color() { IsEmpty = true, SystemColor = false };
                }
                // Spaces are removed first, so ToString output such as "255; 0; 128; 0" gives
                // A=255, R=0, G=128, B=0. Fewer than four parts throws IndexOutOfRangeException, a
                // non-number throws FormatException, and parts after the fourth are ignored.
                if (str.Contains(";"))
                {
                    str = str.Replace(" ", "");
                    string[] spList = str.Split(';');
                    Color c = Color.FromArgb(int.Parse(spList[0]), int.Parse(spList[1]), int.Parse(spList[2]), int.Parse(spList[3]));
                    c.SystemColor = false;
                    return c;
                }
                else // System color
                {
                    // The text is stored as ObjectName, and the components stay zero until the
                    // color is initialized against its host.
                    return new Color(str);
                }
            }
            else if (value is Color)
            {
                return value;
            }

            return base.ConvertFrom(context, cultureInfo, value);
        }

        public override object? ConvertTo(ITypeDescriptorContext? iTypeDescriptorContext, System.Globalization.CultureInfo? cultureInfo, object? value, Type? destinationType)
        {
            return base.ConvertTo(iTypeDescriptorContext, cultureInfo, value, destinationType);
        }
    }
}
