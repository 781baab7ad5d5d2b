/*
 * Data contract with three strings: Path, Name and Node.
 */
using System.Runtime.Serialization;

namespace MelviLix.Services.Params;

[DataContract(Namespace = "WebService")]
public class AddSubnodeParams
{
    [DataMember] public string Path;
    [DataMember] public string Name;
    [DataMember] public string Node;
}
