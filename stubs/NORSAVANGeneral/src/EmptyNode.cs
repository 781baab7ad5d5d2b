// STAND-IN for the NORSAVANGeneral plugin: the placeholder UnresolvedNodePlaceholder puts in
// place of a stored node whose type no loaded assembly defines; it keeps that node's JSON.
using System.Runtime.Serialization;
using MelviLix.Node.Attributes;
using MelviLix.Node.Common;

namespace NORSAVANGeneral;

[Serializable]
[NodeInfo(DisplayName = "Unknown node", Icon = "EmptyNode", Info = "A node whose type is not installed.")]
public class EmptyNode : NodeBase, IUnresolvedNode
{
    private string _unresolvedNodeObject;

    public EmptyNode() { }
    public EmptyNode(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt) { }

    [NodeSetting(Hidden = true, ReadOnly = true)]
    public string UnresolvedNodeObject
    {
        get => _unresolvedNodeObject;
        set
        {
            _unresolvedNodeObject = value;
            OnPropertyChanged(nameof(UnresolvedNodeObject));
        }
    }
}
