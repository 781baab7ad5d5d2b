/*
 * Catalogue entry for one theme control type, built by NamespaceBrowser. It mirrors the
 * ControlInfo attribute (display name, info, description, icon, parents, obsolete, development and
 * template flags) and lists the control's settings found through SettingInfoAttribute.
 */
using MelviLix.Object.Attributes;
using MelviLix.Object.Namespace;

namespace MelviLix.NameSpace;

[Serializable]
public class ControlTypeInfo
{
    public ControlTypeInfo(Type type)
    {
        Type = Reflector.GetTypeString(type);
        Assembly = type.Assembly.GetName().Name;
        Name = type.Name;
        DisplayName = type.Name;
    }

    /// <summary>
    /// Type string in the form "Namespace.Type, Assembly".
    /// </summary>
    public string Type { get; set; }
    /// <summary>
    /// Simple name of the assembly that declares the control; icons are looked up in it.
    /// </summary>
    public string Assembly { get; set; }
    public string Name { get; set; }
    public string DisplayName { get; set; }
    public string Info { get; set; }
    public string Description { get; set; }
    public string Icon { get; set; }
    public bool Obsolete { get; set; }
    public bool InDevelopment { get; set; }
    public bool HasTemplates { get; set; }
    /// <summary>
    /// True for controls implementing IThemeControlOther; NamespaceBrowser collects them into
    /// GeneralControls.
    /// </summary>
    public bool GeneralControl { get; set; }
    /// <summary>
    /// Node types (type strings) the control may be placed under.
    /// </summary>
    public List<string> ControlParents { get; set; } = new List<string>();
    public List<SettingInfoInfo> NodeSettings { get; set; } = new List<SettingInfoInfo>();

    /// <summary>
    /// The icon as an inline image (data URI) read from the declaring assembly's resources, for
    /// use in generated HTML; empty when the icon is not found.
    /// </summary>
    public string IconPath => IconResource.GetDataUri(Assembly, Icon);

    public override string ToString()
    {
        return Type;
    }
}
