/*
 * A mutable ARGB color whose component setters raise change notifications. It can also stand for a
 * named system color whose components are copied from a referenced host. IsEmpty and SystemColor
 * are flags kept apart from the four components. The == and != operators compare only A, R, G and
 * B, while Equals(object) also compares both flags and ObjectName, so the two can disagree. The
 * "A; R; G; B" text from ToString is what the ColorConverter in this namespace parses back; JSON
 * goes through a separate converter.
 */
#region
using MelviLix.Helpers.Serialization.Converters;
using MelviLix.Node.Common;
using MelviLix.Object.Attributes;
using MelviLix.References.Common;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
#endregion

namespace MelviLix.Drawing
{
    [Serializable]
    [MelviLix.Object.Attributes.Editor("Helpers.CMColorEditor")]
    [TypeConverter(typeof(ColorConverter))]
    [JsonConverter(typeof(MelviLix.Helpers.Serialization.Converters.ColorConverter))]
    public class Color : ReferenceBase
    {
        /// <summary>
        /// Null when no Host is set.
        /// </summary>
        public override NodeHost BaseNode => Host?.ColorsHost;

        public override bool Register => false;

        /// <summary>
        /// Creates a named system color. Its components stay at zero until OnInit or TargetChanged
        /// copies them from the referenced host.
        /// </summary>
        public Color(string systemName)
        {
            ObjectName = systemName;
            SystemColor = true;
            IsEmpty = false;
        }
        /// <summary>
        /// Copies values only, so later changes to either color do not affect the other.
        /// </summary>
        public Color(Color color)
        {
            A = color.A;
            R = color.R;
            G = color.G;
            B = color.B;
            IsEmpty = color.IsEmpty;
            SystemColor = color.SystemColor;
            ObjectName = color.ObjectName;
        }
        /// <summary>
        /// Builds the empty color: all four components zero, IsEmpty set and no name.
        /// </summary>
        public Color()
        {
            A = 0;
            R = 0;
            G = 0;
            B = 0;
            IsEmpty = true;
            SystemColor = false;
            ObjectName = "";
        }

        /// <summary>
        /// All state is restored by the base class constructor.
        /// </summary>
        public Color(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }


        /// <summary>
        /// Alpha is fixed at 255, so the result is fully opaque. The components are not
        /// range-checked.
        /// </summary>
        public static Color FromArgb(int r, int g, int b)
        {
            Color c = new Color();

            c.A = 255;
            c.R = r;
            c.G = g;
            c.B = b;
            c.IsEmpty = false;

            return c;
        }

        /// <summary>
        /// Computes HSV hue in degrees from R, G and B, ignoring alpha. Example: (255, 128, 0)
        /// normalizes to R=1, G≈0.502, B=0. The max is R and d=1, so hue is 0.502/6≈0.0837, which
        /// times 360 gives about 30.1 degrees.
        /// </summary>
        public double GetHue()
        {
            double R = this.R / 255.0;
            double G = this.G / 255.0;
            double B = this.B / 255.0;

            double max = Math.Max(R, Math.Max(G, B));
            double min = Math.Min(R, Math.Min(G, B));

            double hue = 0;

            // Grays, including black and white, have no hue and return 0.
            if (max == min)
            {
                hue = 0; // Achromatic
            }
            else
            {
                double d = max - min;
                if (max == R)
                {
                    // Adding 6 when G < B keeps the result between 0 and 360. Example: (255, 0,
                    // 128) gives -0.502 + 6 = 5.498, which becomes about 329.9 degrees.
                    hue = (G - B) / d + (G < B ? 6 : 0);
                }
                else if (max == G)
                {
                    hue = (B - R) / d + 2;
                }
                else if (max == B)
                {
                    hue = (R - G) / d + 4;
                }
                hue /= 6;
            }

            return hue * 360.0; // Convert to degrees
        }
        /// <summary>
        /// Returns HSV saturation as a percentage, (max - min) / max over the normalized
        /// components. Example: (200, 100, 100) gives max≈0.784 and min≈0.392, so saturation is
        /// 0.5, returned as 50.
        /// </summary>
        public double GetSaturation()
        {
            double R = this.R / 255.0;
            double G = this.G / 255.0;
            double B = this.B / 255.0;

            double max = Math.Max(R, Math.Max(G, B));
            double min = Math.Min(R, Math.Min(G, B));

            double saturation = 0;

            // For black, max is 0. Skipping the division returns 0 instead of NaN.
            if (max != 0)
            {
                saturation = (max - min) / max;
            }

            return (saturation * 100); // Convert to percentage
        }

