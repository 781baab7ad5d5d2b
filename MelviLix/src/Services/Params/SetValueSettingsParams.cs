/*
 * Data contract with four strings: object name, value name, setting name and the value itself.
 */
using System.Runtime.Serialization;

namespace MelviLix.Services.Params;

[DataContract(Namespace = "WebService")]
public class SetValueSettingsParams
{
    [DataMember] public string objectName;
    [DataMember] public string valueName;
    [DataMember] public string settingName;
    [DataMember] public string value;
}
