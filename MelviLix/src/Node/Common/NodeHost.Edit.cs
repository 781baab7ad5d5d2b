using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using MelviLix.Helpers;
using MelviLix.Helpers.Serialization;
using MelviLix.Interfaces;
using MelviLix.Services.Params;

namespace MelviLix.Node.Common
{
    /// <summary>
    /// Initialisation and edits of the tree. In a configurator (a host with a Config holding a
    /// connection) an edit is first sent to the controller and applied locally only when the
    /// controller accepted it; on the controller (Server set) the edit is stored through the
    /// server.
    /// </summary>
    public partial class NodeHost
    {
        #region Initialisation

        /// <summary>
        /// Binds this subtree to the configurator <paramref name="config"/> (null on the
        /// controller) and initialises every node object: first all objects learn their host, then
        /// each one runs its init, so references can resolve against the whole subtree.
        /// </summary>
        public void Init(IConfig config)
        {
            mConfig = config;
            InitNodeObjects();
        }

        /// <summary>
        /// Places a detached node (e.g. a copy for the clipboard) below <paramref name="parent"/>
        /// without adding it to the parent's nodes, so its Path and Config are those it would have
        /// there.
        /// </summary>
        public void InitConfig(NodeHost parent)
        {
            mParent = parent;
            mConfig = parent?.Config;
            foreach (NodeHost node in this)
            {
                node.NodeObject?.InitHost(node);
            }
        }

        private void InitNodeObjects()
        {
            List<NodeHost> nodes = this.ToList();
            foreach (NodeHost node in nodes)
            {
                if (node.NodeObject != null)
                {
                    // Settings and values hold the objects to bind; take them from the properties.
                    node.NodeObject.RefreshNodeSettings();
                    node.NodeObject.NodeValues?.ForEach(x => x.UpdateValueFromPropertyInfo());
                    node.NodeObject.Host = node;
                    node.NodeObject.InitHost(node);
                }
            }

            foreach (NodeHost node in nodes)
            {
                node.NodeObject?.HostInit();
            }

            if (Server == null)
            {
                // Without a running controller nothing starts the node objects, which is where
                // references register; register them here so usages and errors are known.
                foreach (NodeHost node in nodes)
                {
                    node.RegisterOwnReferences();
                }
            }
        }

        private void StartNodeObjects()
        {
            if (Server == null)
            {
                return;
            }

            foreach (NodeHost node in this.ToList())
            {
                node.NodeObject?.HostStartAsync().GetAwaiter().GetResult();
            }
        }

        private void StopNodeObjects()
        {
            if (Server == null)
            {
                return;
            }

            foreach (NodeHost node in this.ToList())
            {
                try
                {
                    node.NodeObject?.HostStopAsync().GetAwaiter().GetResult();
                }
                catch (Exception ex)
                {
                    node.Exception("Error stopping node.", ex);
                }
            }
        }

        #endregion

        #region Edits

        /// <summary>
        /// Adds a new subnode <paramref name="name"/> holding <paramref name="node"/>. Returns the
        /// new host, or null when the name is not valid or already used, or the controller refused.
        /// </summary>
        public NodeHost AddSubnode(string name, NodeBase node)
        {
            if (node == null || !IsValidNewName(name))
            {
                return null;
            }

            NodeHost host = null;
            var remote = Config?.WebService;
            if (remote != null)
            {
                using (Stream stream = remote.AddSubnode(new AddSubnodeParams { Path = Path, Name = name, Node = NorsavanSerializer.Serialize(node) }))
                {
                    host = ReadRemoteNode(stream);
                }

                if (host == null)
                {
                    return null;
                }
            }

            host ??= new NodeHost { Name = name, Guid = Guid.NewGuid(), NodeObject = node };
            InsertLocal(host, -1);
            LastSettingChange = DateTime.Now;
            return host;
        }