        /// <summary>
        /// Stores all four components exactly as given, with no clamping to 0..255.
        /// </summary>
        public static Color FromArgb(int a, int r, int g, int b)
        {
            Color c = new Color();

            c.A = a;
            c.R = r;
            c.G = g;
            c.B = b;
            c.IsEmpty = false;

            return c;
        }
        /// <summary>
        /// Plain colors print "[Empty]" or "A; R; G; B", such as "255; 255; 0; 0", which
        /// ColorConverter parses back. System colors print their name unless the base Error flag is
        /// set; then they print "[Empty]" or "[Error]".
        /// </summary>
        public override string ToString()
        {
            if (!SystemColor)
            {
                if (IsEmpty)
                    return "[Empty]";
                return A + "; " + R + "; " + G + "; " + B;
            }

            if (!Error)
            {
                return ObjectName;
            }
            else if (IsEmpty)
                return "[Empty]";
            else
                return "[Error]";
        }
        /// <summary>
        /// Each component setter raises a change notification on every assignment, even when the
        /// value is unchanged.
        /// </summary>
        [SettingInfo()]
        public int A
        {
            get => _a;
            set
            {
                _a = value;
                OnPropertyChanged(nameof(A));
            }
        }

        [SettingInfo()]
        public int R
        {
            get => _r;
            set
            {
                _r = value;
                OnPropertyChanged(nameof(R));
            }
        }

        [SettingInfo()]
        public int G
        {
            get => _g;
            set
            {
                _g = value;
                OnPropertyChanged(nameof(G));
            }
        }

        [SettingInfo()]
        public int B
        {
            get => _b;
            set
            {
                _b = value;
                OnPropertyChanged(nameof(B));
            }
        }

        [SettingInfo()]
        public bool IsEmpty
        {
            get => _isEmpty;
            set
            {
                _isEmpty = value;
                OnPropertyChanged(nameof(IsEmpty));
            }
        }

        [JsonIgnore]
        [SettingInfo()]
        public bool SystemColor
        {
            get => _systemColor;
            set
            {
                _systemColor = value;
                OnPropertyChanged(nameof(SystemColor));
            }
        }
        /// <summary>
        /// These field defaults match the empty color built by the parameterless constructor.
        /// </summary>
        int _a = 0;
        int _r = 0;
        int _g = 0;
        int _b = 0;
        bool _isEmpty = true;
        bool _systemColor = false;

