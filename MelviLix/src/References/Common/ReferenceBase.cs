/*
 * Holds a link from a host object to another node by name, resolving that name against BaseNode
 * when the object is initialised. ObjectName returns the stored string until ReferencedHost is
 * found, and after that it derives the name from the target's current path. OnInit sets Error when
 * the lookup fails. OnStartAsync and OnStopAsync register or clear the link with the host and the
 * target when Register is true. The Target* methods and RenameSubReferences keep the stored name
 * in step when nodes move or disappear.
 */
using System;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using MelviLix.Node.Attributes;
using MelviLix.Node.Common;
using MelviLix.Node.Object;
using MelviLix.Object.Attributes;

namespace MelviLix.References.Common
{
    [Serializable]
    public abstract class ReferenceBase: HostObject
    {
        /// <summary>
        /// Setting ReferencedHost does not update this field, so it keeps the last name that was
        /// set directly or loaded.
        /// </summary>
        private string
            _objectName; //Use internal value until object is found, because otherwise we get incorrect value when node is saved..

        [JsonIgnore]
        public virtual NodeHost BaseNode => Host?.BuildingNode;

        private NodeHost _referencedHost;

        /// <summary>
        /// Invoked by TargetRenamed after ObjectName is rewritten and before the host saves its
        /// settings.
        /// </summary>
        public Action ObjectRenamed;
        public Action ObjectChanged;

        [JsonIgnore]
        public NodeHost ReferencedHost
        {
            get => _referencedHost;
            // ObjectName and Empty are also announced here because both are derived from the
            // referenced host once one is set.
            set
            {
                _referencedHost = value;
                OnPropertyChanged("ObjectName");
                OnPropertyChanged("Empty");
                OnPropertyChanged("ReferencedHost");
            }
        }

        /// <summary>
        /// When false, start and stop skip both the host registration and the usage registration on
        /// the target.
        /// </summary>
        public virtual bool Register => true;

        protected ReferenceBase()
        {
        }

        protected ReferenceBase(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt)
        {
        }

        public override string ToString()
        {
            // Empty is checked first, so an empty reference never shows "[Error]" even when Error
            // is set.
            if (Empty) return "[Empty]";
            if (Error)
                return "[Error] " + ObjectName;

            return ObjectName;
        }

        public virtual string ToInfoString()
        {
            if (Host != null) return Host.Path;
            return "[Error]";
        }

        [JsonIgnore]
        public string Info => HostPath + " (" + ToString() + ")";

        public string HostPath => Host?.Path;

        [SettingInfo]
        public string ObjectName
        {
            get
            {
                if (ReferencedHost == null)
                    return _objectName;
                return GetObjectName();
            }
            set
            {
                _objectName = value;

                OnPropertyChanged("Empty");
                OnPropertyChanged("ObjectName");
            }
        }

        /// <summary>
        /// Example: base "A\B" and target "A\B\C\D" give "C\D". A target outside the base, or a
        /// missing base path, gives the full path. The backslash in the prefix test keeps a target
        /// "A\BC" from matching the base "A\B".
        /// </summary>
        private string GetObjectName()
        {
            var referencedPath = ReferencedHost.Path;

            var basePath = BaseNode?.Path;
            if (string.IsNullOrEmpty(basePath))
            {
                return referencedPath;
            }

            var hasBasePath = referencedPath.StartsWith(basePath + "\\");
            if (!hasBasePath)
            {
                return referencedPath;
            }

            var cut = (basePath + "\\").Length;
            return referencedPath.Substring(cut);
        }

        private bool _error;

        [SettingInfo]
        public bool Error
        {
            get => _error;
            set
            {
                _error = value;
                OnPropertyChanged("Error");
            }
        }

        public bool Empty => IsEmpty();


        /// <summary>
        /// Subclasses override this to require their extra fields as well as the name.
        /// </summary>
        public virtual bool IsEmpty()
        {
            return string.IsNullOrEmpty(ObjectName);
        }

        protected override void OnInit()
        {
            base.OnInit();
            // The lookup uses the stored name. A missing base node or an unknown name leaves
            // ReferencedHost null and sets Error.
            if (Empty) return;
            if (Host == null) return;

            ReferencedHost = BaseNode?.GetNode(ObjectName, true);
            Error = ReferencedHost == null;
        }

        protected override async Task OnStartAsync()
        {
            await base.OnStartAsync();
            if (Register)
            {
                Host?.RegisterReference(this);
                // The host registration comes first, and OnStopAsync undoes the two calls in
                // reverse order.
                ReferencedHost?.RegisterUsage(this);
            }
        }

        protected override async Task OnStopAsync()
        {
            await base.OnStopAsync();
            if (Register)
            {
                ReferencedHost?.ClearUsage(this);
                Host?.ClearReference(this);
            }
        }

        /// <summary>
        /// called when the target is removed but the reference remains
        /// </summary>
        public virtual void TargetRemoved()
        {
            // With the target gone, ObjectName falls back to the stored internal name, and the
            // reference is registered with its host again in an error state.
            ReferencedHost = null;
            Error = true;
            Host.RegisterReference(this);
        }

        /// <summary>
        /// called when the target was renamed
        /// </summary>
        public virtual void TargetRenamed()
        {
            // Stores the target's full path. While the target is still set, the getter keeps
            // reporting the relative name, and the stored value only matters once the target is
            // lost.
            ObjectName = ReferencedHost?.Path;

            ObjectRenamed?.Invoke();
            Host.SaveSettings();
        }

        /// <summary>
        /// called when the target is exchanged by a different one
        /// </summary>
        public virtual void TargetChanged()
        {
        }

        /// <summary>
        /// Called when a node is renamed or moved. Must update references if they reference some of the updated files.
        /// </summary>
        public override void RenameSubReferences(string oldPath, string newPath)
        {
            // Example: with oldPath "A\B" and newPath "A\X", "A\B" becomes "A\X" and "A\B\C"
            // becomes "A\X\C", while "A\BC" is left alone. The comparison uses ObjectName as
            // currently reported.
            string path = ObjectName;
            if (string.IsNullOrEmpty(path)) return;

            if (path == oldPath)
            {
                ObjectName = newPath;
                return;
            }

            if (path.StartsWith(oldPath + "\\", StringComparison.Ordinal))
                ObjectName = newPath + path.Substring(oldPath.Length);
        }

        public void InitErrored()
        {
            // Blocks on the async stop and start so that a failed lookup can be retried
            // synchronously with the current name.
            OnStopAsync().GetAwaiter().GetResult();
            OnInit();
            OnStartAsync().GetAwaiter().GetResult();
        }

        public virtual void ClearReference()
        {
            ReferencedHost?.ClearUsage(this);
            ReferencedHost = null;
            // An empty name makes Empty true, so a later OnInit skips the lookup.
            ObjectName = "";
        }
    }
}
