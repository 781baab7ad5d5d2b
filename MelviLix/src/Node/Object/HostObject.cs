using MelviLix.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using MelviLix.Node.Common;
using MelviLix.Object;
using MelviLix.Object.Attributes;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Text.Json.Serialization;

namespace MelviLix.Node.Object
{
    [Serializable]
    public abstract partial class HostObject : GenericObject, INotifyPropertyChanged
    {
        private Common.NodeHost host;
        private HostObject parent;

        protected HostObject() : base()
        {

        }
        
        protected HostObject(SerializationInfo info, StreamingContext context) : base(info, context)
        {

        }

        #region Properties

        /// <summary>
        /// Host is a reference to the node host (represents every valid node)
        /// </summary>
        [JsonIgnore]
        [Browsable(false)]
        public Common.NodeHost Host
        {
            get => host;
            set
            {
                host = value;
                OnPropertyChanged("Host");
            }
        }

        /// <summary>
        /// Parent
        /// </summary>
        [JsonIgnore]
        [Browsable(false)]
        public HostObject Parent
        {
            get => parent;
            set
            {
                parent = value;
                OnPropertyChanged("Root");
                OnPropertyChanged("Parent");
            }
        }

        /// <summary>
        /// Root
        /// </summary>
        [JsonIgnore]
        [Browsable(false)]
        public HostObject Root => GetRootObject();

        /// <summary>
        /// Get the root object of the tree
        /// </summary>
        /// <returns></returns>
        private HostObject GetRootObject()
        {
            var current = this;
            while (current != null)
            {
                if (current.Parent == null)
                {
                    return current;
                }

                current = current.Parent;
            }

            return null;
        }

        #endregion
        
        #region Initialization

        /// <summary>
        /// Initialize the node object and all child references 
        /// </summary>
        /// <param name="host">Host is a reference to the node host (represents every valid node)</param>
        public virtual void InitHost(Common.NodeHost host, HostObject parent = null)
        {
            Host = host;
            Parent = parent;
            foreach (var hostObject in GetHostObjects())
            {
                hostObject.InitHost(host, this);
            }
        }

        /// <summary>
        /// Init current host object
        /// </summary>
        public void Init(NodeHost parentTask, HostObject parent = null)
        {
            InitHost(parentTask, parent);
            HostInit();
        }

        /// <summary>
        /// Host init method
        /// </summary>
        public virtual void HostInit()
        {
            foreach (var item in GetHostObjects())
                item.HostInit();


            this.PropertiesSetterActionEnabled = true;

            OnInit();

            // post init for all objects of collection
            foreach (var item in GetHostObjects())
            {
                if (!item._inited)
                {
                    item.Init(Host, this);
                }
            }

            this._inited = true;
        }

        /// <summary>
        /// Start host
        /// </summary>
        public virtual async Task HostStartAsync()
        {
            List<Task> tasks = new List<Task>();
            foreach (var item in GetHostObjects())
                tasks.Add(item.HostStartAsync());

            await Task.WhenAll(tasks);

            await OnStartAsync();
        }

        /// <summary>
        /// Abort host
        /// </summary>
        public virtual void HostAbort()
        {
            foreach (var item in GetHostObjects())
                item.HostAbort();

            // Call subclass-specific abort logic
            OnAbort();
        }

        /// <summary>
        /// Stop host
        /// </summary>
        public virtual async Task HostStopAsync()
        {
            // stop sub task objects
            foreach (var item in GetHostObjects())
                await item.HostStopAsync();

            await OnStopAsync();
        }

        #endregion

        #region Overridable on* methods (optional)

        /// <summary>
        /// On init (optional)
        /// </summary>
        protected virtual void OnInit()
        {

        }

        /// <summary>
        /// On Start (optional)
        /// </summary>
        protected virtual Task OnStartAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// On Abort (optional)
        /// </summary>
        protected virtual void OnAbort()
        {

        }

        /// <summary>
        /// On Stop (optional)
        /// </summary>
        protected virtual Task OnStopAsync()
        {
            return Task.CompletedTask;
        }

        #endregion

        /// <summary>
        /// Translations
        /// </summary>
        public virtual void RegisterTranslations()
        {
            var settings = Settings;
            foreach (var setting in settings)
            {
                if (setting.Translate)
                {
                    string translation = setting.GetValue(this) as string;
                    if (translation != null)
                    {
                        Host.RegisterTranslationString(translation);
                    }
                }
            }

            var hostObjects = GetHostObjects();
            foreach (var hostObject in hostObjects)
            {
                hostObject.RegisterTranslations();
            }
        }

        /// <summary>
        /// Search host objects
        /// </summary>
        /// <returns></returns>
        public IEnumerable<HostObject> GetHostObjects()
        {
            foreach (SettingInfoInfo s in Settings)
            {
                object value = s.GetValue(this);

                HostObject hostObject = value as HostObject;

                if (hostObject != null)
                {
                    yield return hostObject;
                }
                else
                {
                    IList enumerable = value as IList;

                    if (enumerable != null)
                    {
                        foreach (object hostObject2 in enumerable)
                        {
                            HostObject item = hostObject2 as HostObject;

                            if (item != null)
                            {
                                yield return item;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Method called when a HostObject reference to the device changes
        /// </summary>
        public virtual void RenameSubReferences(string oldPath, string newPath)
        {
            foreach (var sub in GetHostObjects())
            {
                sub?.RenameSubReferences(oldPath, newPath);
            }
        }

        /// <summary>
        /// Whether only settings marked for inclusion are sent to the server
        /// </summary>
        public virtual bool IsFodySpecial()
        {
            return false;
        }
    }
}
