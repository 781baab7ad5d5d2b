/*
 * Exception with an optional message and no extra data, separate from the Matter serialization and
 * argument exceptions.
 */
using System;

namespace MelviLix.Drivers.Matter;

public class MatterServerNotConnectedException : Exception
{
    public MatterServerNotConnectedException(string message) : base(message)
    {
    }

    public MatterServerNotConnectedException()
    {
    }
}
