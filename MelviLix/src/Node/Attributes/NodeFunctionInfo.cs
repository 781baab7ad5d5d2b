/*
 * Describes a node function found by reflection: its name, parameter list, MethodInfo and the
 * NodeFunctionAttribute it came from. Most display properties read straight through to that
 * attribute, so the attribute must be set before they are used. Init(NodeFunctionInfo) makes a
 * shallow copy that shares the attribute and the Parameters array with its source.
 */
using System.Reflection;
using System.Text.Json.Serialization;

namespace MelviLix.Node.Attributes;

[Serializable]
public class NodeFunctionInfo
{
    public ParameterTypeInfo[] Parameters;


    [NonSerialized]
    [JsonIgnore]
    public MethodInfo MethodInfo;


    [NonSerialized]
    [JsonIgnore]
    public Action<object, object> setterFunc;


    protected NodeFunctionAttribute NodeFunctionAttribute;

    public NodeFunctionInfo()
    {
    }

    protected NodeFunctionInfo(NodeFunctionInfo car)
    {
        Init(car);
    }

    public NodeFunctionInfo(string functionName, NodeFunctionAttribute car, MethodInfo methodInfo)
    {
        Init(car);
        Name = functionName;
        MethodInfo = methodInfo;
    }

    public void Init(NodeFunctionInfo car)
    {
        NodeFunctionAttribute = car.NodeFunctionAttribute;
        Name = car.Name;
        Parameters = car.Parameters;
        Controls = car.Controls;
        FunctionTaskRun = car.FunctionTaskRun;
        MethodInfo = car.MethodInfo;
        setterFunc = car.setterFunc;
    }

    /// <summary>
    /// Visible functions become runnable and get the fixed run-function control; hidden ones keep
    /// whatever Controls held before.
    /// </summary>
    public void Init(NodeFunctionAttribute car)
    {
        NodeFunctionAttribute = car;
        FunctionTaskRun = !car.Hidden;
        if (!car.Hidden)
        {
            Controls = "NORSAVANTheme.Controls.RunFunction, NORSAVANTheme";
        }
    }

    public string DisplayName
    {
        get
        {
            // Falls back to Name when the attribute gives no display name, including an empty one.
            if (string.IsNullOrEmpty(NodeFunctionAttribute.DisplayName))
            {
                return Name;
            }

            return NodeFunctionAttribute.DisplayName;
        }
    }

    public string Description => NodeFunctionAttribute.Description;
    public string Controls { get; set; }
    public bool FunctionTaskRun { get; set; }
    public bool Hidden => NodeFunctionAttribute.Hidden;

    public string FilterPropertyName => NodeFunctionAttribute.FilterPropertyName;

    public object FilterPropertyValue => NodeFunctionAttribute.FilterPropertyValue;
    public string Name { get; set; }
    public string Image => NodeFunctionAttribute.Image;

    /// <summary>
    /// Builds a signature such as Start(a, b): each name is followed by a comma and a space, and
    /// the last pair is trimmed off. Null or empty Parameters give Start().
    /// </summary>
    public override string ToString()
    {
        string sfun = Name + "(";
        if (Parameters != null)
        {
            foreach (ParameterTypeInfo pti in Parameters)
            {
                sfun = sfun + pti.Name +", ";
            }
            if (Parameters.Length > 0)
            {
                sfun = sfun.Remove(sfun.Length - 2, 2);
            }
        }
        sfun += ")";
        return sfun;
    }
}
