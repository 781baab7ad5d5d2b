/*
 * Exception for a command argument that is missing or cannot be cast to the requested type; it
 * carries only a message.
 */
using System;

namespace MelviLix.Drivers.Matter;

public class CommandMessageArgumentReadException : Exception
{
    public CommandMessageArgumentReadException(string message) : base(message)
    {
    }

    public CommandMessageArgumentReadException()
    {
    }
}
