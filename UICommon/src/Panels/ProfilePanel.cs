/*
 * Lists saved connection profiles and lets the user search, add, import, edit, delete, reload and
 * connect to them, raising OnConnect once a profile is chosen. LoadPanel(host) must run first,
 * since nearly every member uses mHost and Settings. The host decides which
 * open-client/open-config entries are hidden, supplies the settings and about panels, and, when it
 * is not an IConfigMain, ClientProfile is kept in step with CurrentProfile. Settings go through a
 * lazily built store over the common data path plus two legacy sibling folders. Sub-panels are
 * shown by hiding the header and adding them as filling children, and are removed again by
 * CloseConnectionProperties or ClosePanel. Search filters a cached full list from a one-shot
 * thread-pool timer that each keystroke rearms.
 */
using MelviLix.Client.Data;
using MelviLix.Helpers;
using MelviLix.Helpers.Instance;
using MelviLix.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using UICommon.Common;
using UICommon.Controls;
using UICommon.Helpers;

namespace UICommon.Panels
{
    public partial class ProfilePanel : UserControl
    {
        /// <summary>
        /// Raised by Connect after the chosen profile has been stored in Settings.CurrentProfile,
        /// so handlers can read SelectedProfile.
        /// </summary>
        public delegate void OnConnectDelegate();
        public event OnConnectDelegate OnConnect;
        /// <summary>
        /// Lets Load re-post itself to the UI thread through BeginInvoke.
        /// </summary>
        public delegate void LoadInvoker();

        /// <summary>
        /// Created once and reused for both add and edit; its completion event comes back to
        /// CloseConnectionProperties.
        /// </summary>
        readonly ProfileSettings mConnectionPropertiesPanel;
        /// <summary>
        /// Assigned only by the public LoadPanel and null before that.
        /// </summary>
        IConnectionPanelHost mHost;
        readonly ResourceManager mResourceManager = new ResourceManager("NORSAVANTranslations.Properties.Localization", Assembly.Load("NORSAVANTranslations"));
        /// <summary>
        /// Holds the same list instance as Settings.ProfileList, so deletions from that list show
        /// up here too; search always filters this list, never the displayed one.
        /// </summary>
        List<ConnectionProfile> mFullList = new List<ConnectionProfile>();
        /// <summary>
        /// Replaced on each keystroke and cancelled by the timer callback and by StopSearchTimer.
        /// </summary>
        CancellationTokenSource mSearchTokenSource;
        /// <summary>
        /// Exists only between StartSearchTimer and StopSearchTimer; it is created disarmed and
        /// armed for a single shot by each text change.
        /// </summary>
        System.Threading.Timer mSearchTimer;
        ConnectionPanelSettingsStore mSettingsStore;

        /// <summary>
        /// Read only in Translate, so it must be set before LoadPanel to hide the Settings menu
        /// entry.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool HideSettings { get; set; }

