// STAND-IN for the NORSAVANGeneral plugin: the building node, root of a configuration tree.
// NodeHost.Region reads IBuilding.Region from it.
using System.Globalization;
using System.Runtime.Serialization;
using MelviLix.Node.Attributes;
using MelviLix.Node.Common;

namespace NORSAVANGeneral;

[Serializable]
[NodeInfo(DisplayName = "Building", Icon = "Building", Info = "The building: root of the configuration.",
    SystemNode = true, PreventDelete = true, AllowOnlySingle = true)]
public class Building : NodeBase, IBuilding
{
    private string _region = string.Empty;

    public Building()
    {
    }

    public Building(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt)
    {
    }

    /// <summary>
    /// Culture name (e.g. "de-CH") whose number and date formats override those of the users'
    /// language; empty for none.
    /// </summary>
    [NodeSetting(DisplayName = "Region", Description = "Culture name (e.g. en-US) for number and date formats; empty keeps the users' language formats.")]
    public string Region
    {
        get => _region;
        set
        {
            _region = value;
            OnPropertyChanged(nameof(Region));
        }
    }

    CultureInfo IBuilding.Region
    {
        get
        {
            if (string.IsNullOrWhiteSpace(_region)) return null;
            try
            {
                return CultureInfo.GetCultureInfo(_region.Trim());
            }
            catch (CultureNotFoundException)
            {
                return null;
            }
        }
    }
}
