/*
 * Data contract with a source Path, a TargetPath and an int Index.
 */
using System.Runtime.Serialization;

namespace MelviLix.Services.Params;

[DataContract(Namespace = "WebService")]
public class MoveNodeParams
{
    [DataMember] public string Path;
    [DataMember] public string TargetPath;
    [DataMember] public int Index;
}
