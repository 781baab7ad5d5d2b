/*
 * Holds one network adapter's settings as properties that are tagged with SettingInfo metadata: a
 * display name, a category, and optional Hidden, ReadOnly and filter flags. The static IPv4 fields
 * name DHCPEnabled with filter value false, and the static IPv6 fields name IPv6Static with filter
 * value true. Instances can be built empty or through the serialization constructor, which passes
 * to GenericObject. GetText gives a one-line summary of the IPv4 fields, while ToString returns a
 * fixed label.
 */
using System.Runtime.Serialization;
using MelviLix.Object;
using MelviLix.Object.Attributes;

namespace MelviLix.Services.Network;

[System.Serializable]
public class NetworkAdapterSettings : GenericObject
{
    /// <summary>
    /// These two flags are the only properties that start as true. Every other bool starts false,
    /// every string starts null, and the prefix length starts at 0.
    /// </summary>
    [SettingInfo(DisplayName = "IPv4 Link-Local Fallback", Category = "DHCP")]
    public bool IPv4LinkLocal { get; set; } = true;

    [SettingInfo(DisplayName = "IPv6 Router Advertisements", Category = "IPv6")]
    public bool IPv6AcceptRA { get; set; } = true;

    public NetworkAdapterSettings()
    {
    }

    /// <summary>
    /// This constructor only forwards info and context to GenericObject. It sets no property of its
    /// own.
    /// </summary>
    public NetworkAdapterSettings(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }

    [SettingInfo(DisplayName = "Name", Category = "Info", ReadOnly = true)]
    public string Name { get; set; }

    [SettingInfo(DisplayName = "MAC", Category = "Info", ReadOnly = true)]
    public string MAC { get; set; }

    [SettingInfo(DisplayName = "DHCP", Category = "DHCP")]
    public bool DHCPEnabled { get; set; }

    /// <summary>
    /// The filter pairs this group with DHCPEnabled at false. Subnet, Gateway and both DNS entries
    /// repeat the same pair.
    /// </summary>
    [SettingInfo(DisplayName = "ServerIP", Category = "Static", FilterPropertyName = "DHCPEnabled",
        FilterPropertyValue = false)]
    public string ServerIP { get; set; }

    [SettingInfo(DisplayName = "Subnet", Category = "Static", FilterPropertyName = "DHCPEnabled",
        FilterPropertyValue = false)]
    public string Subnet { get; set; }

    [SettingInfo(DisplayName = "Gateway", Category = "Static", FilterPropertyName = "DHCPEnabled",
        FilterPropertyValue = false)]
    public string Gateway { get; set; }

    [SettingInfo(DisplayName = "Primary DNS", Category = "Static", FilterPropertyName = "DHCPEnabled",
        FilterPropertyValue = false)]
    public string PrimaryDNS { get; set; }

    [SettingInfo(DisplayName = "Secondary DNS", Category = "Static", FilterPropertyName = "DHCPEnabled",
        FilterPropertyValue = false)]
    public string SecondaryDNS { get; set; }

    [SettingInfo(DisplayName = "IPv6 DHCP", Category = "IPv6")]
    public bool IPv6DHCP { get; set; }

    [SettingInfo(DisplayName = "IPv6 Static Address", Category = "IPv6")]
    public bool IPv6Static { get; set; }

    /// <summary>
    /// The IPv6 static group keys on IPv6Static at true, not on the IPv6DHCP flag.
    /// </summary>
    [SettingInfo(DisplayName = "ServerIP", Category = "IPv6 Static", FilterPropertyName = "IPv6Static",
        FilterPropertyValue = true)]
    public string IPv6ServerIP { get; set; }

    /// <summary>
    /// This is a plain int, and nothing here checks its range.
    /// </summary>
    [SettingInfo(DisplayName = "IPv6 Prefix Length", Category = "IPv6 Static", FilterPropertyName = "IPv6Static",
        FilterPropertyValue = true)]
    public int IPv6PrefixLength { get; set; }

    [SettingInfo(DisplayName = "IPv6 Gateway", Category = "IPv6 Static", FilterPropertyName = "IPv6Static",
        FilterPropertyValue = true)]
    public string IPv6Gateway { get; set; }

    [SettingInfo(DisplayName = "IPv6 Primary DNS", Category = "IPv6 Static", FilterPropertyName = "IPv6Static",
        FilterPropertyValue = true)]
    public string IPv6PrimaryDNS { get; set; }

    [SettingInfo(DisplayName = "IPv6 Secondary DNS", Category = "IPv6 Static", FilterPropertyName = "IPv6Static",
        FilterPropertyValue = true)]
    public string IPv6SecondaryDNS { get; set; }

    /// <summary>
    /// This property is marked both Hidden and ReadOnly.
    /// </summary>
    [SettingInfo(DisplayName = "IPv6 Kernel Disabled", Category = "IPv6", Hidden = true, ReadOnly = true)]
    public bool IPv6KernelDisabled { get; set; }

    public string GetText()
    {
        // Only the IPv4 fields and the MAC appear here, and null strings print as empty. For
        // example, Name "eth0" with DHCPEnabled true and everything else null gives "eth0 - True -
        // -  -  -  -  - ".
        return $"{Name} - {DHCPEnabled} - {ServerIP} - {Subnet} - {Gateway} - {PrimaryDNS} - {SecondaryDNS} - {MAC}";
    }

    public override string ToString()
    {
        // The fixed text "Configure->" comes back whatever the adapter's data is.
        return "Configure->";
    }
}
