using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using MelviLix.Dtos;
using MelviLix.Helpers.Instance;
using MelviLix.Helpers.Namespace;
using MelviLix.Helpers.Serialization;
using MelviLix.Helpers.Serialization.Converters;
using MelviLix.Interfaces;
using MelviLix.NameSpace;

namespace MelviLix.Node.Common
{
    /// <summary>
    /// One node of the configuration tree. It wraps one <see cref="NodeBase"/> (NodeObject) and
    /// holds the subnodes. The root has the path "", its children "A", their children "A\B".
    /// Enumerating a host yields every node of its subtree, the host itself first.
    /// </summary>
    [Serializable]
    [System.Text.Json.Serialization.JsonConverter(typeof(NodeHostConverter))]
    public partial class NodeHost : IEnumerable<NodeHost>, IBuilding
    {
        public const char PathSeparator = '\\';

        private const string BuildingType = "NORSAVANGeneral.Building, NORSAVANGeneral";
        private const string ThemesType = "NORSAVANGeneral.Themes, NORSAVANGeneral";
        private const string UsersType = "NORSAVANGeneral.Users, NORSAVANGeneral";
        private const string TranslationsType = "NORSAVANGeneral.Translations, NORSAVANGeneral";
        private const string ImagesPath = "General\\Files\\Images";
        private const string ColorsPath = "General\\Templates\\Colors";

        private NodeBase mNodeObject;
        private List<NodeHost> mNodes = new List<NodeHost>();

        [NonSerialized]
        private NodeHost mParent;

        [NonSerialized]
        private IConfig mConfig;

        public NodeHost()
        {
        }

        /// <summary>
        /// Builds a node from its database record. The stored node object keeps its own type; a
        /// type that no loaded assembly defines becomes the placeholder node that keeps the JSON.
        /// </summary>
        public NodeHost(NodeItemDto dto)
        {
            Id = dto.Id;
            Guid = dto.Guid;
            Name = dto.Name;
            Notes = dto.Notes;
            MediaPath = dto.MediaPath;
            if (dto is NodeItemConfigDto configDto)
            {
                HasReferencesInError = configDto.HasReferencesInError;
            }

            mNodeObject = ReadNodeObject(dto.NodeObjectSerialized, NorsavanSerializer.DbOptions);
        }

        #region Properties

        public long? Id { get; set; }

        public Guid Guid { get; set; }

        public string Name { get; set; }

        public string Notes { get; set; }

        /// <summary>
        /// Relative path of the node's media file on the controller.
        /// </summary>
        public string MediaPath { get; set; }

        /// <summary>
        /// The node object. Setting it binds the object to this host.
        /// </summary>
        public NodeBase NodeObject
        {
            get => mNodeObject;
            set
            {
                mNodeObject = value;
                if (mNodeObject != null)
                {
                    mNodeObject.Host = this;
                }
            }
        }

        public string NodeObjectType => NodeObject?.TypeString;

        public NodeTypeInfo NodeTypeInfo => NodeObject?.TypeData ?? (NodeObjectType == null ? null : NamespaceBrowser.GetNodeTypeInfo(NodeObjectType));

        public NodeHost Parent
        {
            get => mParent;
            set => mParent = value;
        }

        public List<NodeHost> Nodes
        {
            get => mNodes;
            set => mNodes = value ?? new List<NodeHost>();
        }

        /// <summary>
        /// The configurator that shows this tree; null on the controller. Unset hosts use their
        /// parent's.
        /// </summary>
        public IConfig Config
        {
            get => mConfig ?? mParent?.Config;
            set => mConfig = value;
        }

        /// <summary>
        /// The controller running this tree; null when no server runs in this process.
        /// </summary>
        public IServer Server => NORSAVANServerInstance.Server;

        public DateTime LastSettingChange { get; set; }

        public string Path
        {
            get
            {
                if (mParent == null)
                {
                    return "";
                }

                string parentPath = mParent.Path;
                return string.IsNullOrEmpty(parentPath) ? Name : parentPath + PathSeparator + Name;
            }
        }

        #endregion

        #region Well-known nodes

        /// <summary>
        /// The root of the tree.
        /// </summary>
        public NodeHost MainNode
        {
            get
            {
                NodeHost current = this;
                while (current.mParent != null)
                {
                    current = current.mParent;
                }

                return current;
            }
        }

