using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace MelviLix.Client.Helpers
{
    /// <summary>
    /// The UDP discovery wire format shared by ServerDiscoveryClient and the server that answers
    /// it. A request is a datagram whose first four bytes hold REQUESTIDENTIFIER. The answer holds
    /// RESPONSEIDENTIFIER in its first four bytes, followed by ObjectToByteArray of the string
    /// "user\tlocation". Integers are written little-endian.
    /// </summary>
    public static class ServerDiscoveryCommon
    {
        public const int REQUESTIDENTIFIER = 0x4E535251;
        public const int RESPONSEIDENTIFIER = 0x4E535241;

        public static void WriteIntToByteArray(byte[] array, int offset, int value)
        {
            array[offset] = (byte)value;
            array[offset + 1] = (byte)(value >> 8);
            array[offset + 2] = (byte)(value >> 16);
            array[offset + 3] = (byte)(value >> 24);
        }

        public static int ReadIntFromByteArray(byte[] array, int offset)
        {
            return array[offset] | (array[offset + 1] << 8) | (array[offset + 2] << 16) | (array[offset + 3] << 24);
        }

        public static byte[] ObjectToByteArray(object obj)
        {
            using (var stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, obj);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Reads one object written by ObjectToByteArray; bytes after it (the rest of a receive
        /// buffer) are ignored. The answer carries a string, which needs no type binding, so the
        /// binder refuses every type a datagram might name.
        /// </summary>
        public static object ByteArrayToObject(byte[] array)
        {
            using (var stream = new MemoryStream(array))
            {
                return new BinaryFormatter { Binder = new NoTypesBinder() }.Deserialize(stream);
            }
        }

        private sealed class NoTypesBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                throw new SerializationException("Discovery answers carry no type: " + typeName);
            }
        }
    }
}
