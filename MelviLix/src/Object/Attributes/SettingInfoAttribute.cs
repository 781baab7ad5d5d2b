/*
 * Marks a property as a setting and carries its editor metadata. This covers display text,
 * default, validation, editor and filters, template and translation flags, alternate names for
 * older data, and whether the setting is client-only.
 */
using System;

namespace MelviLix.Object.Attributes
{
    [Serializable]
    [AttributeUsage(AttributeTargets.Property)]
    public class SettingInfoAttribute : Attribute
    {
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public object DefaultValue { get; set; }
        public string Validator { get; set; }
        public bool PasswordField { get; set; }
        public string Editor { get; set; }
        public string ConfigControl { get; set; }
        public string FilterPropertyName { get; set; }
        public object FilterPropertyValue { get; set; }
        public bool ReadOnly { get; set; }
        public bool Hidden { get; set; }
        public string ObjectReferenceTypeFilter { get; set; }
        public bool Translate { get; set; }
        public bool TemplateIgnore { get; set; }
        public bool TemplateSettable { get; set; }
        /// <summary>
        /// Semicolon-separated earlier names, e.g. "Old;Older", accepted by GenericObject when
        /// reading JSON.
        /// </summary>
        public string OldSerName { get; set; }
        /// <summary>
        /// When true, GenericObject leaves the setting out of binary data and out of JSON written
        /// for the Db context.
        /// </summary>
        public bool ClientOnly { get; set; }
        public bool FodyInclude { get; set; }

        /// <summary>
        /// Group the setting info in the Config Editor
        /// </summary>
        public string Category { get; set; } = "\t\t\t\t\t\t\t\t\t\tGeneral";

        public SettingInfoAttribute()
        {
        }
    }
}
