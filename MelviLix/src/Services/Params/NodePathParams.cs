/*
 * Two small data contracts in the WebService namespace: one holds a string Path, the other a long
 * Id.
 */
using System.Runtime.Serialization;

namespace MelviLix.Services.Params;

[DataContract(Namespace = "WebService")]
public class NodePathParams
{
    [DataMember] public string Path;
}

[DataContract(Namespace = "WebService")]
public class NodeIdParams
{
    [DataMember] public long Id;
}
