/*
 * JsonException subtype for failed Matter object conversions, so handlers that catch JsonException
 * also receive it. The two-argument constructor keeps the underlying error as InnerException.
 */
using System;
using Newtonsoft.Json;

namespace MelviLix.Drivers.Matter;

public class MatterObjectSerializationException : JsonException
{
    public MatterObjectSerializationException(string message) : base(message)
    {
    }

    public MatterObjectSerializationException(string message, Exception innerException) : base(message,
        innerException)
    {
    }

    public MatterObjectSerializationException()
    {
    }
}
