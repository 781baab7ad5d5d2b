/*
 * Data contract with two strings, a Path and a Name.
 */
using System.Runtime.Serialization;

namespace MelviLix.Services.Params;

[DataContract(Namespace = "WebService")]
public class GetDataFileParam
{
    [DataMember] public string Path;
    [DataMember] public string Name;
}
