/*
 * Data contract with two strings, an object name and a control name.
 */
using System.Runtime.Serialization;

namespace MelviLix.Services.Params;

[DataContract(Namespace = "WebService")]
public class GetDeviceFormParams
{
    [DataMember] public string objectName;
    [DataMember] public string controlName;
}
