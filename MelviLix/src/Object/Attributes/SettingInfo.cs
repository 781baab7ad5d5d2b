/*
 * Property attribute with display, editing and template metadata for object settings, including a
 * default value, an alternate serialization name in OldSerName and a ClientOnly flag; unlike
 * NodeSetting it has no Init for copying another instance.
 */
using System;
using MelviLix.Helpers;

namespace MelviLix.Object.Attributes
{
    [Serializable]
    [AttributeUsage(AttributeTargets.Property)]
    public class SettingInfo : Attribute
    {
        public SettingInfo()
        {
            // Category defaults to General preceded by ten tab characters unless it is set
            // explicitly.
            Category = "\t\t\t\t\t\t\t\t\t\tGeneral";
        }
        

        public string DisplayName { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }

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
        public string OldSerName { get; set; }

        public bool ClientOnly { get; set; }

    }
}
