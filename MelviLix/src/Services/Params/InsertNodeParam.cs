/*
 * Data contract with path, array and index plus two bool flags; if the flags are missing from the
 * input, they stay false.
 */
using System.Runtime.Serialization;

namespace MelviLix.Services.Params;

[DataContract(Namespace = "WebService")]
public class InsertNodeParam
{
    [DataMember] public string path;
    [DataMember] public string array;
    [DataMember] public int index;
    [DataMember] public bool replaceMain;
    [DataMember] public bool replaceSubnodes;
}
