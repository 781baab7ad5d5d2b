using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace MelviLix.Helpers
{
    public static class ByteArrayUtil
    {
        /// <summary>
        /// Deep copy of a [Serializable] object graph through binary serialization.
        /// </summary>
        public static object GetObjectClone(object obj)
        {
            if (obj == null)
            {
                return null;
            }
            var formatter = new BinaryFormatter { Context = new StreamingContext(StreamingContextStates.Clone) };
            using (var stream = new MemoryStream())
            {
                formatter.Serialize(stream, obj);
                stream.Position = 0;
                return formatter.Deserialize(stream);
            }
        }

        /// <summary>
        /// True when both arrays are null or hold the same bytes.
        /// </summary>
        public static bool Compare(byte[] a, byte[] b)
        {
            if (a == null || b == null)
            {
                return a == b;
            }
            return a.SequenceEqual(b);
        }
    }
}
