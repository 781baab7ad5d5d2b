using System.Drawing;
using System.Net.Sockets;
using System.Windows.Forms;

namespace MelviLix.Client.Helpers
{
    /// <summary>
    /// Dialog that lists the servers answering a ServerDiscoveryClient broadcast on the local
    /// network. The search starts when the dialog is shown and the socket is closed with the
    /// dialog. OK (or a double-click on a row) returns DialogResult.OK with SelectedLocation and
    /// SelectedIP taken from the chosen row.
    /// </summary>
    public class ServerFindForm : Form
    {
        public string SelectedLocation { get; private set; }
        public string SelectedIP { get; private set; }

        private delegate void ServerFoundInvoker(string username, string location, string ip);

        private ServerDiscoveryClient mDiscoveryClient;

        private ListView listViewServers;
        private ColumnHeader columnLocation;
        private ColumnHeader columnUser;
        private ColumnHeader columnIP;
        private Label labelStatus;
        private Panel panelButtons;
        private Button buttonSearch;
        private Button buttonOK;
        private Button buttonCancel;

        public ServerFindForm()
        {
            InitializeComponent();
        }

        private void ServerFindForm_Shown(object sender, EventArgs e)
        {
            StartSearch();
        }

        private void StartSearch()
        {
            StopSearch();
            listViewServers.Items.Clear();
            labelStatus.Text = "Searching...";

            mDiscoveryClient = new ServerDiscoveryClient();
            mDiscoveryClient.ServerFound += ServerFound;
            try
            {
                mDiscoveryClient.FindService();
            }
            catch (SocketException ex)
            {
                labelStatus.Text = ex.Message;
                StopSearch();
            }
        }

        private void StopSearch()
        {
            if (mDiscoveryClient != null)
            {
                mDiscoveryClient.ServerFound -= ServerFound;
                mDiscoveryClient.Close();
                mDiscoveryClient = null;
            }
        }

        /// <summary>
        /// Called on the socket's thread; each server is listed once even when it answers on
        /// several network cards.
        /// </summary>
        private void ServerFound(string username, string location, string ip)
        {
            if (InvokeRequired)
            {
                if (!IsDisposed)
                {
                    BeginInvoke(new ServerFoundInvoker(ServerFound), username, location, ip);
                }
                return;
            }

            foreach (ListViewItem existing in listViewServers.Items)
            {
                if (existing.SubItems[0].Text == location && existing.SubItems[2].Text == ip)
                {
                    return;
                }
            }

            listViewServers.Items.Add(new ListViewItem(new[] { location, username, ip }));
            labelStatus.Text = listViewServers.Items.Count + " found.";
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            if (listViewServers.SelectedItems.Count == 0)
            {
                return;
            }

            ListViewItem item = listViewServers.SelectedItems[0];
            SelectedLocation = item.SubItems[0].Text;
            SelectedIP = item.SubItems[2].Text;

            DialogResult = DialogResult.OK;
            Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void buttonSearch_Click(object sender, EventArgs e)
        {
            StartSearch();
        }

        private void listViewServers_SelectedIndexChanged(object sender, EventArgs e)
        {
            buttonOK.Enabled = listViewServers.SelectedItems.Count > 0;
        }

        private void ServerFindForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            StopSearch();
        }

        private void InitializeComponent()
        {
            listViewServers = new ListView();
            columnLocation = new ColumnHeader();
            columnUser = new ColumnHeader();
            columnIP = new ColumnHeader();
            labelStatus = new Label();
            panelButtons = new Panel();
            buttonSearch = new Button();
            buttonOK = new Button();
            buttonCancel = new Button();
            panelButtons.SuspendLayout();
            SuspendLayout();
            // 
            // listViewServers
            // 
            listViewServers.Columns.AddRange(new[] { columnLocation, columnUser, columnIP });
            listViewServers.Dock = DockStyle.Fill;
            listViewServers.FullRowSelect = true;
            listViewServers.HideSelection = false;
            listViewServers.MultiSelect = false;
            listViewServers.Name = "listViewServers";
            listViewServers.TabIndex = 0;
            listViewServers.View = View.Details;
            listViewServers.SelectedIndexChanged += listViewServers_SelectedIndexChanged;
            listViewServers.DoubleClick += buttonOK_Click;
            // 
            // columns
            // 
            columnLocation.Text = "Location";
            columnLocation.Width = 180;
            columnUser.Text = "User";
            columnUser.Width = 120;
            columnIP.Text = "IP";
            columnIP.Width = 120;
            // 
            // labelStatus
            // 
            labelStatus.Dock = DockStyle.Top;
            labelStatus.Name = "labelStatus";
            labelStatus.Padding = new Padding(3);
            labelStatus.Size = new Size(444, 24);
            labelStatus.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // panelButtons
            // 
            panelButtons.Controls.Add(buttonSearch);
            panelButtons.Controls.Add(buttonOK);
            panelButtons.Controls.Add(buttonCancel);
            panelButtons.Dock = DockStyle.Bottom;
            panelButtons.Name = "panelButtons";
            panelButtons.Padding = new Padding(5);
            panelButtons.Size = new Size(444, 40);
            // 
            // buttonSearch
            // 
            buttonSearch.Dock = DockStyle.Left;
            buttonSearch.Name = "buttonSearch";
            buttonSearch.Size = new Size(90, 30);
            buttonSearch.TabIndex = 3;
            buttonSearch.Text = "Search";
            buttonSearch.Click += buttonSearch_Click;
            // 
            // buttonOK
            // 
            buttonOK.Dock = DockStyle.Right;
            buttonOK.Enabled = false;
            buttonOK.Name = "buttonOK";
            buttonOK.Size = new Size(90, 30);
            buttonOK.TabIndex = 1;
            buttonOK.Text = "OK";
            buttonOK.Click += buttonOK_Click;
            // 
            // buttonCancel
            // 
            buttonCancel.Dock = DockStyle.Right;
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new Size(90, 30);
            buttonCancel.TabIndex = 2;
            buttonCancel.Text = "Cancel";
            buttonCancel.Click += buttonCancel_Click;
            // 
            // ServerFindForm
            // 
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            ClientSize = new Size(444, 300);
            Controls.Add(listViewServers);
            Controls.Add(labelStatus);
            Controls.Add(panelButtons);
            Font = new Font("Arial", 9.75F);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            Name = "ServerFindForm";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Find";
            Shown += ServerFindForm_Shown;
            FormClosed += ServerFindForm_FormClosed;
            panelButtons.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
