/*
 * Holds the result of a processed request: Status and DataLength form the JSON header, while the
 * payload stream stays out of the JSON. On the sending side, SetStream or SetString fills Stream
 * and DataLength. On the receiving side, Init creates an empty buffer that OnDataMessage fills
 * until DataLength bytes have arrived, and then StreamEnd fires.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace MelviLix.Services.WebRTC
{
    public class WebRTCResponse
    {
        public bool Status { get; set; }

        [JsonIgnore]
        public Stream Stream;

        public long DataLength { get; set; }

        [JsonIgnore] public string Name { get; set; }

        [JsonIgnore]
        public Action Completed;

        [JsonIgnore]
        public Action StreamEnd;

        /// <summary>
        /// Only when we expected steam type response, so we are receiving stream
        /// </summary>
        public void Init()
        {
            Stream = new MemoryStream();
        }

        /// <summary>
        /// We want stream as result and we have stream.
        /// </summary>
        /// <param name="str"></param>
        public void SetStream(Stream str)
        {
            Stream = str;
            if (Stream != null)
            {
                Stream.Position = 0;
                DataLength = Stream.Length;
            }
        }

        public void SetString(string rs)
        {
            // The text is UTF-8 encoded, so DataLength counts bytes rather than characters: "é"
            // gives 2.
            Stream = new MemoryStream(Encoding.UTF8.GetBytes(rs)) { Position = 0 };
            DataLength = Stream.Length;
        }

        public void OnDataMessage(byte[] bytes)
        {
            // Init must have run first, and completion needs the write position to reach
            // DataLength exactly.
            if (DataLength > 0)
            {
                Stream.Write(bytes, 0, bytes.Length);
                if (Stream.Position == DataLength)
                {
                    Stream.Position = 0;
                    StreamEnd?.Invoke();
                }
            }
        }
    }
}
