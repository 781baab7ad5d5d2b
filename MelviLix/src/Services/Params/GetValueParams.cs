/*
 * Marked Obsolete; its parameters array nests more GetValueParams, so a request can form a tree.
 */
using System.Runtime.Serialization;

namespace MelviLix.Services.Params;

[DataContract(Namespace = "WebService")]
[System.Obsolete("Use ASP.NET Core API instead")]
public class GetValueParams
{
    [DataMember] public string objectName;
    [DataMember] public string valueName;
    [DataMember] public GetValueParams[] parameters;
}