        /// <summary>
        /// Inserts a copy of the subtree <paramref name="host"/> at <paramref name="index"/> (-1 is
        /// the end). The copy gets new identities; the data files of the node at
        /// <paramref name="sourcePath"/>, when given, are copied to it.
        /// </summary>
        public NodeHost AddSubnodeCopy(NodeHost host, int index, string sourcePath = null)
        {
            if (host == null || !IsValidNewName(host.Name))
            {
                return null;
            }

            var remote = Config?.WebService;
            if (remote != null)
            {
                NodeHost added;
                using (Stream stream = remote.AddSubnodeCopy(new AddSubnodeCopyParams { path = Path, array = NorsavanSerializer.SerializeToBase64(host), index = index, sourcePath = sourcePath }))
                {
                    added = ReadRemoteNode(stream);
                }

                if (added == null)
                {
                    return null;
                }

                host = added;
            }
            else
            {
                PrepareCopy(host, sourcePath == null ? null : MainNode.GetNode(sourcePath, true));
            }

            InsertLocal(host, index);
            LastSettingChange = DateTime.Now;
            return host;
        }

        /// <summary>
        /// Replaces this node (with its subnodes) by <paramref name="newNode"/> at the same place.
        /// Returns the new host, or null when this is the root or the controller refused.
        /// </summary>
        public NodeHost ReplaceNode(NodeHost newNode, string sourcePath)
        {
            NodeHost parent = mParent;
            if (newNode == null || parent == null)
            {
                return null;
            }

            int index = parent.GetIndexOf(this);
            var remote = Config?.WebService;
            if (remote != null)
            {
                NodeHost replaced;
                using (Stream stream = remote.ReplaceNode(new InsertNodeParam { path = Path, array = NorsavanSerializer.SerializeToBase64(newNode), index = index, replaceMain = true, replaceSubnodes = true }))
                {
                    replaced = ReadRemoteNode(stream);
                }

                if (replaced == null)
                {
                    return null;
                }

                newNode = replaced;
            }
            else
            {
                PrepareCopy(newNode, sourcePath == null ? null : MainNode.GetNode(sourcePath, true));
            }

            RemoveLocal();
            parent.InsertLocal(newNode, index);
            parent.LastSettingChange = DateTime.Now;
            return newNode;
        }

        /// <summary>
        /// Renames this node and updates every reference to it or below it.
        /// </summary>
        public bool Rename(string newName)
        {
            if (newName == Name)
            {
                return true;
            }

            if (mParent == null || !mParent.IsValidNewName(newName))
            {
                return false;
            }

            var remote = Config?.WebService;
            if (remote != null && !remote.RenameNode(new RenameNodeParams { Path = Path, Name = newName }))
            {
                return false;
            }

            string oldPath = Path;
            Name = newName;
            NodeObject?.Rename();
            PathChanged(oldPath);

            if (Server != null && Id.HasValue)
            {
                Server.RenameNodeAsync(Id.Value, newName).GetAwaiter().GetResult();
            }

            LastSettingChange = DateTime.Now;
            return true;
        }

        /// <summary>
        /// Moves this node below the node at <paramref name="parentPath"/> to position
        /// <paramref name="index"/> (-1 is the end).
        /// </summary>
        public bool Move(string parentPath, int index)
        {
            if (mParent == null)
            {
                return false;
            }

            NodeHost newParent = MainNode.GetNode(parentPath, true);
            if (newParent == null || newParent.IsInSubtreeOf(this))
            {
                return false;
            }

            if (newParent != mParent && newParent.GetNode(Name, true) != null)
            {
                return false;
            }

            var remote = Config?.WebService;
            if (remote != null && !remote.MoveNode(new MoveNodeParams { Path = Path, TargetPath = parentPath, Index = index }))
            {
                return false;
            }

            string oldPath = Path;
            mParent.mNodes.Remove(this);
            int position = index < 0 || index > newParent.mNodes.Count ? newParent.mNodes.Count : index;
            newParent.mNodes.Insert(position, this);
            mParent = newParent;

            if (Path != oldPath)
            {
                PathChanged(oldPath);
            }

            if (Server != null && Id.HasValue && newParent.Id.HasValue)
            {
                Server.MoveNodeAsync(Id.Value, newParent.Id.Value, (uint)position).GetAwaiter().GetResult();
            }

            newParent.LastSettingChange = DateTime.Now;
            return true;
        }

        /// <summary>
        /// Removes this node and its subnodes from the tree. References to them turn into errors.
        /// Parent keeps pointing at the former parent.
        /// </summary>
        public bool Remove()
        {
            if (mParent == null)
            {
                return false;
            }

            var remote = Config?.WebService;
            if (remote != null && !remote.RemoveNode(new RemoveNodeParams { Path = Path }))
            {
                return false;
            }

            RemoveLocal();
            return true;
        }

