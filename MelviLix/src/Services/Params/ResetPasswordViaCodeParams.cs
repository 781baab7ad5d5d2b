/*
 * Data contract with three strings: a username, a reset code and a new password.
 */
using System.Runtime.Serialization;

namespace MelviLix.Services.Params;

[DataContract(Namespace = "WebService")]
public class ResetPasswordViaCodeParams
{
    [DataMember] public string Username;
    [DataMember] public string ResetCode;
    [DataMember] public string NewPass;
}
