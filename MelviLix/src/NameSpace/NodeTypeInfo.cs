/*
 * Catalogue entry for one node type, built by NamespaceBrowser from the type and its
 * NodeInfoAttribute. It lists the settings, values and functions found on the type by reflection,
 * answers which controls and task properties the type offers, and creates the per-node data
 * objects (settings, values, functions) that bind these descriptions to a node instance.
 */
using System.Reflection;
using MelviLix.Helpers.Namespace;
using MelviLix.Node.Attributes;
using MelviLix.Node.Common;
using MelviLix.Object.Namespace;

namespace MelviLix.NameSpace;

[Serializable]
public class NodeTypeInfo
{
    public NodeTypeInfo(Type type)
    {
        Type = Reflector.GetTypeString(type);
        Assembly = type.Assembly.GetName().Name;
        DisplayName = type.Name;
    }

    public NodeTypeInfo(Type type, NodeInfoAttribute info) : this(type)
    {
        if (!string.IsNullOrEmpty(info.DisplayName))
            DisplayName = info.DisplayName;
        Icon = info.Icon;
        Info = info.Info;
        Description = info.Description;
        Category = info.Catergory;
        InDevelopment = info.InDevelopment;
        SystemNode = info.SystemNode;
        PreventRename = info.PreventRename;
        PreventDelete = info.PreventDelete;
        NodeParents = info.NodeParents;
        NodeControls = info.NodeControls;
    }

    /// <summary>
    /// Type string in the form "Namespace.Type, Assembly", as Reflector.GetTypeString builds it.
    /// </summary>
    public string Type { get; set; }
    /// <summary>
    /// Simple name of the assembly that declares the type; icons are looked up in it.
    /// </summary>
    public string Assembly { get; set; }
    public string DisplayName { get; set; }
    public string Info { get; set; }
    public string Description { get; set; }
    public string Icon { get; set; }
    public string Category { get; set; }
    public bool InDevelopment { get; set; }
    public bool SystemNode { get; set; }
    public bool PreventRename { get; set; }
    public bool PreventDelete { get; set; }
    public List<string> NodeParents { get; set; } = new List<string>();
    public List<string> NodeControls { get; set; } = new List<string>();
    public List<NodeSettingsInfo> NodeSettings { get; set; } = new List<NodeSettingsInfo>();
    public List<NodeValueInfo> NodeValues { get; set; } = new List<NodeValueInfo>();
    public List<NodeFunctionInfo> NodeFunctions { get; set; } = new List<NodeFunctionInfo>();

    /// <summary>
    /// The icon as an inline image (data URI) read from the declaring assembly's resources, for
    /// use in generated HTML; empty when the icon is not found.
    /// </summary>
    public string IconPath => IconResource.GetDataUri(Assembly, Icon);

    /// <summary>
    /// True when the control type is named by the node type itself, by one of its values or by one
    /// of its functions.
    /// </summary>
    public bool SupportsControlType(string uiType)
    {
        if (string.IsNullOrEmpty(uiType)) return false;
        if (NodeControls.Contains(uiType)) return true;
        if (NodeValues.Any(v => v.Controls == uiType)) return true;
        return NodeFunctions.Any(f => f.Controls == uiType);
    }

    /// <summary>
    /// Catalogued control types that can show this node type: those the type, its values or its
    /// functions name, and those that name this type as a parent. Each appears once.
    /// </summary>
    public List<ControlTypeInfo> GetAvailableControls()
    {
        var result = new List<ControlTypeInfo>();
        var names = new List<string>(NodeControls);
        names.AddRange(NodeValues.Where(v => !v.Hidden).Select(v => v.Controls));
        names.AddRange(NodeFunctions.Where(f => f.FunctionTaskRun).Select(f => f.Controls));
        foreach (var name in names.Where(n => !string.IsNullOrEmpty(n)).Distinct())
        {
            var cti = NamespaceBrowser.GetControlTypeInfo(name);
            if (cti != null && !result.Contains(cti)) result.Add(cti);
        }

        foreach (var cti in NamespaceBrowser.Controls)
            if (cti.ControlParents != null && cti.ControlParents.Contains(Type) && !result.Contains(cti))
                result.Add(cti);
        return result;
    }

    /// <summary>
    /// Functions that tasks may run (those not hidden).
    /// </summary>
    public List<NodeFunctionInfo> GetTaskFunctions()
    {
        return NodeFunctions.Where(f => f.FunctionTaskRun).ToList();
    }

    /// <summary>
    /// Values a task can read, limited to the given value type strings unless the list is null or
    /// empty.
    /// </summary>
    public List<NodeValueInfo> GetTaskReadableProperties(List<string> compatibleTypes)
    {
        return NodeValues.Where(v => v.ValueTaskReadable && IsCompatible(v, compatibleTypes)).ToList();
    }

    public List<NodeValueInfo> GetTaskWritableProperties(List<string> compatibleTypes)
    {
        return NodeValues.Where(v => v.ValueTaskWritable && IsCompatible(v, compatibleTypes)).ToList();
    }

    public List<NodeValueInfo> GetTaskReadableAndWritableProperties(List<string> compatibleTypes)
    {
        return NodeValues.Where(v => v.ValueTaskReadable && v.ValueTaskWritable && IsCompatible(v, compatibleTypes)).ToList();
    }

    private static bool IsCompatible(NodeValueInfo value, List<string> compatibleTypes)
    {
        return compatibleTypes == null || compatibleTypes.Count == 0 || compatibleTypes.Contains(value.Type);
    }

    public List<NodeSettingData> CreateSettings(NodeBase node)
    {
        return NodeSettings.Select(s => new NodeSettingData(s, node)).ToList();
    }

    public List<NodeValueData> CreateValues(NodeBase node)
    {
        return NodeValues.Select(v => new NodeValueData(v, node)).ToList();
    }

    public List<NodeFunctionData> CreateFunctions(NodeBase node)
    {
        return NodeFunctions.Select(f => new NodeFunctionData(f, node)).ToList();
    }

    public override string ToString()
    {
        return Type;
    }
}