        #endregion

        #region Helpers

        private bool IsValidNewName(string name)
        {
            return !string.IsNullOrEmpty(name)
                && !ConfigurationValidators.CheckIfObjectContainsIllegalChars(name)
                && !ConfigurationValidators.CheckIfObjectAlreadyExists(this, name);
        }

        private bool IsInSubtreeOf(NodeHost node)
        {
            for (NodeHost current = this; current != null; current = current.mParent)
            {
                if (current == node)
                {
                    return true;
                }
            }

            return false;
        }

        private NodeHost ReadRemoteNode(Stream stream)
        {
            if (stream == null)
            {
                return null;
            }

            return NorsavanSerializer.DeserializeStreamAsync<NodeHost>(stream).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Gives every node of a copied subtree a new identity and copies the data files of
        /// <paramref name="source"/> to the top node.
        /// </summary>
        private static void PrepareCopy(NodeHost copy, NodeHost source)
        {
            foreach (NodeHost node in copy)
            {
                node.Id = null;
                node.Guid = Guid.NewGuid();
            }

            if (source != null && copy.Server != null && Directory.Exists(source.DataPath))
            {
                Directory.CreateDirectory(copy.DataPath);
                foreach (string file in Directory.GetFiles(source.DataPath))
                {
                    File.Copy(file, System.IO.Path.Combine(copy.DataPath, System.IO.Path.GetFileName(file)), true);
                }
            }
        }

        /// <summary>
        /// Adds <paramref name="host"/> below this node, initialises it, and on the controller
        /// stores and starts it.
        /// </summary>
        private void InsertLocal(NodeHost host, int index)
        {
            int position = index < 0 || index > mNodes.Count ? mNodes.Count : index;
            host.mParent = this;
            host.mConfig = null;
            mNodes.Insert(position, host);

            host.InitNodeObjects();

            if (Server != null)
            {
                foreach (NodeHost node in host)
                {
                    if (!node.Id.HasValue)
                    {
                        node.Id = Server.AddNewNodeAsync(node, CancellationToken.None, node == host && position < mNodes.Count - 1).GetAwaiter().GetResult();
                    }

                    if (node.MediaFile != null && node.NodeObject is IMediaFile mediaFile)
                    {
                        using (var ms = new MemoryStream(node.MediaFile))
                        {
                            mediaFile.SetDataFile(ms);
                        }

                        mediaFile.UpdateMediaPath(node.Id, node.Path);
                    }
                }

                host.StartNodeObjects();
            }

            foreach (NodeHost node in host)
            {
                node.RestoreUsages();
            }
        }

        private void RemoveLocal()
        {
            List<NodeHost> removed = this.ToList();
            StopNodeObjects();

            foreach (NodeHost node in removed)
            {
                node.NodeObject?.OnDeleted();
                node.ReleaseReferences();
            }

            foreach (NodeHost node in removed)
            {
                node.NotifyUsagesRemoved(removed);
            }

            if (Server != null)
            {
                foreach (NodeHost node in removed)
                {
                    if (node.NodeObject is IMediaFile mediaFile)
                    {
                        mediaFile.DeleteDataFile();
                    }

                    NodeBaseData.DeleteDataFolder(node.DataPath);
                }

                if (Id.HasValue)
                {
                    Server.RemoveNodeAsync(Id.Value).GetAwaiter().GetResult();
                }
            }

            mParent.mNodes.Remove(this);
            mParent.LastSettingChange = DateTime.Now;
        }

        /// <summary>
        /// After a rename or move: updates references that name the old path, tells registered
        /// users of this subtree, and moves media files along.
        /// </summary>
        private void PathChanged(string oldPath)
        {
            string newPath = Path;
            foreach (NodeHost node in MainNode)
            {
                node.NodeObject?.RenameSubReferences(oldPath, newPath);
            }

            foreach (NodeHost node in this.ToList())
            {
                node.NotifyUsagesRenamed();
                if (node.Server != null && node.NodeObject is IMediaFile mediaFile)
                {
                    mediaFile.MoveData(node.Path);
                    mediaFile.UpdateMediaPath(node.Id, node.Path);
                }
            }
        }

        #endregion
    }
}
