/*
 * Holds a colour as four byte channels (A, R, G, B), each marked as a setting, and converts it to
 * and from text. ToString writes "A; R; G; B" and ARGBConverter parses that same form, so a
 * written value can be read back. It can also be filled from a Color.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.Serialization;
using MelviLix.Object;
using MelviLix.Object.Attributes;

namespace MelviLix.Drawing;

[Serializable]
[TypeConverter(typeof(ARGBConverter))]
public class ARGB : GenericObject
{
    public ARGB()
    {
    }

    public ARGB(byte a, byte r, byte g, byte b)
    {
        A = a;
        R = r;
        G = g;
        B = b;
    }

    public ARGB(Color color)
    {
        A = (byte)color.A;
        R = (byte)color.R;
        G = (byte)color.G;
        B = (byte)color.B;
    }

    public ARGB(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }

    [SettingInfo]
    public byte A
    {
        get;
        set;
    }

    [SettingInfo]
    public byte R
    {
        get;
        set;
    }

    [SettingInfo]
    public byte G
    {
        get;
        set;
    }

    [SettingInfo]
    public byte B
    {
        get;
        set;
    }

    public override string ToString()
    {
        // For A=255, R=10, G=20, B=30 this gives "255; 10; 20; 30".
        return $"{A}; {R}; {G}; {B}";
    }

    public void FromReference(Color color)
    {
        A = (byte)color.A;
        R = (byte)color.R;
        G = (byte)color.G;
        B = (byte)color.B;
    }

    public static ARGB FromArgb(byte a, byte r, byte g, byte b)
    {
        return new ARGB { A = a, R = r, G = g, B = b };
    }
}

public class ARGBConverter : TypeConverter
{
    /// <summary>
    /// ARGB is the only destination reported here, and ConvertTo hands every case to the base
    /// converter.
    /// </summary>
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
        return destinationType == typeof(ARGB);
    }

    public override bool CanConvertFrom(ITypeDescriptorContext iTypeDescriptorContext, Type type)
    {
        if (type == typeof(string))
        {
            return true;
        }

        if (type == typeof(ARGB))
        {
            return true;
        }

        return base.CanConvertFrom(iTypeDescriptorContext, type);
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo cultureInfo, object value)
    {
        if (value is string strValue)
        {
            // A null or empty string gives a new ARGB with every channel at its default of 0.
            if (string.IsNullOrEmpty(strValue))
            {
                return new ARGB();
            }
            // A string without ';' is not parsed here and falls through to the base converter.
            if (strValue.Contains(";"))
            {
                // "255; 10; 20; 30" becomes "255;10;20;30" and splits into four parts. Fewer than
                // four parts throws, a part over 255 makes byte.Parse throw, and parts after the
                // fourth are ignored.
                strValue = strValue.Replace(" ", "");
                var argbs = strValue.Split(';');
                return ARGB.FromArgb(byte.Parse(argbs[0]),byte.Parse(argbs[1]), byte.Parse(argbs[2]), byte.Parse(argbs[3]));
            }
        }
        if (value is ARGB)
        {
            // An ARGB value comes back as the same instance, not a copy.
            return value;
        }
        return base.ConvertFrom(context, cultureInfo, value);
    }

    public override object ConvertTo(ITypeDescriptorContext iTypeDescriptorContext, CultureInfo cultureInfo, object value, Type destinationType)
    {
        return base.ConvertTo(iTypeDescriptorContext, cultureInfo, value, destinationType);
    }
}
