/*
 * Data contract with a path, an array name, an int index and a source path.
 */
using System.Runtime.Serialization;

namespace MelviLix.Services.Params;

[DataContract(Namespace = "WebService")]
public class AddSubnodeCopyParams
{
    [DataMember] public string path;
    [DataMember] public string array;
    [DataMember] public int index;
    [DataMember] public string sourcePath;
}
