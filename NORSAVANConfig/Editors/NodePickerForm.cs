/*
 * Picks a node of the configuration (and, when the caller lists them, one of its values or
 * functions). OK gives SelectedHost/SelectedMember; "None" (DialogResult.No) asks for an empty
 * reference.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MelviLix.Config.Controls;
using MelviLix.Interfaces;
using MelviLix.Node.Common;

namespace NORSAVANConfig.Editors
{
    public class NodePickerForm : Form
    {
        private readonly Func<NodeHost, IEnumerable<string>> members;

        public NodeTreeView Tree { get; } = new NodeTreeView { Dock = DockStyle.Fill, HideSelection = false };
        public ListBox Members { get; } = new ListBox { Dock = DockStyle.Right, Width = 220, IntegralHeight = false };

        // The choice is kept when the dialog closes (Mono's TreeView drops its selection with its handle).
        private bool closed;
        private NodeHost closedHost;
        private string closedMember;

        public NodeHost SelectedHost => closed ? closedHost : Tree.SelectedNode?.Tag as NodeHost;
        public string SelectedMember => closed ? closedMember : Members.SelectedItem as string;
        public bool PicksMember => members != null;

        public NodePickerForm(IConfig config, NodeHost root, string selectedPath, Func<NodeHost, IEnumerable<string>> members, string selectedMember)
        {
            this.members = members;
            Text = members == null ? "Select node" : "Select node and member";
            Size = new Size(members == null ? 400 : 620, 480);
            StartPosition = FormStartPosition.CenterParent;
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            buttons.Controls.AddRange(new Control[] { cancel, ok, new Button { Text = "None", DialogResult = DialogResult.No } });
            Controls.Add(Tree);
            Members.Visible = members != null;
            Controls.Add(Members);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
            Tree.AfterSelect += (s, e) => FillMembers();
            FormClosing += (s, e) => (closedHost, closedMember, closed) = (SelectedHost, SelectedMember, true);
            Tree.ShowConfigurationSubNodes(config, root);
            if (!string.IsNullOrEmpty(selectedPath))
            {
                Tree.SelectPath(selectedPath);
            }
            FillMembers();
            if (selectedMember != null && Members.Items.Contains(selectedMember))
            {
                Members.SelectedItem = selectedMember;
            }
        }

        private void FillMembers()
        {
            Members.Items.Clear();
            if (members != null && SelectedHost != null)
            {
                Members.Items.AddRange(members(SelectedHost).Cast<object>().ToArray());
            }
        }
    }
}
