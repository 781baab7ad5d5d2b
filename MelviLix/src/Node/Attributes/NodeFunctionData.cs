/*
 * Binds a node function description to the object that owns the method, so that Run can invoke it.
 * Custom binary serialization writes only the name, the parameter list and the attribute. The
 * target object and MethodInfo are not stored and must be supplied again after loading.
 */
using MelviLix.Node.Common;
using System.Runtime.Serialization;
using System.Reflection;
using System.Text.Json.Serialization;
using MelviLix.Helpers.Serialization;

namespace MelviLix.Node.Attributes;

[Serializable]
public class NodeFunctionData : NodeFunctionInfo, ISerializable
{
    [NonSerialized]
    [JsonIgnore]
    public object NodeObject;


    /// <summary>
    /// Keys must match those written by GetObjectData exactly. The name is required, while a stored
    /// attribute goes through Init so that FunctionTaskRun and Controls are recomputed.
    /// </summary>
    public NodeFunctionData(SerializationInfo info, StreamingContext context)
    {
        base.Name = (string)info.GetValue($"{nameof(NodeFunctionInfo)}+<{nameof(Name)}>k__BackingField", typeof(string));
        Parameters = (ParameterTypeInfo[])SerCheck.GetValue(info, $"{nameof(NodeFunctionInfo)}+{nameof(Parameters)}", typeof(ParameterTypeInfo[]));
        if (SerCheck.GetValue(info, $"{nameof(NodeFunctionInfo)}+{nameof(NodeFunctionAttribute)}", typeof(NodeFunctionAttribute)) is NodeFunctionAttribute attribute) Init(attribute);
    }

    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        info.AddValue($"{nameof(NodeFunctionInfo)}+<{nameof(Name)}>k__BackingField", Name);
        info.AddValue($"{nameof(NodeFunctionInfo)}+{nameof(Parameters)}", Parameters);
        info.AddValue($"{nameof(NodeFunctionInfo)}+{nameof(NodeFunctionAttribute)}", NodeFunctionAttribute);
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

    /// <summary>
    /// Returns null when no object is bound; otherwise it returns the result of MethodInfo.Invoke,
    /// which is null for void methods.
    /// </summary>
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
