using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MelviLix.Node.Common;

namespace MelviLix.Helpers.Hardware
{
    /// <summary>
    /// Dialog of JigsawKNXSettingsEditor: edits the name, physical address and enabled state of the KNX
    /// interface settings (JigsawKNXSettings) of the node. OK writes them into that settings object, which
    /// the editor then stores with Host.SetSetting.
    /// </summary>
    public class JigsawKNXSettingsForm : Form
    {
        private readonly JigsawKNXSettings mSettings;
        private readonly TextBox mName = new TextBox { Width = 220 };
        private readonly TextBox mAddress = new TextBox { Width = 220 };
        private readonly CheckBox mEnabled = new CheckBox { Text = "Enabled", AutoSize = true };
        private readonly Label mError = new Label { AutoSize = true, ForeColor = Color.Red };

        public JigsawKNXSettingsForm(NodeHost host)
        {
            mSettings = host?.NodeObject?.NodeSettings.Select(s => s.Value).OfType<JigsawKNXSettings>().FirstOrDefault();

            Text = "KNX Interface";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;

            var ok = new Button { Text = "OK", DialogResult = DialogResult.None };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            ok.Click += OnOk;
            AcceptButton = ok;
            CancelButton = cancel;

            var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Dock = DockStyle.Fill };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);

            var layout = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Padding = new Padding(10), Dock = DockStyle.Fill };
            layout.Controls.Add(new Label { Text = "Physical Name", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 0);
            layout.Controls.Add(mName, 1, 0);
            layout.Controls.Add(new Label { Text = "Physical Address", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 1);
            layout.Controls.Add(mAddress, 1, 1);
            layout.Controls.Add(mEnabled, 1, 2);
            layout.Controls.Add(mError, 1, 3);
            layout.Controls.Add(buttons, 1, 4);
            Controls.Add(layout);

            if (mSettings != null)
            {
                mName.Text = mSettings.PhysicalName;
                mAddress.Text = mSettings.PhysicalAddress;
                mEnabled.Checked = mSettings.Enabled;
            }
            else
            {
                mError.Text = "The node has no KNX interface settings.";
                mName.Enabled = mAddress.Enabled = mEnabled.Enabled = ok.Enabled = false;
            }
        }

        private void OnOk(object sender, EventArgs e)
        {
            // A KNX individual address has three parts: area.line.device
            var parts = mAddress.Text.Trim().Split('.');
            if (parts.Length != 3 || parts.Any(p => !int.TryParse(p, out _)))
            {
                mError.Text = "The physical address must look like 1.1.250.";
                return;
            }
            mSettings.PhysicalName = mName.Text.Trim();
            mSettings.PhysicalAddress = mAddress.Text.Trim();
            mSettings.Enabled = mEnabled.Checked;
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
