/*
 * Serializable user roles numbered 0 to 3 in declaration order, Administrator first.
 */
using System;

namespace MelviLix.Data
{
    [Serializable]
    public enum UserType
    {
        Administrator,
        SuperUser,
        User,
        Guest,
    }
}
