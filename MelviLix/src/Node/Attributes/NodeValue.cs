/*
 * Property attribute describing a node value for display: labels, a default, on-demand and
 * template options, an image, true/false texts, a unit and a numeric range.
 */
using System;

namespace MelviLix.Node.Attributes
{
    [Serializable]
    [AttributeUsage(AttributeTargets.Property)]
    public class NodeValue : Attribute
    {
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public bool ReadOnly { get; set; }
        public bool Hidden { get; set; }

        public object DefaultValue { get; set; }
        public bool OnDemand { get; set; }
        public string Template { get; set; }

        public string Image { get; set; }
        public string TextTrue { get; set; }
        public string TextFalse { get; set; }
        public string Unit { get; set; }

        /// <summary>
        /// Both bounds stay 0 unless set.
        /// </summary>
        public double MinValue { get; set; }
        public double MaxValue { get; set; }
    }
}
