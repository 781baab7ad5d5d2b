/*
 * Lists seven license states: Valid, plus six others such as Revoked or UsersExceeded.
 */
using BrideRia.Data;
using BrideRia.Data.Users;

namespace BrideRia.Data;

[Serializable]
public enum License2Status
{
    Valid, NotRegistered, UsersExceeded, SignatureError, WrongID, Revoked, NodesExceeded
}
