/*
 * Refers to a theme panel. If the usual lookup under the building node fails, OnInit retries under
 * the themes host. Display strings are shortened relative to the enclosing themes node.
 */
using System;
using System.Runtime.Serialization;
using MelviLix.Node.Common;
using MelviLix.References.Common;
using MelviLix.Object.Attributes;
using MelviLix.Object.Namespace;
using MelviLix.Node.Object;

namespace MelviLix.References
{
    [Serializable]
    [Editor("General.TypeEditors.ObjectReferenceTypeEditor")]
    public class ThemePanelReference : ReferenceBase
    {
        public void Initialize()
        {
            ObjectName = string.Empty;
        }

        public ThemePanelReference()
        {
            Initialize();
        }

        public ThemePanelReference(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt)
        {
        }

        protected override void OnInit()
        {
            base.OnInit();
            // Error after the base init means the building-node lookup failed, so the same name is
            // tried again from the themes host, and success clears Error.
            if (Error && Host != null) //try themes root
            {
                NodeHost node = Host?.ThemesHost?.GetNode(ObjectName, true);
                if (node != null)
                {
                    ReferencedHost = node;
                    Error = false;
                }
            }
        }

        /// <summary>
        /// Removes the path of the nearest parent of the named themes type from ObjectName. With no
        /// target, or no such parent, ObjectName is returned as is.
        /// </summary>
        [SettingInfo(ClientOnly = true)]
        public string LinkString
        {
            get
            {
                if (ReferencedHost != null)
                {
                    NodeHost upper = ReferencedHost.GetParentNode(Type.GetType("NORSAVANGeneral.Themes, NORSAVANGeneral"));
                    if (upper == null) return ObjectName;

                    string path = upper.Path;
                    string s = ObjectName;
                    if (ObjectName.StartsWith(path + "\\")) s = ObjectName.Replace(path + "\\", "");
                    return s;
                }

                return ObjectName;
            }
        }

        private string ShortLinkString
        {
            get
            {
                // Drops the first path segment, for example "Main\Panels\Top" becomes
                // "Panels\Top". A name with no backslash is returned whole.
                string s = LinkString;
                if (!s.Contains("\\"))
                    return s;
                return s.Substring(s.IndexOf("\\", StringComparison.Ordinal) + 1);
            }
        }

        public override string ToString()
        {
            if (Empty) return "[Empty]";

            if (!Error) return ShortLinkString;
            return "[Error]" + ShortLinkString;
        }
    }
}
