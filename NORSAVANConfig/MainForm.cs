/*
 * The configurator's main window. It starts with UICommon's ProfilePanel; connecting to a profile
 * swaps in a ConnectionStatus screen that runs a ServerConnection, and once the configuration is
 * loaded the window shows it in a NodeTreeView. A cancelled connection returns to the profiles.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MelviLix.Client.Common;
using MelviLix.Client.Data;
using MelviLix.Config.Controls;
using MelviLix.Config.Forms;
using MelviLix.Config.Helpers;
using MelviLix.Config.Log;
using MelviLix.Config.SettingsAdapters;
using MelviLix.Dtos;
using MelviLix.Helpers.Help;
using MelviLix.Helpers.Instance;
using MelviLix.Helpers.Namespace;
using MelviLix.Helpers.Serialization;
using MelviLix.Interfaces;
using MelviLix.Node.Common;
using MelviLix.References.Common;
using MelviLix.Services.Params;
using UICommon.Controls;
using NORSAVANConfig.Connection;
using UICommon.Common;
using UICommon.Connection;
using UICommon.Panels;

namespace NORSAVANConfig
{
    public class MainForm : Form, IConnectionPanelHost, IConfigMain, IConfig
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
            // A double click on a profile raises its click and its double click: one connect runs.
            if (mConnectionStatus != null) return;
            ConnectionProfile profile = mProfilePanel.SelectedProfile;
            var update = new InstallInfo(null, InstallInfo.AppNameEnum.NORSAVANConfig);
            Connection = new ServerConnection { Update = update };

            mConnectionStatus = new ConnectionStatus();
            mConnectionStatus.InitPanel(Connection, new Install(update), profile);
            mConnectionStatus.ConnectionComplete += ConnectionStatus_ConnectionComplete;
            mConnectionStatus.ConnectionAbort += ConnectionStatus_ConnectionAbort;

            mProfilePanel.Visible = false;
            Controls.Add(mConnectionStatus);
            mConnectionStatus.BringToFront();
            mConnectionStatus.Connect(profile);
        }

        private async void ConnectionStatus_ConnectionComplete()
        {
            // The login panel may have changed the profile's user and password.
            mProfilePanel.SaveSettings();
            CloseConnectionStatus();
            // The API client (media upload of new nodes) logs in with the profile's user before the tree can be edited.
            AspClient = new AspHttpClient(new Uri(Connection.Profile.CurrentUrl));
            try
            {
                await AspClient.LoginAsync(new LoginDto { UserName = Connection.Profile.UserName, Password = Connection.Profile.Password }, CancellationToken.None);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }

            // The tree on the left; values (F3), settings (F4) and help (F1) of the selected node on the right.
            Split = new SplitContainer { Dock = DockStyle.Fill };
            NodeTreeView = new NodeTreeView { Dock = DockStyle.Fill };
            NodeTreeView.EnableEditMode();
            Split.Panel1.Controls.Add(NodeTreeView);
            // The controller's logs in tabs beside the configuration; a log loads when its tab is shown.
            Tabs = new TabControl { Dock = DockStyle.Fill };
            Tabs.TabPages.Add("Configuration");
            Tabs.TabPages[0].Controls.Add(Split);
            foreach (var (title, panel) in new (string, BaseLogPanel)[] { ("Devices", new DevicesLogPanel()), ("Admin", new AdminLogPanel()), ("Users", new UsersLogPanel()), ("Monitor", new MonitorLogPanel()), ("Debug", new DebugLogPanel()) })
            {
                var page = new TabPage(title) { Tag = panel };
                panel.Dock = DockStyle.Fill;
                page.Controls.Add(panel);
                Tabs.TabPages.Add(page);
            }
            Tabs.SelectedIndexChanged += (s, e) => (Tabs.SelectedTab.Tag as BaseLogPanel)?.LoadData(this);
            Controls.Add(Tabs);
            Split.SplitterDistance = ClientSize.Width / 3;
            mConfiguration = Connection.Configuration;
            ShowTree();
            Text = GlobalVariables.AssemblyTitle + " - " + Connection.Profile.Name;
        }

        public SplitContainer Split { get; private set; }

        public TabControl Tabs { get; private set; }

        private NodeHost mConfiguration;

        private void ShowTree()
        {
            mConfiguration.Init(this);
            NodeTreeView.ShowConfiguration(this, mConfiguration);
        }

        private void ShowRight(Control control)
        {
            foreach (Control c in Split.Panel2.Controls.Cast<Control>().ToList()) c.Dispose();
            control.Dock = DockStyle.Fill;
            Split.Panel2.Controls.Add(control);
        }

        #region IConfig

        public IConfig IConfigPanel => this;

        public NodeHost Configuration => mConfiguration;

        public WebClient WebService => Connection?.WebService;

        public AspHttpClient AspClient { get; private set; }

        public TreeView GetConfigNodes() => NodeTreeView;

        public Image GetIcon(string assembly, string icon, int size)
        {
            // An icon the node type's own assembly embeds; otherwise the common image library's.
            Assembly asm = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == assembly);
            string resource = icon == null ? null : asm?.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith("." + icon, StringComparison.OrdinalIgnoreCase));
            if (resource != null)
                using (Stream stream = asm.GetManifestResourceStream(resource))
                    return GetImageFromArray(ReadAll(stream), icon, size);
            return BitmapGet.GetIcon(icon != null && Path.GetExtension(icon) == "" ? icon + ".svg" : icon, size);
        }

        public Image GetImageFromArray(byte[] data, string name, int size)
        {
            if (data == null || data.Length == 0) return null;
            try
            {
                using (var image = Image.FromStream(new MemoryStream(data)))
                    return new Bitmap(image, size, size);
            }
            catch (ArgumentException)
            {
                return null; // not an image the system can decode
            }
        }

        private static byte[] ReadAll(Stream stream)
        {
            if (stream == null) return null;
            using (var mem = new MemoryStream())
            {
                stream.CopyTo(mem);
                return mem.ToArray();
            }
        }

        public Stream GetMediaFile(string mediaPath) => WebService?.GetMediaFile(new NodePathParams { Path = mediaPath });

        public Stream GetDataFile(string nodePath, string fileName) => WebService?.GetDataFile(new GetDataFileParam { Path = nodePath, Name = fileName });

        public NodeHost GetNodeCopy(string path)
        {
            using (Stream stream = WebService?.GetNodeCopy(new NodePathParams { Path = path }))
                return stream == null ? null : NorsavanSerializer.Deserialize<NodeHost>(new StreamReader(stream).ReadToEnd());
        }

        public List<UsageBaseInfo> FindExternalUsages(string path)
        {
            using (Stream stream = WebService?.FindExternalUsages(new NodePathParams { Path = path }))
                return stream == null ? new List<UsageBaseInfo>() : NorsavanSerializer.Deserialize<List<UsageBaseInfo>>(new StreamReader(stream).ReadToEnd());
        }

        public void SetValue(NodeHost host, string name, object value)
        {
            host.SetValue(name, value);
        }

        public void ShowValueSettings(NodeHost host)
        {
            var panel = new ValueSettingPanel();
            ShowRight(panel);
            panel.ShowNodeValues(host, true);
        }

        public void ShowSettings(NodeHost host)
        {
            ShowRight(new PropertyGrid { SelectedObject = new SettingsInfoGridAdapter(host, host.NodeObject.NodeSettings, null) });
        }

        public void ShowFunctions(NodeHost host)
        {
            using (var form = new FunctionsForm(host))
            {
                form.ShowNodeFunctions();
                form.ShowDialog(this);
            }
        }

        public void ShowHelp(string nodeType)
        {
            var view = new NORSAVANWebView();
            ShowRight(view);
            view.NavigateToStringAsync(HelpGenerator.GenerateHelpString(NamespaceBrowser.GetNodeTypeInfo(nodeType)));
        }

        public void ImportNode()
        {
            if (!(NodeTreeView.SelectedNode?.Tag is NodeHost parent)) return;
            using (var dialog = new OpenFileDialog())
            {
                if (dialog.ShowDialog(this) != DialogResult.OK) return;
                NodeHost imported = NorsavanSerializer.Deserialize<NodeHost>(File.ReadAllText(dialog.FileName));
                if (imported != null)
                    NodeTreeView.ImportNodeAdd(imported, parent);
            }
        }

        public void ExportNode()
        {
            if (!(NodeTreeView.SelectedNode?.Tag is NodeHost host)) return;
            using (var dialog = new SaveFileDialog { FileName = host.Name })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    File.WriteAllText(dialog.FileName, NorsavanSerializer.Serialize(GetNodeCopy(host.Path)));
            }
        }

        public void Undo()
        {
            WebService.Undo();
            ReloadConfiguration();
        }

        public void Redo()
        {
            WebService.Redo();
            ReloadConfiguration();
        }

        /// <summary>
        /// Undo/redo run on the controller's tree; the tree is loaded again to show the result.
        /// </summary>
        private void ReloadConfiguration()
        {
            using (Stream stream = WebService.GetConfigData(new GetConfigDataParams { CurrentPath = "" }))
                mConfiguration = NorsavanSerializer.Deserialize<NodeHost>(new StreamReader(stream).ReadToEnd());
            ShowTree();
        }

        #endregion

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
