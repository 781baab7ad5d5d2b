// STAND-IN for the NORSAVANGeneral plugin: the templates folder ("General\Templates"; a templates
// folder may hold further ones, so NodeHost.ColorsHost finds "General\Templates\Colors"), its
// system colours (NodeTreeView paints their colour) and control types with their templates
// (NamespaceBrowser lets a template go only under a control type of the same "Type").
using System.Runtime.Serialization;
using MelviLix.Node.Attributes;
using MelviLix.Node.Common;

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
}
