// STAND-IN for the NORSAVANGeneral plugin: the templates folder ("General\Templates"; a templates
// folder may hold further ones, so NodeHost.ColorsHost finds "General\Templates\Colors"), its
// system colours (NodeTreeView paints their colour) and control types with their templates
// (NamespaceBrowser lets a template go only under a control type of the same "Type"). A Double
// template is the plain control a value's template stands for: the unit, range, decimal places
// and image the values panel shows for a value that names it (NodeValueData.GetDescription).
using System.Runtime.Serialization;
using System.Text.Json;
using MelviLix.Interfaces;
using MelviLix.Node.Attributes;
using MelviLix.Node.Common;
using MelviLix.References;

namespace NORSAVANGeneral
{
    [Serializable]
    [NodeInfo(DisplayName = "Templates", Icon = "Templates", FolderNode = true,
        Parents = "NORSAVANGeneral.General, NORSAVANGeneral; NORSAVANGeneral.Templates, NORSAVANGeneral")]
    public class Templates : NodeBase
    {
        public Templates() { }
        public Templates(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt) { }
    }
}

namespace NORSAVANGeneral.Template
{
    [Serializable]
    [NodeInfo(DisplayName = "Color", Icon = "SystemColor", Movable = true, Parents = "NORSAVANGeneral.Templates, NORSAVANGeneral")]
    public class SystemColor : NodeBase
    {
        private MelviLix.Drawing.Color _color = MelviLix.Drawing.Color.FromArgb(0, 0, 0);

        public SystemColor() { }
        public SystemColor(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt) { }

        [NodeSetting(DisplayName = "Color", Description = "The colour that controls referring to this node use.")]
        public MelviLix.Drawing.Color Color
        {
            get => _color;
            set
            {
                _color = value;
                OnPropertyChanged(nameof(Color));
            }
        }
    }

    [Serializable]
    [NodeInfo(DisplayName = "Control Type", Icon = "ControlType", FolderNode = true, Parents = "NORSAVANGeneral.Templates, NORSAVANGeneral")]
    public class ControlType : NodeBase
    {
        private string _type = string.Empty;

        public ControlType() { }
        public ControlType(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt) { }

        [NodeSetting(DisplayName = "Type", Description = "Type of control whose templates this folder holds.")]
        public string Type
        {
            get => _type;
            set
            {
                _type = value;
                OnPropertyChanged(nameof(Type));
            }
        }
    }

    [Serializable]
    [NodeInfo(DisplayName = "Control Template", Icon = "ControlTemplate", Movable = true, Parents = "NORSAVANGeneral.Template.ControlType, NORSAVANGeneral")]
    public class ControlTemplate : NodeBase
    {
        private string _type = string.Empty;

        public ControlTemplate() { }
        public ControlTemplate(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt) { }

        [NodeSetting(DisplayName = "Type", Description = "Type of control this template is for.")]
        public string Type
        {
            get => _type;
            set
            {
                _type = value;
                OnPropertyChanged(nameof(Type));
            }
        }
    }

    [Serializable]
    [NodeInfo(DisplayName = "Double Template", Icon = "ControlTemplate", Movable = true, Parents = "NORSAVANGeneral.Template.ControlType, NORSAVANGeneral")]
    public class DoubleTemplate : ControlTemplate, IThemeControl, IValueDataImage, IValueDataDouble
    {
        private string _unit = string.Empty;
        private int _decimalPlaces = 1;
        private double _minValue;
        private double _maxValue;
        private ImageReference _image = new ImageReference();

        public DoubleTemplate() { }
        public DoubleTemplate(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt) { }

        [NodeSetting(DisplayName = "Unit", Description = "Unit of the values that use this template.")]
        public string Unit
        {
            get => _unit;
            set { _unit = value; OnPropertyChanged(nameof(Unit)); }
        }

        [NodeSetting(DisplayName = "Decimal Places", Description = "Decimal places of the values that use this template.")]
        public int DecimalPlaces
        {
            get => _decimalPlaces;
            set { _decimalPlaces = value; OnPropertyChanged(nameof(DecimalPlaces)); }
        }

        [NodeSetting(DisplayName = "Minimum", Description = "Lowest value of the values that use this template.")]
        public double MinValue
        {
            get => _minValue;
            set { _minValue = value; OnPropertyChanged(nameof(MinValue)); }
        }

        [NodeSetting(DisplayName = "Maximum", Description = "Highest value of the values that use this template.")]
        public double MaxValue
        {
            get => _maxValue;
            set { _maxValue = value; OnPropertyChanged(nameof(MaxValue)); }
        }

        [NodeSetting(DisplayName = "Image", Description = "Image of the values that use this template.")]
        public ImageReference Image
        {
            get => _image;
            set { _image = value; OnPropertyChanged(nameof(Image)); }
        }

        // A template is no control on a page: it has no place, size or style of its own.
        public IThemeControl Holder => null;
        public string ID { get; set; }
        public MelviLix.Drawing.Point Location { get; set; }
        public MelviLix.Drawing.Size Size { get; set; }
        public string UIControlType => Type;
        public string Name { get => Host?.Name; set { } }
        public bool AutoStyle => false;
        public bool HasTemplate => false;
        public void SetTemplate(IThemeControl ctl, bool image) { }
        public void UpdateTemplate() { }
        public void ResetStyle() { }
        public bool Deserialize(string propName, ref Utf8JsonReader reader, JsonSerializerOptions jsonSerializerOptions) => false;
    }
}
