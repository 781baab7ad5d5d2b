/*
 * Raises property-change notifications for a host object. When the changed property is a known
 * setting that may sync, it first pushes the whole owning node to the server. Server failures are
 * only logged to the console and never stop the event from firing.
 */
using MelviLix.Interfaces;
using MelviLix.Node.Common;
using MelviLix.Object.Attributes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.Json.Serialization;

namespace MelviLix.Node.Object
{
    public abstract partial class HostObject
    {
        #region INotifyPropertyChanged

        /// <summary>
        /// PropertyChanged event implementation for INotifyPropertyChanged
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        public bool PropertiesSetterActionEnabled = false;
        /// <summary>
        /// Set at the end of HostInit, so a parent's post-init loop skips calling Init on this
        /// object again.
        /// </summary>
        private bool _inited = false;
        /// <summary>
        /// Event for property updates
        /// </summary>
        /// <param name="propertyName">Property that has been updated</param>
        public void OnPropertyChanged(string propertyName)
        {
            try
            {
                // If Host, its Id, its node object or its server is missing, only the event fires.
                // The name "Empty" is also excluded.
                if (Host != null && Host.Id.HasValue && Host.NodeObject != null && Host.Server != null && propertyName != "Empty")
                {
                    long id = Host.Id.GetValueOrDefault();
                    NodeBase obj = Host.NodeObject;

                    var setting = Settings.SingleOrDefault(s => s.Name == propertyName);
                    if (setting != null)
                    {
                        // On a node that reports IsFodySpecial, only FodyInclude settings sync; on
                        // any other node, every setting except ClientOnly ones does.
                        if (obj.IsFodySpecial())
                        {
                            if (setting.FodyInclude)
                                Host.Server.UpdateNode(id, obj);
                        }
                        else
                        {
                            if (!setting.ClientOnly)
                                Host.Server.UpdateNode(id, obj);
                        }
                    }

                    // Runs for every qualifying change, even names that match no setting, such as
                    // Host or Root.
                    OnPropertyChangedExtension(id, obj, propertyName);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("OnPropertyChanged '" + propertyName + "' failed: " + ex);
            }

            // Sits outside the try so subscribers are notified even when the server update throws.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChangedExtension(long hostId, NodeBase nodeObject, string propertyName)
        {
        }

        #endregion

    }



}
