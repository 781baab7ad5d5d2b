using MelviLix.Node.Common;
using System.Runtime.Serialization;
using System.Reflection;
using System.Text.Json.Serialization;

namespace MelviLix.Node.Attributes;

[Serializable]
public class NodeFunctionData : NodeFunctionInfo, ISerializable
{
    [NonSerialized]
    [JsonIgnore]
    public object NodeObject;


    public NodeFunctionData(SerializationInfo info, StreamingContext context)
    {
        base.Name = (string)info.GetValue($"{nameof(NodeFunctionInfo)}+<{nameof(Name)}>k__BackingField", typeof(string));
    }

    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        info.AddValue($"{nameof(NodeFunctionInfo)}+<{nameof(Name)}>k__BackingField", Name);
    }

    public NodeFunctionData(NodeFunctionInfo nsi, object node) : base(nsi)
    {
        NodeObject = node;
        Init(nsi);
    }

    internal void Init(NodeFunctionInfo info, NodeBase nodeBase)
    {
        Init(info);
        NodeObject = nodeBase;
    }

    public object Run(object[] arguments)
    {
        if (NodeObject != null)
        {
            return MethodInfo.Invoke(NodeObject, arguments);
        }
        return null;
    }
}

[Serializable]
public class ParameterTypeInfo
{
    public string Name;
    public string Type;
}
