/*
 * Attribute placed on a method to expose it as a node function, carrying a display name,
 * description, image, category, hidden flag and a filter property name and value pair.
 */
namespace MelviLix.Node.Attributes;

[Serializable]
[AttributeUsage(AttributeTargets.Method)]
public class NodeFunctionAttribute : Attribute
{
    public NodeFunctionAttribute()
    {
    }

    protected NodeFunctionAttribute(NodeFunctionAttribute car)
    {
        Init(car);
    }

    /// <summary>
    /// Copies the display name, description, hidden flag and image from another instance; the
    /// protected copy constructor relies on it.
    /// </summary>
    public void Init(NodeFunctionAttribute car)
    {
        DisplayName = car.DisplayName;
        Description = car.Description;
        Hidden = car.Hidden;
        Image = car.Image;
    }

    public string DisplayName { get; set; }
    public string Description { get; set; }
    public bool Hidden { get; set; }
    public string Image { get; set; }
    public string Category { get; set; }
    public string FilterPropertyName{ get; set; }
    public object FilterPropertyValue { get; set; }
}
