/*
 * Data contract with two strings, Path and Notes.
 */
using System.Runtime.Serialization;

namespace MelviLix.Services.Params;

[DataContract(Namespace = "WebService")]
public class SetNodeNotesParams
{
    [DataMember] public string Path;
    [DataMember] public string Notes;
}
