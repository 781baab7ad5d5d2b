/*
 * Data contract that carries a single string, controlID.
 */
using System.Runtime.Serialization;

namespace MelviLix.Services.Params;

[DataContract(Namespace = "WebService")]
public class GetControlParams
{
    [DataMember] public string controlID;
}