        /// <summary>
        /// Null-aware: two nulls count as equal and a single null as unequal. Only A, R, G and B
        /// are compared, so Color.Empty != FromArgb(0, 0, 0, 0) is false even though their IsEmpty
        /// flags differ.
        /// </summary>
        public static bool operator !=(Color left, Color right)
        {
            try
            {
                if (left is null && right is null)
                    return false;
                if (left is null)
                    return true;
                if (right is null)
                    return true;

                if (left.A != right.A ||
                    left.R != right.R ||
                    left.G != right.G ||
                    left.B != right.B
                    )
                {
                    return true;
                }
            }
            catch (Exception)
            {

            }
            return false;
        }
        /// <summary>
        /// Uses the same rules as != with the results inverted.
        /// </summary>
        public static bool operator ==(Color left, Color right)
        {
            try
            {
                if (left is null && right is null)
                    return true;
                if (left is null)
                    return false;
                if (right is null)
                    return false;

                if (left.A == right.A &&
                    left.R == right.R &&
                    left.G == right.G &&
                    left.B == right.B
                    )
                {
                    return true;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }
        /// <summary>
        /// Override to convert setting
        /// </summary>
        protected override object? ConvertSetting(string name, object? value)
        {
            // For ObjectName, strips the General\Templates\Colors\ prefix, so
            // General\Templates\Colors\Accent becomes Accent. Strings without the prefix,
            // non-string values and other settings pass through unchanged.
            if (name == nameof(ObjectName))
            {
                // Remove path on name
                if (value is string str)
                {
                    if (str.StartsWith("General\\Templates\\Colors\\"))
                    {
                        return str.Replace("General\\Templates\\Colors\\", "");
                    }
                    else
                        return str;
                }
            }
            return value;
        }

        /// <summary>
        /// Each of these static properties builds a new instance on every call, so changing one
        /// result does not alter later ones. Transparent is white with alpha 0.
        /// </summary>
        public static Color Transparent
        {
            get
            {
                return Color.FromArgb(0, 255, 255, 255);
            }
        }
        public static Color Black
        {
            get
            {
                return Color.FromArgb(255, 0, 0, 0);
            }
        }
        
        public static Color Empty
        {
            get
            {
                // FromArgb clears IsEmpty, so it is set again here.
                Color c = Color.FromArgb(0, 0, 0, 0);
                c.IsEmpty = true;
                return c;
            }
        }
        public static Color White
        {
            get
            {
                return Color.FromArgb(255, 255, 255, 255);
            }
        }
        /// <summary>
        /// System.Drawing.Color.FromArgb throws ArgumentException when any component lies outside
        /// 0..255. The result keeps no IsEmpty flag, system flag or name.
        /// </summary>
        public System.Drawing.Color ToWindowsColor()
        {
            return System.Drawing.Color.FromArgb(A, R, G, B);
        }
        /// <summary>
        /// For a system color with a ReferencedHost, copies the host's components and empty flag
        /// and sets ObjectName to the host path. Each assignment raises its own change
        /// notification.
        /// </summary>
        protected override void OnInit()
        {
            base.OnInit();
            if (SystemColor)
            {
                if (ReferencedHost != null)
                {
                    Color c = ReferencedHost.GetColor();
                    A = c.A;
                    B = c.B;
                    R = c.R;
                    G = c.G;
                    IsEmpty = c.IsEmpty;
                    ObjectName = ReferencedHost.Path;
                    SystemColor = true;
                }
            }
        }
        /// <summary>
        /// Repeats the OnInit copy after the base handling, so a system color takes on the values
        /// of its current target. Keep both bodies in step.
        /// </summary>
        public override void TargetChanged()
        {
            base.TargetChanged();
            if (SystemColor)
            {
                if (ReferencedHost != null)
                {
                    Color c = ReferencedHost.GetColor();
                    A = c.A;
                    B = c.B;
                    R = c.R;
                    G = c.G;
                    IsEmpty = c.IsEmpty;
                    ObjectName = ReferencedHost.Path;
                    SystemColor = true;
                }
            }
        }

        /// <summary>
        /// Returns true when any of R, G or B differs. Example: current (10, 20, 30) updated with
        /// (10, 20, 31) returns true. Alpha and IsEmpty are left as they are, and all three setters
        /// run and notify even when nothing changed.
        /// </summary>
        public bool Update(byte r, byte g, byte b)
        {
            bool updated = !(R == r && G == g && B == b);
            R = r;
            G = g;
            B = b;
            return updated;
        }




        /// <summary>
        /// Stricter than ==: IsEmpty, SystemColor and ObjectName must also match.
        /// </summary>
        public override bool Equals(object? obj)
        {
            if (obj is Color color && A == color.A && R == color.R && G == color.G && B == color.B && IsEmpty == color.IsEmpty && SystemColor == color.SystemColor && ObjectName == color.ObjectName)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Compares the same fields as Equals(object), except ObjectName.
        /// </summary>
        protected bool Equals(Color other) =>
            A == other.A && R == other.R && G == other.G && B == other.B && IsEmpty == other.IsEmpty && SystemColor == other.SystemColor;
    }
}