        /// <summary>
        /// Reads through Settings, which is null until LoadSettings has run.
        /// </summary>
        public ConnectionProfile SelectedProfile
        {
            get { return Settings.CurrentProfile; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool EnableOffline { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ConnectionPanelSettings Settings { get; set; }

        /// <summary>
        /// Only builds controls and the editor; no profiles are loaded until LoadPanel(host).
        /// </summary>
        public ProfilePanel()
        {
            InitializeComponent();

            mConnectionPropertiesPanel = new ProfileSettings();
            mConnectionPropertiesPanel.ConnectionPropertiesComplete += CloseConnectionProperties;
        }
        /// <summary>
        /// Load the ConnectionPanel.
        /// </summary>
        public void LoadPanel(IConnectionPanelHost host)
        {
            label1.Text = GlobalVariables.AssemblyTitle;
            mHost = host;
            LoadPanel();
        }

        /// <summary>
        /// Translate and LoadSettings come before Load because Load binds Settings.ProfileList;
        /// calling this again re-reads the profiles from disk.
        /// </summary>
        private void LoadPanel()
        {
            Translate();
            LoadSettings();
            Load();
        }

        /// <summary>
        /// Reload the list and set some buttons.
        /// </summary>
        public void Load()
        {
            // When called off the UI thread it posts itself asynchronously and returns, so the
            // body below only runs on the UI thread.
            if (InvokeRequired)
            {
                LoadInvoker lLoad = Load;
                BeginInvoke(lLoad);
                return;
            }

            // Host types are compared as exact strings; each host hides the entries that would
            // open itself.
            if (mHost.Type == "NORSAVANConfig")
            {
                profileMenuOpenConfig.Visible = false;
                buttonOpenConfigHamburgerMenu.Visible = false;
            }
            if (mHost.Type == "NORSAVANClient")
            {
                profileMenuOpenClient.Visible = false;
                buttonOpenClientHamburgerMenu.Visible = false;
            }

            // If no entry equals CurrentProfile, the list's previous selection value stays as it
            // was.
            profileListView.Items = Settings.ProfileList;
            if (Settings.CurrentProfile != null)
            {
                foreach (ConnectionProfile lProfile in Settings.ProfileList)
                {
                    if (Settings.CurrentProfile == lProfile)
                        profileListView.SelectedItem = lProfile;
                }
            }
            profileListView.Refresh();
            mFullList = Settings.ProfileList;
            // Picks the last profile in the list, for example index 2 of three, and connects at
            // once. The flag is cleared even when the list is empty, so later Load calls never
            // reconnect.
            if (mHost.Reconnect)
            {
                if (profileListView.Items.Count > 0)
                {
                    Settings.CurrentProfile = profileListView.Items[profileListView.Items.Count - 1];
                    if (mHost is not IConfigMain)
                        Settings.ClientProfile = profileListView.Items[profileListView.Items.Count - 1];
                    Connect();
                }
                mHost.Reconnect = false;
            }

            // Keeps filtering working after a reload while the search bar is open;
            // StartSearchTimer does nothing if a timer already exists.
            if (panelSearch.Visible)
            {
                StartSearchTimer();
            }
        }

        public void Translate()
        {
            profileMenuConnect.Text = mResourceManager.GetString("Connect");
            profileMenuOpenConfig.Text = mResourceManager.GetString("OpenConfigurator");
            profileMenuEdit.Text = mResourceManager.GetString("Edit");
            profileMenuDelete.Text = mResourceManager.GetString("Delete");

            addProfileToolStripMenuItem.Text = mResourceManager.GetString("Add");
            importToolStripMenuItem.Text = mResourceManager.GetString("Import");
            settingsToolStripMenuItem.Text = mResourceManager.GetString("Settings");
            // HideSettings is only checked here, so changing it later needs another Translate
            // call.
            if (HideSettings)
                settingsToolStripMenuItem.Visible = false;
            aboutToolStripMenuItem.Text = mResourceManager.GetString("About");
            closeToolStripMenuItem.Text = mResourceManager.GetString("Close");
        }

        /// <summary>
        /// Save the connection list.
        /// </summary>
        public void SaveSettings()
        {
            SettingsStore.Save(Settings);
        }
        /// <summary>
        /// Load the connection list.
        /// </summary>
        public void LoadSettings()
        {
            // A fresh object is assigned first so that, if Load throws, the catch below works on
            // an empty settings object.
            Settings = new ConnectionPanelSettings();
            try
            {
                Settings = SettingsStore.Load();
                // For non-config hosts the stored ClientProfile wins: if it differs from
                // CurrentProfile, it becomes current and its LastTime is stamped.
                if (mHost is not IConfigMain)
                {
                    if (Settings.ClientProfile != null && Settings.CurrentProfile != Settings.ClientProfile)
                    {
                        Settings.ClientProfile.LastTime = DateTime.Now;
                        Settings.CurrentProfile = Settings.ClientProfile;
                    }
                }
            }
            catch (Exception)
            {
                // Any failure while loading is treated as having no saved settings, and the list
                // is seeded with one new profile that becomes current.
                ConnectionProfile lProfile = new ConnectionProfile(true);
                Settings.ProfileList.Add(lProfile);
                Settings.CurrentProfile = lProfile;
                if (mHost is not IConfigMain)
                {
                    Settings.ClientProfile = lProfile;
                }
            }
            mFullList = Settings.ProfileList;
        }

        private ConnectionPanelSettingsStore SettingsStore
        {
            get { 
                // Built on first use, so the data paths are read at that moment and not again.
                return mSettingsStore ?? (mSettingsStore = new ConnectionPanelSettingsStore(GlobalVariables.ApplicationCommonDataPath, GetLegacyDataPaths()));
            }
        }

        /// <summary>
        /// Returns the NORSAVANClient and NORSAVANConfig folders beside ApplicationDataPath: for X\App it
        /// yields X\NORSAVANClient and X\NORSAVANConfig. It is empty when that path has no parent.
        /// </summary>
        private static string[] GetLegacyDataPaths()
        {
            string? lParentPath = Path.GetDirectoryName(GlobalVariables.ApplicationDataPath);
            if (string.IsNullOrEmpty(lParentPath))
            {
                return Array.Empty<string>();
            }

            return new[]
            {
                Path.Combine(lParentPath, "NORSAVANClient"),
                Path.Combine(lParentPath, "NORSAVANConfig")
            };
        }

        /// <summary>
        /// Adjust the fields and panels sizes based on the user control size.
        /// </summary>
        private void ConnectionPanel_SizeChanged(object sender, EventArgs e)
        {
            // Wired to panelMain.SizeChanged; recomputes the list and search-box layout from
            // panelMain's size.
            FrameSizeClass.SetPanelSize(panelMain.Width, panelMain.Height, panel3, panelSearchBox, panel4, label2.Width);
        }
        /// <summary>
        /// Show the ConnectionProperties panel and hide the others.
        /// </summary>
        public void ShowConnectionPropertiesPanel()
        {
            // Uses a blocking Invoke, unlike Load, so the caller returns only after the editor is
            // on screen.
            if (InvokeRequired == true)
            {
                System.Windows.Forms.MethodInvoker lMeth = ShowConnectionPropertiesPanel;
                Invoke(lMeth);
                return;
            }
            // Hiding the header and list lets the Fill-docked editor take the whole client area.
            panel2.Visible = false;

            //Change settings for user control.
            panelMain.Visible = false;

            mConnectionPropertiesPanel.BackColor = Color.Transparent;
            mConnectionPropertiesPanel.Dock = DockStyle.Fill;
            mConnectionPropertiesPanel.Size = ClientSize;
            Controls.Add(mConnectionPropertiesPanel);

        }

        /// <summary>
        /// Called by the editor when it finishes. On success the edited profile becomes current,
        /// and also the client profile for non-config hosts; the settings are saved and LoadPanel
        /// then re-reads them from disk. On cancel nothing is saved.
        /// </summary>
        public void CloseConnectionProperties(bool success)
        {
            //** Show ConnectionPanel **//
            //Show hidden elements
            panel2.Visible = true;
            if (success)
            {
                Settings.CurrentProfile = mConnectionPropertiesPanel.CurrentProfile;
                if (mHost is not IConfigMain)
                {
                    Settings.ClientProfile = mConnectionPropertiesPanel.CurrentProfile;
                }
                SaveSettings();
                LoadPanel();
            }
            Controls.Remove(mConnectionPropertiesPanel);

            //Reset to original values.
            panelMain.Size = ClientSize;
            panelMain.Visible = true;

        }

        public void Connect()
        {
            // Needs CurrentProfile to be non-null, and for non-config hosts ClientProfile too,
            // because LastTime is written before the event is raised. Nothing is saved here.
            Settings.CurrentProfile.LastTime = DateTime.Now;
            if (mHost is not IConfigMain)
            {
                Settings.ClientProfile.LastTime = DateTime.Now;
            }
            // Stops search callbacks before control passes to OnConnect handlers.
            StopSearchTimer();
            OnConnect?.Invoke();
        }

        public void AddProfile()
        {
            ConnectionProfile lProfile = new ConnectionProfile(false);
            // The last argument is true for a new profile, while the edit handler passes false.
            mConnectionPropertiesPanel.ShowData(mHost, lProfile, Settings.ProfileList, true);
            ShowConnectionPropertiesPanel();
        }

        /// <summary>
        /// Menu handlers act on the list's SelectedItem, not on the profile the right-click event
        /// passed.
        /// </summary>
        private void aboutToolStripMenuConnect_Click(object sender, EventArgs e)
        {
            Settings.CurrentProfile = profileListView.SelectedItem;
            if (mHost is not IConfigMain)
            {
                Settings.ClientProfile = profileListView.SelectedItem;
            }
            Connect();
        }

        private void profileMenuOpenConfig_Click(object sender, EventArgs e)
        {
            mHost.OpenConfigurator(profileListView.SelectedItem);
        }

        private void profileMenuOpenClient_Click(object sender, EventArgs e)
        {
            OpenClient.StartProfile(profileListView.SelectedItem);
        }

        private void profileMenuEdit_Click(object sender, EventArgs e)
        {
            // Edit and delete do nothing when no item is selected.
            if (profileListView.SelectedIndex >= 0)
            {
                mConnectionPropertiesPanel.ShowData(mHost, profileListView.SelectedItem, Settings.ProfileList, false);
                ShowConnectionPropertiesPanel();
            }
        }

        private void profileMenuDelete_Click(object sender, EventArgs e)
        {
            if (profileListView.SelectedIndex >= 0)
            {
                // Saves immediately. CurrentProfile is left as it was even if it was the deleted
                // profile.
                ConnectionProfile lDeleted = profileListView.SelectedItem;
                Settings.ProfileList.Remove(lDeleted);
                SaveSettings();
                if (panelSearch.Visible && !string.IsNullOrEmpty(textBox1.Text))
                    profileListView.Items = profileListView.Items.Where(p => p != lDeleted).ToList();
                else
                    profileListView.Items = Settings.ProfileList;
                profileListView.Refresh();
            }
        }

        private void profileListView_RightClick(ConnectionProfile profile)
        {
            profileMenu.Show(Cursor.Position);
        }

        private void profileListView_Connect(ConnectionProfile profile)
        {
            Settings.CurrentProfile = profile;
            if (mHost is not IConfigMain)
            {
                Settings.ClientProfile = profile;
            }
            Connect();
        }

        private void addProfileToolStripMenuItemSvg_Click(object sender, EventArgs e)
        {
            AddProfile();
        }

        private void settingsToolStripMenuItemSvg_Click(object sender, EventArgs e)
        {
            ShowPanel(mHost.GetSettingsPanel());
        }

        private void aboutToolStripMenuItemSvg_Click(object sender, EventArgs e)
        {
            ShowPanel(mHost.GetAboutPanel());
        }

        private void closeToolStripMenuItemSvg_Click(object sender, EventArgs e)
        {
            mHost.Close();
        }

        /// <summary>
        /// The form gets this panel through ShowPanel(this) and must also be a Control, since it is
        /// cast and added as a Fill-docked child in front; ClosePanel reverses this.
        /// </summary>
        public void ShowPanel(IConnectionPanelForm form)
        {
            panel2.Visible = false;

            form.ShowPanel(this);
            Control lSettingsControl = (Control)form;
            lSettingsControl.Parent = this;
            lSettingsControl.Size = ClientSize;
            lSettingsControl.Dock = DockStyle.Fill;
            Controls.Add(lSettingsControl);
            lSettingsControl.BringToFront();
        }

        /// <summary>
        /// With reload true the settings are re-read from disk and the list rebuilt, for example
        /// after an import.
        /// </summary>
        public void ClosePanel(Control panel, bool reload)
        {
            panel2.Visible = true;
            Controls.Remove(panel);
            if (reload)
                LoadPanel();
        }

        private void cmButton1_Click(object sender, EventArgs e)
        {
            // Opens the menu above the button when its height would cross the primary screen's
            // working-area bottom, and otherwise below it, right-aligned. For a 146-wide menu and
            // a 47-wide button, x is -99, so the right edges line up.
            if (cmButton1.PointToScreen(new Point(0, cmButton1.Height)).Y + contextMenuStrip1.Size.Height > Screen.PrimaryScreen.WorkingArea.Height)
                contextMenuStrip1.Show(cmButton1, new Point(0, -1 * contextMenuStrip1.Size.Height));
            else
                contextMenuStrip1.Show(cmButton1, new Point(-(contextMenuStrip1.Width - cmButton1.Width), cmButton1.Height));
        }

        private void importToolStripMenuItemSvg_Click(object sender, EventArgs e)
        {
            ShowPanel(new ImportPanel());
        }

        private void textBox1_TextChanged(object sender, EventArgs e)
        {
            // Due time 300 with period -1 arms a single shot; each keystroke pushes the search
            // back by another 300 ms.
            mSearchTimer.Change(300, -1);
            mSearchTokenSource.Cancel();
            mSearchTokenSource = new CancellationTokenSource();
        }

        /// <summary>
        /// Opening shrinks panel3 by the bar's height and focuses the box. Closing restores the
        /// height and clears the text before StopSearchTimer, while the timer still exists, because
        /// clearing raises TextChanged and that rearms it.
        /// </summary>
        private void cmButton3_Click(object sender, EventArgs e)
        {
            panelSearch.Visible = !panelSearch.Visible;
            if (panelSearch.Visible)
            {
                panel3.Height = panel3.Height - panelSearch.Height;
                StartSearchTimer();
                textBox1.Select();
            }
            else
            {
                panel3.Height = panel3.Height + panelSearch.Height;
                textBox1.Text = "";
                // A count mismatch means a filtered list is showing, so the full list is rebound.
                if (profileListView.Items.Count != mFullList.Count)
                {
                    UpdateList(mFullList);
                }
                if(mSearchTimer != null)
                    StopSearchTimer();
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread and waits a further 300 ms before reading the text. Empty
        /// text restores the full list. Otherwise it keeps each profile whose string plus info text
        /// contains the query, ignoring case: "lab" matches "Lab Server". The result is handed to
        /// UpdateList.
        /// </summary>
        private async void SearchTimerCallback(object state)
        {
            try
            {
                mSearchTokenSource.Cancel();
                await Task.Delay(300);
                string lQuery = (string)Invoke(new Func<string>(() => textBox1.Text));
                if (string.IsNullOrEmpty(lQuery))
                {
                    UpdateList(mFullList);
                    return;
                }

                List<ConnectionProfile> lFullCopy = (List<ConnectionProfile>)Invoke(new Func<List<ConnectionProfile>>(() => new List<ConnectionProfile>(mFullList)));
                List<ConnectionProfile> lNewList = new List<ConnectionProfile>();
                foreach (ConnectionProfile lProfile in lFullCopy)
                {
                    if ($"{lProfile} {lProfile.GetInfoText()}".ToLower().Contains(lQuery.ToLower()))
                    {
                        lNewList.Add(lProfile);
                    }
                }
                UpdateList(lNewList);
            }
            catch (Exception)
            {
            }
        }

        public delegate void UpdateListInvoker(List<ConnectionProfile> newList);
        /// <summary>
        /// Marshals to the UI thread with BeginInvoke, because callers include the timer callback.
        /// </summary>
        private void UpdateList(List<ConnectionProfile> newList)
        {
            if (InvokeRequired == true)
            {
                UpdateListInvoker lConn = UpdateList;
                BeginInvoke(lConn, new object[] { newList });
                return;
            }

            profileListView.Items = newList;
        }

        /// <summary>
        /// Creates the timer disarmed with Timeout.Infinite, so nothing fires until the first text
        /// change.
        /// </summary>
        private void StartSearchTimer()
        {
            if (mSearchTimer != null)
                return;
            mSearchTokenSource = new CancellationTokenSource();
            mSearchTimer = new System.Threading.Timer(SearchTimerCallback, null, Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// Setting the timer to null lets a later StartSearchTimer create a fresh one.
        /// </summary>
        private void StopSearchTimer()
        {
            if (mSearchTimer == null)
                return;
            mSearchTokenSource.Cancel();
            mSearchTimer.Dispose();
            mSearchTimer = null;
        }

        /// <summary>
        /// Re-reads the settings from disk and rebinds the list without running Translate again.
        /// </summary>
        private void toolStripMenuItemSvg1_Click(object sender, EventArgs e)
        {
            LoadSettings();
            Load();
        }

        private void panelSearch_Paint(object sender, PaintEventArgs e)
        {

        }
    }
}
