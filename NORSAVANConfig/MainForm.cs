/*
 * The configurator's main window. It starts with UICommon's ProfilePanel; connecting to a profile
 * swaps in a ConnectionStatus screen that runs a ServerConnection, and once the configuration is
 * loaded the window shows it in a NodeTreeView. A cancelled connection returns to the profiles.
 */
using System.Drawing;
using System.Windows.Forms;
using MelviLix.Client.Data;
using MelviLix.Config.Controls;
using MelviLix.Helpers.Instance;
using NORSAVANConfig.Connection;
using UICommon.Common;
using UICommon.Panels;

namespace NORSAVANConfig
{
    public class MainForm : Form, IConnectionPanelHost
    {
        private readonly ProfilePanel mProfilePanel;
        private ConnectionStatus mConnectionStatus;

        public MainForm()
        {
            Text = GlobalVariables.AssemblyTitle;
            ClientSize = new Size(1000, 700);
            StartPosition = FormStartPosition.CenterScreen;

            // The configurator has no connection settings of its own, so the panel hides that entry.
            mProfilePanel = new ProfilePanel { Dock = DockStyle.Fill, HideSettings = true };
            mProfilePanel.OnConnect += ProfilePanel_OnConnect;
            Controls.Add(mProfilePanel);
            mProfilePanel.LoadPanel(this);
        }

        public ProfilePanel ProfilePanel => mProfilePanel;

        /// <summary>
        /// The connection of the last connect; its Configuration is shown once connected.
        /// </summary>
        public ServerConnection Connection { get; private set; }

        public NodeTreeView NodeTreeView { get; private set; }

        public bool Reconnect { get; set; }

        public string Type => "NORSAVANConfig";

        public IConnectionPanelForm GetSettingsPanel()
        {
            return null;
        }

        public IConnectionPanelForm GetAboutPanel()
        {
            return new AboutPanel();
        }

        public void OpenConfigurator(ConnectionProfile profile)
        {
            mProfilePanel.Settings.CurrentProfile = profile;
            mProfilePanel.Connect();
        }

        private void ProfilePanel_OnConnect()
        {
            ConnectionProfile profile = mProfilePanel.SelectedProfile;
            Connection = new ServerConnection();

            mConnectionStatus = new ConnectionStatus();
            mConnectionStatus.InitPanel(Connection, null, profile);
            mConnectionStatus.ConnectionComplete += ConnectionStatus_ConnectionComplete;
            mConnectionStatus.ConnectionAbort += ConnectionStatus_ConnectionAbort;

            mProfilePanel.Visible = false;
            Controls.Add(mConnectionStatus);
            mConnectionStatus.BringToFront();
            mConnectionStatus.Connect(profile);
        }

        private void ConnectionStatus_ConnectionComplete()
        {
            // The login panel may have changed the profile's user and password.
            mProfilePanel.SaveSettings();
            CloseConnectionStatus();

            NodeTreeView = new NodeTreeView { Dock = DockStyle.Fill };
            Controls.Add(NodeTreeView);
            NodeTreeView.ShowConfiguration(null, Connection.Configuration);
            Text = GlobalVariables.AssemblyTitle + " - " + Connection.Profile.Name;
        }

        private void ConnectionStatus_ConnectionAbort()
        {
            CloseConnectionStatus();
            mProfilePanel.Visible = true;
        }

        private void CloseConnectionStatus()
        {
            Controls.Remove(mConnectionStatus);
            mConnectionStatus.Dispose();
            mConnectionStatus = null;
        }
    }
}
