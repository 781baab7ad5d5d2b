using System;
using System.Collections.Generic;
using System.Linq;
using MelviLix.Node.Object;
using MelviLix.References.Common;

namespace MelviLix.Node.Common
{
    /// <summary>
    /// References held by this node (registered by the references themselves) and usages of this
    /// node by references elsewhere.
    /// </summary>
    public partial class NodeHost
    {
        [NonSerialized]
        private List<ReferenceBase> mReferences = new List<ReferenceBase>();

        [NonSerialized]
        private List<ReferenceBase> mUsages = new List<ReferenceBase>();

        [NonSerialized]
        private object mReferencesLock;

        /// <summary>
        /// Set when the node was read from a record that flagged references in error.
        /// </summary>
        public bool HasReferencesInError { get; set; }

        /// <summary>
        /// Usage information received from the controller with the node's data.
        /// </summary>
        [field: NonSerialized]
        public List<UsageBaseInfo> ReferencesInfo { get; set; }

        private object ReferencesLock => mReferencesLock ??= new object();

        private List<ReferenceBase> References => mReferences ??= new List<ReferenceBase>();

        private List<ReferenceBase> Usages => mUsages ??= new List<ReferenceBase>();

        /// <summary>
        /// The references of this node whose target is missing.
        /// </summary>
        public List<ReferenceBaseInfo> ReferencesInError
        {
            get
            {
                lock (ReferencesLock)
                {
                    return References.Where(x => x.Error).Select(x => new ReferenceBaseInfo(x)).ToList();
                }
            }
        }

        public void RegisterReference(ReferenceBase reference)
        {
            lock (ReferencesLock)
            {
                if (!References.Contains(reference))
                {
                    References.Add(reference);
                }
            }
        }

        public void ClearReference(ReferenceBase reference)
        {
            lock (ReferencesLock)
            {
                References.Remove(reference);
            }
        }

        public void RegisterUsage(ReferenceBase reference)
        {
            lock (ReferencesLock)
            {
                if (!Usages.Contains(reference))
                {
                    Usages.Add(reference);
                }
            }
        }

        public void ClearUsage(ReferenceBase reference)
        {
            lock (ReferencesLock)
            {
                Usages.Remove(reference);
            }
        }

        /// <summary>
        /// The references using this node, one entry per referring node and reference text with
        /// the number of such uses.
        /// </summary>
        public List<UsageBaseInfo> GetReferencesInfo()
        {
            var result = new List<UsageBaseInfo>();
            foreach (ReferenceBase usage in GetUsagesSnapshot())
            {
                if (usage.Host == null)
                {
                    continue;
                }

                var info = new UsageBaseInfo(usage);
                var existing = result.FirstOrDefault(x => x.SourcePath == info.SourcePath && x.InfoString == info.InfoString);
                if (existing != null)
                {
                    existing.Count++;
                }
                else
                {
                    result.Add(info);
                }
            }

            return result;
        }

        /// <summary>
        /// Number of references in error of this node and of every node below it.
        /// </summary>
        public int GetErrorNotificationCount()
        {
            int count = 0;
            foreach (NodeHost node in this)
            {
                int errors = node.ReferencesInError.Count;
                count += errors > 0 ? errors : (node.HasReferencesInError ? 1 : 0);
            }

            return count;
        }

        private List<ReferenceBase> GetUsagesSnapshot()
        {
            lock (ReferencesLock)
            {
                return Usages.ToList();
            }
        }

        /// <summary>
        /// Registers the references found in the node object's settings and values, as a started
        /// node does.
        /// </summary>
        private void RegisterOwnReferences()
        {
            foreach (ReferenceBase reference in GetOwnReferences())
            {
                if (reference.Register && reference.Host == this)
                {
                    RegisterReference(reference);
                    reference.ReferencedHost?.RegisterUsage(reference);
                }
            }
        }

        private IEnumerable<ReferenceBase> GetOwnReferences()
        {
            if (NodeObject == null)
            {
                yield break;
            }

            var pending = new Stack<HostObject>(NodeObject.GetHostObjectsFromSettingsAndValues());
            var seen = new HashSet<HostObject>();
            while (pending.Count > 0)
            {
                HostObject current = pending.Pop();
                if (current == null || !seen.Add(current))
                {
                    continue;
                }

                if (current is ReferenceBase reference)
                {
                    yield return reference;
                }

                foreach (HostObject sub in current.GetHostObjects())
                {
                    pending.Push(sub);
                }
            }
        }

        /// <summary>
        /// Drops the usages this node's references hold on their targets, before the node leaves
        /// the tree.
        /// </summary>
        private void ReleaseReferences()
        {
            List<ReferenceBase> references;
            lock (ReferencesLock)
            {
                references = References.ToList();
                References.Clear();
            }

            foreach (ReferenceBase reference in references)
            {
                reference.ReferencedHost?.ClearUsage(reference);
            }
        }

        /// <summary>
        /// Tells the references outside <paramref name="removed"/> that use this node that their
        /// target is gone.
        /// </summary>
        private void NotifyUsagesRemoved(List<NodeHost> removed)
        {
            foreach (ReferenceBase usage in GetUsagesSnapshot())
            {
                ClearUsage(usage);
                if (usage.Host != null && !removed.Contains(usage.Host))
                {
                    usage.TargetRemoved();
                }
            }
        }

        private void NotifyUsagesRenamed()
        {
            foreach (ReferenceBase usage in GetUsagesSnapshot())
            {
                usage.TargetRenamed();
            }
        }

        /// <summary>
        /// After a node is (re)inserted: references elsewhere that name its path and are in error
        /// find it again.
        /// </summary>
        private void RestoreUsages()
        {
            foreach (NodeHost node in MainNode)
            {
                List<ReferenceBase> references;
                lock (node.ReferencesLock)
                {
                    references = node.References.Where(x => x.Error && x.BaseNode != null).ToList();
                }

                foreach (ReferenceBase reference in references)
                {
                    if (reference.BaseNode.GetNode(reference.ObjectName, true) == this)
                    {
                        reference.InitErrored();
                    }
                }
            }
        }
    }
}