        /// <summary>
        /// The nearest host holding the building node, else the root.
        /// </summary>
        public NodeHost BuildingNode
        {
            get
            {
                for (NodeHost current = this; current != null; current = current.mParent)
                {
                    if (current.NodeObjectType == BuildingType)
                    {
                        return current;
                    }
                }

                return MainNode;
            }
        }

        /// <summary>
        /// The region the building node sets for number and date formats; null when it sets none.
        /// </summary>
        public System.Globalization.CultureInfo Region => (BuildingNode.NodeObject as IBuilding)?.Region;

        public NodeHost ImagesHost => BuildingNode.GetNode(ImagesPath, true);

        public NodeHost ColorsHost => BuildingNode.GetNode(ColorsPath, true);

        public NodeHost ThemesHost => BuildingNode.FindFirstOfType(ThemesType);

        public NodeHost UsersHost => BuildingNode.FindFirstOfType(UsersType);

        public NodeHost TranslationsHost => BuildingNode.FindFirstOfType(TranslationsType);

        /// <summary>
        /// The node of the given type nearest to this one (breadth first), this one included.
        /// </summary>
        private NodeHost FindFirstOfType(string typeString)
        {
            var pending = new Queue<NodeHost>();
            pending.Enqueue(this);
            while (pending.Count > 0)
            {
                NodeHost current = pending.Dequeue();
                if (current.NodeObjectType == typeString)
                {
                    return current;
                }

                foreach (NodeHost node in current.mNodes.ToList())
                {
                    pending.Enqueue(node);
                }
            }

            return null;
        }

        #endregion

        #region Tree

        public void AddChild(NodeHost child)
        {
            child.mParent = this;
            mNodes.Add(child);
        }

        public List<NodeHost> GetNodes()
        {
            return new List<NodeHost>(mNodes);
        }

        public List<NodeHost> GetChildren()
        {
            return GetNodes();
        }

        /// <summary>
        /// This node and every node below it, depth first.
        /// </summary>
        public List<NodeHost> GetSubnodes()
        {
            return this.ToList();
        }

        public int GetNodeCount()
        {
            return mNodes.Count;
        }

        public int GetIndexOf(NodeHost node)
        {
            return mNodes.IndexOf(node);
        }

        /// <summary>
        /// Finds the node at a path relative to this node; "" is this node. Without an exact
        /// match the deepest node reached along the path is returned.
        /// </summary>
        public NodeHost GetNode(string path)
        {
            return GetNode(path, false);
        }

        /// <summary>
        /// Finds the node at a path relative to this node; "" is this node. With
        /// <paramref name="exactMatch"/> a path that does not resolve gives null, otherwise the
        /// deepest node reached along the path.
        /// </summary>
        public NodeHost GetNode(string path, bool exactMatch)
        {
            NodeHost current = this;
            if (string.IsNullOrEmpty(path))
            {
                return current;
            }

            foreach (string name in path.Split(PathSeparator))
            {
                NodeHost next = current.mNodes.FirstOrDefault(x => x.Name == name);
                if (next == null)
                {
                    return exactMatch ? null : current;
                }

                current = next;
            }

            return current;
        }

        /// <summary>
        /// The nearest ancestor whose node object is of the given type (or derives from it).
        /// </summary>
        public NodeHost GetParentNode(Type type)
        {
            if (type == null)
            {
                return null;
            }

            for (NodeHost current = mParent; current != null; current = current.mParent)
            {
                if (current.NodeObject != null && type.IsInstanceOfType(current.NodeObject))
                {
                    return current;
                }
            }

            return null;
        }

        public IEnumerator<NodeHost> GetEnumerator()
        {
            yield return this;
            foreach (NodeHost node in mNodes.ToList())
            {
                foreach (NodeHost sub in node)
                {
                    yield return sub;
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            mNodes ??= new List<NodeHost>();
            // A legacy file may name a node type no loaded plugin defines; TypeNameConverter binds it to object.
            if (mNodeObject != null && !typeof(NodeBase).IsAssignableFrom(mNodeObject.GetType())) mNodeObject = null;
            foreach (NodeHost node in mNodes)
            {
                node.mParent = this;
            }
        }

        public override string ToString()
        {
            return Name;
        }

        #endregion
    }
}
