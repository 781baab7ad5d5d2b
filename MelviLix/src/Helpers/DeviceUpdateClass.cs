/*
 * Serializable data shapes for node state: property updates, error lists, theme panels and theme
 * trees. NodeDataClass moves data both ways with a NodeHost. GetData takes a snapshot of a host's
 * path, parent path, references, node object and current property values. SetData writes only the
 * references, node object and files back onto a host. ThemeNodeHostWeb holds a tree by nesting
 * itself through Nodes, and GetThemeClass pairs such a root with a translation map.
 */
using MelviLix.Dtos;
using MelviLix.Helpers.Serialization.Converters;
using MelviLix.Interfaces;
using MelviLix.Node.Attributes;
using MelviLix.Node.Common;
using MelviLix.References.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;

namespace MelviLix.Helpers
{
    [Serializable]
    public class PropertyUpdateClass
    {
        public string DeviceName { get; set; }
        public string PropertyName { get; set; }

        /// <summary>
        /// Value is declared as object, which gives the serializer no concrete type to work from,
        /// so a custom converter handles it.
        /// </summary>
        [JsonConverter(typeof(TypePreservingConverter))]
        public object Value { get; set; }

        public PropertyUpdateClass() { }

        public PropertyUpdateClass(string deviceName, string propertyName, object value, string valueType)
        {
            DeviceName = deviceName;
            PropertyName = propertyName;
            Value = value;
        }

        /// <summary>
        /// DeviceName stays null with this overload.
        /// </summary>
        public PropertyUpdateClass(string propertyName, object value, string valueType)
        {
            PropertyName = propertyName;
            Value = value;
        }
    }

    [Serializable]
    public class NodeDataClass
    {
        public string Path { get; set; }
        public string Parent { get; set; }
        public DateTime LastSubnodeChange { get; set; }
        public NodeBase NodeObject { get; set; }
        public List<UsageBaseInfo> ReferencesInfo { get; set; }
        public List<IThemeControl> Controls { get; set; }
        public List<Data.NodeFile> NodeFiles { get; set; }
        public List<NodeValueDataDto> NodeValues { get; set; }
        /// <summary>
        /// This is a plain field defaulting to false, and neither GetData nor SetData reads or sets
        /// it.
        /// </summary>
        public bool RestartRequired = false;

        /// <summary>
        /// Only ReferencesInfo, NodeObject and NodeFiles are copied onto the host; Path, Parent,
        /// Controls and NodeValues are not written back.
        /// </summary>
        public void SetData(Node.Common.NodeHost nh)
        {
            nh.ReferencesInfo = ReferencesInfo;
            nh.NodeObject = NodeObject;
            nh.NodeFiles = NodeFiles;
        }

        public void GetData(Node.Common.NodeHost dev)
        {
            Path = dev.Path;
            // A host without a parent gets an empty string instead of null, so Parent is never
            // null after GetData.
            if (dev.Parent is not null)
            {
                Parent = dev.Parent.Path;
            }
            else
            {
                Parent = "";
            }

            ReferencesInfo = dev.GetReferencesInfo();
            NodeObject = dev.NodeObject;
            // Each value is read by reflection from NodeObject at call time, so the list is a
            // snapshot, and its metadata is copied alongside. This requires dev.NodeObject to be
            // non-null.
            NodeValues = NodeObject.NodeValues.Select(x => new NodeValueDataDto
            {
                Name = x.Name,
                ValueType = x.ValueType,
                Value = x.PropertyInfo.GetValue(NodeObject),
                LastChange = x.LastChange,
                Template = x.Template,
                Image = x.Image,
                TextTrue = x.TextTrue,
                TextFalse = x.TextFalse,
                Unit = x.Unit,
                MinValue = x.MinValue,
                MaxValue = x.MaxValue,
                DecimalPlaces = x.DecimalPlaces,
                Descriptions = x.Descriptions,
                UnitEdit = x.UnitEdit
            }).ToList();
        }
    }

    [Serializable]
    public class ErrorUpdateClass
    {
        public string Path { get; set; }
        public List<ReferenceBase> ErrorList { get; set; }

        public ErrorUpdateClass()
        {
        }
    }

    [Serializable]
    public class ThemeUpdateClass
    {
        public string Path { get; set; }
        public IThemePanel ThemeObject { get; set; }

        public ThemeUpdateClass()
        {
        }
    }

    [Serializable]
    public class GetThemeClass
    {
         public ThemeNodeHostWeb Host { get; set; }
         public Dictionary<string, string> Translations { get; set; }
    }

    [Serializable]
    public class ThemeNodeHostWeb
    {
        public string Path;
        public string Text;
        public bool Hidden;
        public References.ImageReference Image;
        public string NodeObjectType;
        public NodeBase ThemeObject;
        public bool Admin;

        /// <summary>
        /// Nodes starts as an empty list, so a leaf has no children rather than null.
        /// </summary>
        public List<ThemeNodeHostWeb> Nodes = new ();

        public ThemeNodeHostWeb()
        {
        }
    }
}
