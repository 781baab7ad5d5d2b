/*
 * Editor of NodeReference, ThemePanelReference and ObjectReference settings: picks the node
 * referred to in the configuration tree (NodePickerForm) and gives a new reference of the same
 * type naming it relative to the reference's base node (the building node).
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using MelviLix.Node.Common;
using MelviLix.References.Common;

namespace NORSAVANConfig.Editors.General.TypeEditors
{
    public class ObjectReferenceTypeEditor : ConfigEditorBase
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        /// <summary>Lists the members of a node to pick from; null when only the node is picked.</summary>
        protected virtual Func<NodeHost, IEnumerable<string>> GetMembers => null;

        protected virtual string GetMember(ReferenceBase reference) => null;

        protected virtual void SetMember(ReferenceBase reference, string member) { }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            NodeHost host = HostOf(context);
            Type type = value?.GetType() ?? context?.PropertyDescriptor?.PropertyType;
            NodeHost root = host?.BuildingNode;
            if (root == null || type == null || !typeof(ReferenceBase).IsAssignableFrom(type) || type.IsAbstract)
            {
                return value;
            }

            var current = value as ReferenceBase;
            string currentPath = current?.ReferencedHost?.Path ?? (string.IsNullOrEmpty(current?.ObjectName) ? null : root.Path + "\\" + current.ObjectName);
            using (var form = new NodePickerForm(ConfigOf(context), root, currentPath, GetMembers, current == null ? null : GetMember(current)))
            {
                DialogResult result = ShowDialog(provider, form);
                if (result == DialogResult.No)
                {
                    return Activator.CreateInstance(type);
                }
                if (result != DialogResult.OK || form.SelectedHost == null || (form.PicksMember && form.SelectedMember == null))
                {
                    return value;
                }

                var reference = (ReferenceBase)Activator.CreateInstance(type);
                string path = form.SelectedHost.Path;
                reference.ObjectName = path.StartsWith(root.Path + "\\") ? path.Substring(root.Path.Length + 1) : path;
                SetMember(reference, form.SelectedMember);
                return reference;
            }
        }
    }
}
