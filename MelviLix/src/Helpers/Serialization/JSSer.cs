/*
 * Converts objects to and from JSON text with Newtonsoft.Json through one shared settings object,
 * and converts DateTime values to and from millisecond counts since the Unix epoch. The stream
 * variants wrap the string methods and encode or decode as UTF-8.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Runtime.Serialization;

namespace MelviLix.Helpers.Serialization
{
    /// <summary>
    /// Serialize data to/from json string
    /// </summary>
    public static class JSSer
    {
        #region Public

        /// <summary>
        /// Subtracts the epoch and truncates fractional milliseconds when casting to long.
        /// DateTime.Kind is ignored, so no time-zone conversion takes place; for example, one and a
        /// half seconds after the epoch yields 1500.
        /// </summary>
        public static long GetJSTicks(DateTime time)
        {
            return (long)time.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds;
        }
        /// <summary>
        /// Reverses GetJSTicks; the result has DateTimeKind.Unspecified.
        /// </summary>
        public static DateTime TimeFromTicks(long ticks)
        {
            var date = new DateTime(1970, 1, 1);
            return date.AddMilliseconds(ticks);
        }
        public static string Serialize(object obj)
        {
            try
            {
                return JsonConvert.SerializeObject(obj, ClientSettings);
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc.Message);
                // The exception is only written to the console and then rethrown unchanged.
                throw;
            }
        }
        /// <summary>
        /// Unlike Serialize, a failure here is logged and swallowed, so a null return can mean
        /// either a failure or a JSON null.
        /// </summary>
        public static object Deserialize(string json, Type type)
        {
            try
            {
                return JsonConvert.DeserializeObject(json, type, ClientSettings);
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc);
            }
            return null;
        }
        /// <summary>
        /// This generic overload does not catch, so errors reach the caller.
        /// </summary>
        public static T Deserialize<T>(string data)
        {
            return JsonConvert.DeserializeObject<T>(data, ClientSettings);
        }
        public static Stream SerializeStreamJ(object obj)
        {
            string jsj = Serialize(obj);
            Stream stream = new MemoryStream(Encoding.UTF8.GetBytes(jsj));
            return stream;
        }
        public static object DeserializeStream(Stream str, Type type)
        {
            // Copies from the stream's current position to its end; the caller's stream is left
            // open.
            using var memoryStream = new MemoryStream();
            str.CopyTo(memoryStream);
            string val = Encoding.UTF8.GetString(memoryStream.ToArray());
            return Deserialize(val, type);
        }
        /// <summary>
        /// Ignoring Serializable attributes and ISerializable makes Json.NET use its normal
        /// member-based contracts for such types. The context string travels in the
        /// StreamingContext that serialization callbacks receive.
        /// </summary>
        public static JsonSerializerSettings GetSettings(string context)
        {
            return new JsonSerializerSettings
            {
                ContractResolver = new DefaultContractResolver
                {
                    IgnoreSerializableAttribute = true,
                    IgnoreSerializableInterface = true
                },
                Context = new StreamingContext(StreamingContextStates.All, context)
            };
        }
        /// <summary>
        /// Every method here uses this field. It is public and writable, so reassigning it changes
        /// all later calls.
        /// </summary>
        public static JsonSerializerSettings ClientSettings = GetSettings("Client");
        #endregion
    }
}
