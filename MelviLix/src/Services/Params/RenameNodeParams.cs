/*
 * Data contract with two strings, Path and Name.
 */
using System.Runtime.Serialization;

namespace MelviLix.Services.Params;

[DataContract(Namespace = "WebService")]
public class RenameNodeParams
{
    [DataMember] public string Path;
    [DataMember] public string Name;
}
