/*
 * Data contract with a user name, the old password, and the new password given twice.
 */
using System.Runtime.Serialization;

namespace MelviLix.Services.Params;

[DataContract(Namespace = "WebService")]
public class ChangeLoginCredentialsParams
{
    [DataMember] public string userName;
    [DataMember] public string oldPassword;
    [DataMember] public string newPassword;
    [DataMember] public string newPasswordRepeat;
}
