/*
 * Editor of a device's Discovery setting (NodeBaseDevice.DeviceDiscovery): starts the device's
 * discovery (StartDiscovery), lists what it has found so far (the DiscoveryList value, in the
 * columns the found data names), "Search again" runs RefreshDiscovery, and OK hands the chosen
 * device to the node (DiscoveryComplete). The setting itself does not change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using MelviLix.Drivers.Discovery;
using MelviLix.Node.Common;

namespace NORSAVANConfig.Editors.Common.Discovery
{
    public class DiscoverySettingEditor : ConfigEditorBase
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            NodeHost host = HostOf(context);
            if (host == null)
            {
                return value;
            }

            var list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, MultiSelect = false, HideSelection = false };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var search = new Button { Text = "Search again", AutoSize = true };
            buttons.Controls.AddRange(new Control[] { cancel, ok, search });
            using (var timer = new Timer { Interval = 1000 })
            using (var form = new Form { Text = "Device discovery", Size = new Size(460, 340), StartPosition = FormStartPosition.CenterParent, AcceptButton = ok, CancelButton = cancel })
            {
                form.Controls.Add(list);
                form.Controls.Add(buttons);
                timer.Tick += (s, e) => ShowFound(host, list);
                search.Click += (s, e) => host.CallFunction("RefreshDiscovery", new object[0]);
                host.CallFunction("StartDiscovery", new object[0]);
                ShowFound(host, list);
                timer.Start();
                if (ShowDialog(provider, form) == DialogResult.OK && list.SelectedItems.Count > 0)
                {
                    host.CallFunction("DiscoveryComplete", new[] { list.SelectedItems[0].Tag });
                }
            }
            return value;
        }

        /// <summary>Lists the devices found so far, keeping the one selected.</summary>
        private static void ShowFound(NodeHost host, ListView list)
        {
            var found = (host.GetValue("DiscoveryList") as IEnumerable<DiscoveryData>)?.ToList() ?? new List<DiscoveryData>();
            string selected = (list.SelectedItems.Count > 0 ? list.SelectedItems[0].Tag as DiscoveryData : null)?.Address;
            if (list.Columns.Count == 0 && found.Count > 0)
            {
                for (int i = 0; i < found[0].Columns.Count; i++)
                {
                    list.Columns.Add(found[0].Columns[i], i < found[0].Widths.Count && found[0].Widths[i] > 0 ? found[0].Widths[i] : 200);
                }
            }
            list.BeginUpdate();
            list.Items.Clear();
            foreach (DiscoveryData data in found)
            {
                var texts = data.Columns.Select(c => data.GetType().GetProperty(c)?.GetValue(data)?.ToString() ?? "").ToArray();
                list.Items.Add(new ListViewItem(texts) { Tag = data, Selected = data.Address == selected });
            }
            list.EndUpdate();
        }
    }
}
