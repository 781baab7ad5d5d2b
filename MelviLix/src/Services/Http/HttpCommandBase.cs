using System;
using System.Collections.Generic;
using System.IO;

namespace MelviLix.Services.Http
{
    /// <summary>
    /// One HTTP message read from a connection: the header block is read up to the empty line
    /// and handed to <see cref="ParseHeaders"/>; body bytes that arrived with it wait in
    /// <see cref="Buffer"/> (<see cref="DataReceived"/> of them) for the reader of the content.
    /// </summary>
    public abstract class HttpCommandBase
    {
        /// <summary>Socket buffer size and the size of the header and content buffers.</summary>
        public static int BufferSize => 1024 * 64;

        private static readonly byte[] HeaderEnd = { 13, 10, 13, 10 };

        public byte[] HeaderBuffer = new byte[BufferSize];
        public int HeaderLength;

        public Dictionary<string, string> Headers = new Dictionary<string, string>();
        public int ContentLength;
        public string ContentType = "";

        /// <summary>Body bytes in <see cref="Buffer"/> not yet consumed.</summary>
        public int DataReceived;
        public byte[] Buffer = new byte[BufferSize];

        public Stream Stream;
        public HttpContext CurrentContext;

        /// <summary>Fills <see cref="Headers"/> and the fields taken from them out of <see cref="HeaderBuffer"/>.</summary>
        public abstract void ParseHeaders();

        /// <summary>
        /// Reads the next message header from the stream. When the connection ends or the header
        /// does not fit the buffer, <see cref="Headers"/> stays empty.
        /// </summary>
        public void FromStream(Stream stream, HttpContext context)
        {
            Stream = stream;
            CurrentContext = context;

            var read = 0;
            var end = -1;
            while (end < 0 && read < HeaderBuffer.Length)
            {
                var count = stream.Read(HeaderBuffer, read, HeaderBuffer.Length - read);
                if (count <= 0)
                    return;
                // Search again from the last bytes of the previous chunk: the terminator may straddle chunks.
                var from = Math.Max(0, read - HeaderEnd.Length + 1);
                read += count;
                end = IndexOfHeaderEnd(HeaderBuffer, from, read);
            }
            if (end < 0)
                return;

            HeaderLength = end;
            DataReceived = read - (end + HeaderEnd.Length);
            if (DataReceived > 0)
                Array.Copy(HeaderBuffer, end + HeaderEnd.Length, Buffer, 0, DataReceived);

            ParseHeaders();
        }

        private static int IndexOfHeaderEnd(byte[] buffer, int from, int length)
        {
            for (var i = from; i <= length - HeaderEnd.Length; i++)
            {
                if (buffer[i] == HeaderEnd[0] && buffer[i + 1] == HeaderEnd[1] && buffer[i + 2] == HeaderEnd[2] && buffer[i + 3] == HeaderEnd[3])
                    return i;
            }
            return -1;
        }
    }
}
