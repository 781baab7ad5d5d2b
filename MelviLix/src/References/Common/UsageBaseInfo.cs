/*
 * Records one counted use of a reference: the constructor copies the reference's info text, its
 * host path and a starting count of 1, and ToString shows the text with that count.
 */
using System;
using System.Text.Json.Serialization;

namespace MelviLix.References.Common
{
    [Serializable]
    public class UsageBaseInfo
    {
        ///<summary>This is not updated by default and only useful as long as the haystack is not changed</summary>
        public String SourcePath { get; set; }
        [JsonIgnore]
        public ReferenceBase Reference { get; set; }
        public int Count { get; set; }
        public string InfoString { get; set; }

        public override string ToString()
        {
            var countString = Count == 1 ? "usage" : "usages";
            return $"{InfoString} ({Count} {countString})";
        }

        public UsageBaseInfo() { }

        public UsageBaseInfo(ReferenceBase reference)
        {
            Reference = reference;
            InfoString = Reference.ToInfoString();
            // Removes every occurrence of the object name and its dot, so "Obj.Prop" shows as
            // "Prop".
            InfoString = InfoString.Replace(Reference.ObjectName + ".", "");
            SourcePath = Reference.Host.Path;
            Count = 1;
        }
    }
}
