/*
 * Converts a JToken to T with ToObject. It returns default for a null reference, a JSON null or an
 * undefined token, and wraps conversion errors in MatterObjectSerializationException, whose
 * message includes the token's JSON and whose inner exception is the original error.
 */
using System;
using Newtonsoft.Json.Linq;

namespace MelviLix.Drivers.Matter
{
    public static class JTokenExtensions
    {
        public static T To<T>(this JToken jsonToken)
        {
            try
            {
                return jsonToken == null || jsonToken.Type == JTokenType.Null ||
                       jsonToken.Type == JTokenType.Undefined
                    ? default
                    : jsonToken.ToObject<T>();
            }
            catch (Exception e)
            {
                throw new MatterObjectSerializationException(
                    $"Failed to deserialize to {typeof(T)} from json: {jsonToken}", e);
            }
        }
    }
}
