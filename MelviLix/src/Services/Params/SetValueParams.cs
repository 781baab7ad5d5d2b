/*
 * Names an object and a value, carries a string value, nests further SetValueParams, and adds a
 * restart flag.
 */
using System.Runtime.Serialization;

namespace MelviLix.Services.Params;

[DataContract(Namespace = "WebService")]
public class SetValueParams
{
    [DataMember] public string objectName;
    [DataMember] public string valueName;
    [DataMember] public string value;
    [DataMember] public SetValueParams[] parameters;
    [DataMember] public bool restart;
}
