/*
 * Editor of settings whose value is a GenericObject (an object with [SettingInfo] properties): a
 * dialog with a property grid over a copy of the object (GenericSettingsInfoGridAdapter); OK gives
 * the edited copy, Cancel keeps the value.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using MelviLix.Config.SettingsAdapters;
using MelviLix.Object;

namespace NORSAVANConfig.Editors.General.TypeEditors
{
    public class GenericObjectEditor : ConfigEditorBase
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (!(value is GenericObject original))
            {
                return value;
            }

            GenericObject copy = original.Clone();
            using (var form = new Form { Text = context?.PropertyDescriptor?.DisplayName ?? copy.GetType().Name, Size = new Size(420, 360), StartPosition = FormStartPosition.CenterParent })
            {
                var grid = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false, SelectedObject = new GenericSettingsInfoGridAdapter(copy, HostOf(context)) };
                var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
                buttons.Controls.AddRange(new Control[] { cancel, ok });
                form.Controls.Add(grid);
                form.Controls.Add(buttons);
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                return ShowDialog(provider, form) == DialogResult.OK ? copy : value;
            }
        }
    }
}
