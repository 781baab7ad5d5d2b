/*
 * Captures a reference's info string and its host's path when it is constructed, and keeps the
 * reference object itself out of JSON.
 */
using System;
using System.Text.Json.Serialization;

namespace MelviLix.References.Common
{
    [Serializable]
    public class ReferenceBaseInfo
    {
        public ReferenceBaseInfo()
        {
        }

        public ReferenceBaseInfo(ReferenceBase reference)
        {
            Reference = reference;
            InfoString = Reference.ToInfoString();
            // The reference must already have a Host, because its Path is read here directly.
            SourcePath = Reference.Host.Path;
        }

        [JsonIgnore]
        public ReferenceBase Reference { get; set; }

        public string SourcePath { get; set; }

        public string InfoString { get; set; }

        public override string ToString()
        {
            return InfoString;
        }
    }
}
