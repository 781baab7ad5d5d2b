/*
 * Serializable license states: Valid is zero, followed by five other states.
 */
using System;
namespace MelviLix.Data
{
    [Serializable]
    public enum License2Status
    {
        Valid,
        NotRegistered,
        Exceeded,
        SignatureError,
        WrongID,
        Revoked
    }
}
