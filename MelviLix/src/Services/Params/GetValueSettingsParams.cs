/*
 * Data contract with two strings, an object name and a value name.
 */
using System.Runtime.Serialization;

namespace MelviLix.Services.Params;

[DataContract(Namespace = "WebService")]
public class GetValueSettingsParams
{
    [DataMember] public string objectName;
    [DataMember] public string valueName;
}
