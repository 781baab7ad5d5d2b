/*
 * Data contract that carries one string, Path.
 */
using System.Runtime.Serialization;

namespace MelviLix.Services.Params;

[DataContract(Namespace = "WebService")]
public class RemoveNodeParams
{
    [DataMember] public string Path;
}
