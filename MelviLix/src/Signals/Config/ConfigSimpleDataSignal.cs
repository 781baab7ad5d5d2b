/*
 * Carries a stream's full content as Base64 text, together with a path and, optionally, a name, in
 * properties marked with SettingInfo. Both stream constructors copy the stream into memory and
 * encode the bytes, so the object holds a text snapshot rather than the stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MelviLix.Object;
using MelviLix.Object.Attributes;
using MelviLix.Object.Namespace;
using Newtonsoft.Json;

namespace MelviLix.Signals.Config
{
    public class ConfigSimpleDataSignal : SimpleObject
    {
        [SettingInfo]
        public string Path { get; set; }
        [SettingInfo]
        public string Name { get; set; }
        [SettingInfo]
        public string Stream64 { get; set; }

        public ConfigSimpleDataSignal()
        {
        }

        /// <summary>
        /// Name is left null by this overload.
        /// </summary>
        public ConfigSimpleDataSignal(string path, Stream stream)
        {
            Path = path;
            using (var ms = new MemoryStream())
            {
                // Copies from the stream's current position to its end; the caller's stream is
                // neither rewound nor disposed. The whole content is held in memory as bytes and
                // again as text.
                stream.CopyTo(ms);
                var streamBytes = ms.ToArray();
                Stream64 = Convert.ToBase64String(streamBytes);
            }
        }

        public ConfigSimpleDataSignal(string path, string name, Stream stream)
        {
            Path = path;
            Name = name;
            Stream64 = StreamToBase64(stream);
        }
        
        private string StreamToBase64(Stream stream)
        {
            using (var ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                var streamBytes = ms.ToArray();
                return Convert.ToBase64String(streamBytes);
            }
        }
    }
}
