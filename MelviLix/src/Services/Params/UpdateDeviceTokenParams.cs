/*
 * Data contract with two strings, OldToken and NewToken.
 */
using System.Runtime.Serialization;

namespace MelviLix.Services.Params;
[DataContract(Namespace = "WebService")]
public class UpdateDeviceTokenParams
{
    [DataMember] public string OldToken;
    [DataMember] public string NewToken;
}
