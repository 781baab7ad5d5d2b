/*
 * Property attribute describing how a node setting is shown and edited: labels, category,
 * validator and editor names, filters, read-only and hidden flags, and template and restart
 * options. Init, which the protected copy constructor also uses, copies every property from
 * another instance, so a derived attribute can take over a setting's metadata.
 */
using System;
using MelviLix.Helpers;

namespace MelviLix.Node.Attributes
{
    [Serializable]
    [AttributeUsage(AttributeTargets.Property)]
    public class NodeSetting : Attribute
    {
        public NodeSetting()
        {
            // The default category is the text General preceded by ten tab characters; an explicit
            // Category or a later Init replaces it.
            Category = "\t\t\t\t\t\t\t\t\t\tGeneral";
        }
        protected NodeSetting(NodeSetting car)
        {
            Init(car);
        }

        /// <summary>
        /// Assignments are by reference, so FilterPropertyValue ends up shared with the source
        /// attribute; a property added to this class needs its own line here, or copies will lose
        /// it.
        /// </summary>
        public void Init(NodeSetting car)
        {
            DisplayName = car.DisplayName;
            Description = car.Description;
            Category = car.Category;
            Validator = car.Validator;
            PasswordField = car.PasswordField;
            FilterPropertyName = car.FilterPropertyName;
            FilterPropertyValue = car.FilterPropertyValue;
            ObjectReferenceTypeFilter = car.ObjectReferenceTypeFilter;
            Editor = car.Editor;
            ConfigControl = car.ConfigControl;
            ObjectListTypeFilter = car.ObjectListTypeFilter;
            ObjectListShowFilter = car.ObjectListShowFilter;
            ReadOnly = car.ReadOnly;
            Hidden = car.Hidden;
            TemplateIgnore = car.TemplateIgnore;
            TemplateSettable = car.TemplateSettable;
            Translate = car.Translate;
            NoRestart = car.NoRestart;
        }

        public string DisplayName { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }

        public string Validator { get; set; }
        public bool PasswordField { get; set; }
        public string Editor { get; set; }

        public string ConfigControl { get; set; }
        public string FilterPropertyName { get; set; }
        public object FilterPropertyValue { get; set; }
        public bool ReadOnly { get; set; }
        public bool Hidden { get; set; }

        public string ObjectListTypeFilter { get; set; }
        public ShowFilter ObjectListShowFilter { get; set; }

        public string ObjectReferenceTypeFilter { get; set; }

        public bool Translate { get; set; }
        public bool TemplateIgnore { get; set; }
        public bool TemplateSettable { get; set; }
        public bool NoRestart { get; set; }
    }
}
