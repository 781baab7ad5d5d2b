/*
 * Refers to a value control template grouped by Type. Boolean, Double and Integer each map to a
 * fixed folder under the building node, which serves as BaseNode. ObjectName is the template's
 * name relative to that folder, and emptiness depends on Type alone. Init(valueData, defaultName)
 * picks the Type from the value's control type name and then runs the normal init. GetList offers
 * the folder's child names after a leading empty entry. Register is false, so no registrations
 * happen.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using MelviLix.Helpers.Serialization;
using MelviLix.Interfaces;
using MelviLix.Node.Attributes;
using MelviLix.Node.Common;
using MelviLix.Object.Attributes;
using MelviLix.References.Common;

namespace MelviLix.References
{
    [Serializable]
    public class ValueTemplateReference : ReferenceBase
    {
        public override bool Register => false;

        [JsonIgnore]
        public override NodeHost BaseNode
        {
            get
            {
                var buildNode = Host?.BuildingNode;
                return buildNode?.GetNode(GetBaseTemplatePath(), true);
            }
        }

        public string GetBaseTemplatePath()
        {
            if (Type == "Boolean") return "General\\Templates\\Controls\\Boolean";
            if (Type == "Double") return "General\\Templates\\Controls\\Double";
            if (Type == "Integer") return "General\\Templates\\Controls\\Integer";

            return "";
        }

        /// <summary>
        /// Example: "General\Templates\Controls\Double\Big" gives Type "Double" and ObjectName
        /// "Big". The bare folder path sets Type but leaves the name empty. An unmatched path keeps
        /// the previous Type and clears the name.
        /// </summary>
        public void SetFromPath(string path)
        {
            if (path.StartsWith("General\\Templates\\Controls\\Boolean")) Type = "Boolean";
            if (path.StartsWith("General\\Templates\\Controls\\Double")) Type = "Double";
            if (path.StartsWith("General\\Templates\\Controls\\Integer")) Type = "Integer";

            if (path.StartsWith("General\\Templates\\Controls\\Boolean\\"))
                ObjectName = path.Replace("General\\Templates\\Controls\\Boolean\\", "");
            else if (path.StartsWith("General\\Templates\\Controls\\Double\\"))
                ObjectName = path.Replace("General\\Templates\\Controls\\Double\\", "");
            else if (path.StartsWith("General\\Templates\\Controls\\Integer\\"))
                ObjectName = path.Replace("General\\Templates\\Controls\\Integer\\", "");
            else
            {
                ObjectName = "";
            }
        }

        public ValueTemplateReference()
        {
            ObjectName = "";
        }

        public ValueTemplateReference(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt)
        {
        }

        /// <summary>
        /// Loaded names are split like in SetFromPath, but an unmatched path is kept as is, and
        /// Type is set as a side effect. An empty loaded Type keeps the current Type.
        /// </summary>
        protected override object ConvertSetting(string name, object value)
        {
            if (name == "ObjectName")
                if (value is string p)
                {
                    if (p.StartsWith("General\\Templates\\Controls\\Boolean")) Type = "Boolean";
                    if (p.StartsWith("General\\Templates\\Controls\\Double")) Type = "Double";
                    if (p.StartsWith("General\\Templates\\Controls\\Integer")) Type = "Integer";

                    if (p.StartsWith("General\\Templates\\Controls\\Boolean\\"))
                        return p.Replace("General\\Templates\\Controls\\Boolean\\", "");
                    if (p.StartsWith("General\\Templates\\Controls\\Double\\"))
                        return p.Replace("General\\Templates\\Controls\\Double\\", "");
                    if (p.StartsWith("General\\Templates\\Controls\\Integer\\"))
                        return p.Replace("General\\Templates\\Controls\\Integer\\", "");

                    return p;
                }

            if (name == "Type")
                if (value is string p)
                {
                    if (string.IsNullOrEmpty(p))
                    {
                        return Type;
                    }
                }

            return value;
        }

        public override string ToString()
        {
            if (Empty) return "[Empty]";

            if (!Error) return ObjectName;
            return "[Error]" + ObjectName;
        }

        /// <summary>
        /// An empty ObjectName still counts as non-empty as long as Type is set.
        /// </summary>
        public override bool IsEmpty()
        {
            return string.IsNullOrEmpty(Type);
        }

        [SettingInfo]
        public string Type
        {
            get => _type;
            set
            {
                _type = value;
                OnPropertyChanged("BaseNode");
                OnPropertyChanged("TypePath");
                OnPropertyChanged("Type");
            }
        }

        public string TypePath => GetBaseTemplatePath();

        private string _type;

        /// <summary>
        /// Does nothing if the value has no host. A control type outside the three known ones
        /// clears the name and skips initialisation.
        /// </summary>
        public void Init(NodeValueData valueData, string defaultName)
        {
            var host = valueData.Host;
            if (host == null) return;

            this.Host = host;
            Type = GetDefaultTemplatePath(valueData.Controls);
            if (string.IsNullOrEmpty(Type))
            {
                ObjectName = "";
                return;
            }

            ObjectName = GetControlTemplates(defaultName);
            Init(host, null);
        }

        /// <summary>
        /// Maps a null or empty default name to "", and returns null only when Type is empty.
        /// </summary>
        private string GetControlTemplates(string defaultName)
        {
            if (string.IsNullOrEmpty(Type)) return null;
            if (string.IsNullOrEmpty(defaultName)) return "";
            return defaultName;
        }

        /// <summary>
        /// Only these three exact assembly-qualified control type names are recognised, and any
        /// other input gives "".
        /// </summary>
        public static string GetDefaultTemplatePath(string type)
        {
            if (type == "NORSAVANTheme.Controls.Boolean, NORSAVANTheme") return "Boolean";
            if (type == "NORSAVANTheme.Controls.Double, NORSAVANTheme") return "Double";
            if (type == "NORSAVANTheme.Controls.Integer, NORSAVANTheme") return "Integer";
            return "";
        }

        /// <summary>
        /// Resolves ObjectName against the given host's building node rather than against BaseNode,
        /// and returns null when no node is found.
        /// </summary>
        public IThemeControl GetControl(NodeHost host)
        {
            var buildNode = host?.BuildingNode;

            var controlNode = buildNode?.GetNode(ObjectName, true);
            if (controlNode == null) return null;

            var control = controlNode.GetControl();
            return control;
        }

        public List<string> GetList(NodeHost host)
        {
            var result = new List<string>();

            // An empty Type, or a missing folder, gives an empty list with no leading entry.
            if (!string.IsNullOrEmpty(Type))
            {
                var buildNode = host.BuildingNode;

                var controlNode = buildNode.GetNode(GetBaseTemplatePath(), true);
                if (controlNode != null)
                {
                    result.Add("");
                    foreach (var control in controlNode.GetChildren())
                    {
                        result.Add(control.Name);
                    }
                }
            }

            return result;
        }
    }
}
