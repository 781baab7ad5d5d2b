/*
 * Refers to an image. ObjectName names an image under the images host, unless InternalImageName is
 * set, in which case it names a node under the building node. Register is false, so no host or
 * usage registration happens. WebPath builds the client URL and appends LastChange as "_=", so the
 * URL changes whenever the timestamp changes. GetObjectData refreshes that timestamp from the
 * hosts when serializing. ImageReferenceConverter builds instances from plain strings.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using System.Web;
using MelviLix.Helpers;
using MelviLix.Helpers.Serialization;
using MelviLix.Node.Common;
using MelviLix.Object.Attributes;
using MelviLix.References.Common;

namespace MelviLix.References
{
    [Serializable]
    [MelviLix.Object.Attributes.Editor("TypeEditors.ImagePathTypeEditor")]
    [TypeConverter(typeof(ImageReferenceConverter))]
    public class ImageReference : ReferenceBase
    {
        private string _internalImageName;
        private DateTime _lastChange;

        public override bool Register => false;

        /// <summary>
        /// The root is chosen per call, so changing InternalImageName moves where the name is
        /// resolved.
        /// </summary>
        public override NodeHost BaseNode
        {
            get
            {
                if (!string.IsNullOrEmpty(InternalImageName)) return Host?.BuildingNode;

                return Host?.ImagesHost;
            }
        }

        public ImageReference()
        {
            InternalImageName = "";
            ObjectName = "";
        }

        public ImageReference(ImageReference image)
        {
            InternalImageName = "";
            ObjectName = image.ObjectName;
            InternalImageName = image.InternalImageName;
        }

        public ImageReference(string tasksChartSvg)
        {
            // A null or empty argument leaves ObjectName unset, so it stays null instead of "".
            if (!string.IsNullOrEmpty(tasksChartSvg)) ObjectName = tasksChartSvg;
        }

        public ImageReference(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt)
        {
            InternalImageName = "";
            // LastChange is restored only when the serialized data contains it, and otherwise
            // keeps its default.
            if (SerCheck.HasValue(info, "LastChange", typeof(DateTime)))
                LastChange = (DateTime)info.GetValue("LastChange", typeof(DateTime));
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            // The referenced host's timestamp wins over the owner's. With neither host set, the
            // current value is written unchanged.
            if (Host != null)
            {
                LastChange = Host.LastSettingChange;
            }

            if (ReferencedHost != null)
            {
                LastChange = ReferencedHost.LastSettingChange;
            }

            info.AddValue("LastChange", LastChange);
        }

        protected override object ConvertSetting(string name, object value)
        {
            if (name == "ObjectName")
            {
                if (value is string p)
                {
                    // Example: "General\Files\Images\Logos\a.png" is loaded as "Logos\a.png".
                    // Replace removes every occurrence of the prefix, not only a leading one.
                    if (p.StartsWith(@"General\Files\Images\"))
                    {
                        return p.Replace(@"General\Files\Images\", "");
                    }

                    return p;
                }
            }

            return value;
        }

        public override string ToString()
        {
            if (Empty) return "[Empty]";

            // In the error case an internal image shows as "[Custom] name", and any non-empty
            // short path is still shown without a prefix, so "[Error]" appears only when the short
            // path is empty.
            if (!Error) return GetShortPath();
            if (!string.IsNullOrEmpty(InternalImageName)) return "[Custom] " + InternalImageName;
            if (!string.IsNullOrEmpty(GetShortPath())) return GetShortPath();

            return "[Error] " + GetShortPath();
        }

        [SettingInfo(FodyInclude = true)]
        public string InternalImageName
        {
            get => _internalImageName;
            set
            {
                // BaseNode, WebPath and IsInternal are announced too because all three depend on
                // this value.
                _internalImageName = value;
                OnPropertyChanged("BaseNode");
                OnPropertyChanged("WebPath");
                OnPropertyChanged("IsInternal");
                OnPropertyChanged("InternalImageName");
            }
        }

        [JsonIgnore]
        public DateTime LastChange
        {
            get => _lastChange;
            set
            {
                _lastChange = value;
                OnPropertyChanged("WebPath");
                OnPropertyChanged("LastChange");
            }
        }

        [SettingInfo(FodyInclude = true)]
        public string WebPath => GetWebPath();

        [JsonIgnore]
        public bool IsInternal => !string.IsNullOrEmpty(this.InternalImageName);
        public string MediaPath => @"General\Files\Images\" + this.ObjectName;

        private string GetShortPath()
        {
            return this.ObjectName.Replace(@"General\Files\Images\", "");
        }

        /// <summary>
        /// Example: ObjectName "Logos\a.png" gives "Media?source=Images%2fLogos%2fa.png&amp;_="
        /// followed by GetJSTicks of LastChange. Backslashes become "/" before UrlEncode runs. An
        /// internal image instead uses the InternalImage endpoint and passes both names.
        /// </summary>
        private string GetWebPath()
        {
            if (!string.IsNullOrEmpty(this.InternalImageName))
            {
                return $@"InternalImage?path={HttpUtility.UrlEncode(this.ObjectName.Replace(@"\", @"/"))}&name={HttpUtility.UrlEncode(this.InternalImageName.Replace(@"\", @"/"))}&_={LastChange.GetJSTicks()}";
            }

            if (!string.IsNullOrEmpty(this.ObjectName))
                return $@"Media?source={HttpUtility.UrlEncode(@"Images/" + GetShortPath().Replace(@"\", @"/"))}&_={LastChange.GetJSTicks()}";
            return "";
        }
    }

    /// <summary>
    /// Lets the type-descriptor machinery turn a string or an ImageReference into an
    /// ImageReference. FunctionReference.GetFunctionParameters relies on this when converting
    /// arguments.
    /// </summary>
    public class ImageReferenceConverter : TypeConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(ImageReference);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext iTypeDescriptorContext, Type type)
        {
            if (type == typeof(string)) return true;
            if (type == typeof(ImageReference)) return true;
            return base.CanConvertFrom(iTypeDescriptorContext, type);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo cultureInfo, object value)
        {
            if (value is string s)
            {
                ImageReference i = new ImageReference();
                // An empty string gives a fresh reference with an empty name.
                if (!string.IsNullOrEmpty(s))
                    i.ObjectName = s;
                return i;
            }

            if (value is ImageReference) return value;
            return base.ConvertFrom(context, cultureInfo, value);
        }

        public override object ConvertTo(ITypeDescriptorContext iTypeDescriptorContext, CultureInfo cultureInfo,
            object value, Type destinationType)
        {
            return base.ConvertTo(iTypeDescriptorContext, cultureInfo, value, destinationType);
        }
    }
}
