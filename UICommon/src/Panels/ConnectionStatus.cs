/*
 * Shows the progress of a client connection for one profile and decides what happens next from
 * status reports pushed by an IConnection. InitPanel must run first: it creates two one-second
 * Windows Forms timers and subscribes SetConnectionStatus to the main
 * connection and, when one is given, to a second install connection. SetConnectionStatus is the
 * hub: it moves to the UI thread, resets the buttons, then per state raises ConnectionComplete,
 * starts a five-second reconnect countdown, swaps in a login panel, or starts an install
 * countdown. Cancel or a Close state disconnects both connections, disposes the timers and raises
 * ConnectionAbort.
 */
using MelviLix;
using UICommon.Helpers;
using MelviLix.Client.Data;
using UICommon.Common;
using UICommon.Controls;
using MelviLix.Config.Helpers;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

namespace UICommon.Panels
{
    public class ConnectionStatus : CMFormFullScreen
    {
        /// <summary>
        /// Last state and message reported; only SetConnectionStatus writes them.
        /// </summary>
        public ConnectionStatusFormState State { get; set; }
        public string MessageString { get; set; }

        /// <summary>
        /// Delegate types used to re-post the two callbacks through BeginInvoke when they arrive
        /// off the UI thread.
        /// </summary>
        public delegate void ProgressBarMsgInvoker(int progress);
        public delegate void StatusBarMsgInvoker(ConnectionStatusFormState buttons, string message);
        public delegate void ConnectionCompleteDelegate();
        public delegate void ConnectionAbortDelegate();
        public delegate void CloseApplicationDelegate();

        public event ConnectionCompleteDelegate ConnectionComplete;
        public event ConnectionAbortDelegate ConnectionAbort;
        public event CloseApplicationDelegate CloseApplication;

        private ConnectionProfile mProfile;

        /// <summary>
        /// Seconds left before StartInstallation fires by itself; SetConnectionStatus overwrites it
        /// with 30 or 5 before each countdown starts.
        /// </summary>
        private int mAutoInstallTimeout = 30;
        /// <summary>
        /// Seconds left before an automatic Connect; StartReconnect resets it to 5 before the timer
        /// is enabled, so this initial value is never read by a tick.
        /// </summary>
        private int mReconnectTimeout = 10;

        private IConnection mConnectionClass;
        /// <summary>
        /// Optional second connection used to install a new version; when it is null, InitPanel
        /// skips its event subscriptions.
        /// </summary>
        private IConnection mInstallConnectionClass;
        private LoginPanel mLoginPanel;
        /// <summary>
        /// Button captions are looked up here by key for the localized text.
        /// </summary>
        private readonly ResourceManager mResourceManager = new ResourceManager(
            "MelviLix.Properties.Localization",
            Assembly.Load("MelviLix"));

        private Timer mAutoInstallTimer;
        private Timer mReconnectTimer;

        /// <summary>
        /// The UpdatePlugins state sets this, and nothing in this class resets it; while true,
        /// StartInstallation launches the external plugin updater instead of using the install
        /// connection.
        /// </summary>
        private bool mInstallPlugins;

        private IContainer components;
        private CMFrame panel1;
        private Panel panel5;
        private Label labelProfileName;
        private CMButton cmButtonCancel;
        private CMButton cmButtonInstall;
        private Panel cmPanel1;
        private CMButton cmButtonConfirm;
        private Panel panel2;
        private PictureBox pictureBox1;
        private Label label1;
        private TableLayoutPanel tableLayoutPanel1;
        private PictureBox pictureBox2;

        public ConnectionStatus()
        {
            // The controls must exist before the logo, the form setup and Translate below touch
            // them.
            InitializeComponent();

            pictureBox1.Image = BitmapGet.GetCommonIcon("LogoC", pictureBox1.Height);

            InitCMForm();

            // The login panel is built before Translate runs, because Translate also translates
            // it.
            mLoginPanel = new LoginPanel();
            mLoginPanel.LoginComplete += CloseLoginPanel;
            mLoginPanel.Reconnect += Reconnect;

            Translate();
        }

        /// <summary>
        /// Must be called before Connect, StartConnect or any status report, since those use the
        /// timers and the connection assigned here.
        /// </summary>
        public void InitPanel(IConnection connection, IConnection installConnection, ConnectionProfile currentProfile)
        {
            // Create timer to automatically start install
            mAutoInstallTimer = new Timer();
            mAutoInstallTimer.Interval = 1000;
            mAutoInstallTimer.Tick += mAutoInstallTimer_Tick;

            // Create reconnect timer
            mReconnectTimer = new Timer();
            mReconnectTimer.Interval = 1000;
            mReconnectTimer.Tick += mReconnectTimer_Tick;

            mConnectionClass = connection;
            mInstallConnectionClass = installConnection;

            mConnectionClass.SetConnectionStatus += SetConnectionStatus;

            if (mInstallConnectionClass != null)
            {
                mInstallConnectionClass.SetConnectionStatus += SetConnectionStatus;
            }
        }

        public void Translate()
        {
            cmButtonConfirm.Text = mResourceManager.GetString("Connect");
            cmButtonCancel.Text = mResourceManager.GetString("Cancel");
            cmButtonInstall.Text = mResourceManager.GetString("InstallButton");

            mLoginPanel.Translate();
        }

        /// <summary>
        /// Connects at once. A null profile hides the profile header, leaves mProfile at its
        /// earlier value for later reconnects, and passes null itself to the connection.
        /// </summary>
        public void Connect(ConnectionProfile profile)
        {
            if (profile != null)
            {
                mProfile = profile;

                labelProfileName.Text = profile.Name;
            }
            else
            {
                panel5.Visible = false;
            }

            mConnectionClass.Connect(profile);
        }

        /// <summary>
        /// Same profile handling as Connect, but instead of connecting now it starts the
        /// five-second countdown whose last tick calls Connect(mProfile).
        /// </summary>
        public void StartConnect(ConnectionProfile profile)
        {
            if (profile != null)
            {
                mProfile = profile;

                labelProfileName.Text = profile.Name;
            }
            else
            {
                panel5.Visible = false;
            }

            StartReconnect();
        }

        public void SetProgressBar(int progress)
        {
            // Reports from a worker thread are queued to the UI thread with BeginInvoke, which
            // does not block the caller.
            if (InvokeRequired)
            {
                ProgressBarMsgInvoker method = SetProgressBar;
                BeginInvoke(method, progress);
                return;
            }
        }

        public void SetConnectionStatus(ConnectionStatusFormState state, string message)
        {
            if (InvokeRequired)
            {
                StatusBarMsgInvoker method = SetConnectionStatus;
                BeginInvoke(method, new object[] { state, message });
                return;
            }

            MessageString = message;
            label1.Text = MessageString;

            State = state;

            // Every report starts from a neutral layout: install and confirm hidden, reconnect
            // countdown stopped and its caption restored. A new report therefore cancels a
            // countdown still running from an earlier Error.
            cmButtonInstall.Visible = false;
            cmButtonConfirm.Visible = false;

            mReconnectTimer.Stop();
            mReconnectTimer.Enabled = false;
            cmButtonConfirm.Text = mResourceManager.GetString("Connect");

            if (state == ConnectionStatusFormState.Connected)
            {
                label1.Text = "";

                ConnectionComplete?.Invoke();

                return;
            }
            else if (state == ConnectionStatusFormState.Error)
            {
                // Error shows the Connect button for a manual retry and also arms the automatic
                // countdown.
                cmButtonConfirm.Visible = true;

                StartReconnect();

                return;
            }
            else if (state == ConnectionStatusFormState.LoginError)
            {
                ShowLoginPanel();

                return;
            }
            else if (state == ConnectionStatusFormState.DownloadNewVersion)
            {
                // A new version waits 30 seconds before the install starts by itself; the tick
                // handler counts down one step per second.
                mAutoInstallTimeout = 30;
                mAutoInstallTimer.Start();

                cmButtonInstall.Visible = true;
                cmButtonConfirm.Visible = false;

                return;
            }
            else if (state == ConnectionStatusFormState.UpdatePlugins)
            {
                // Plugin updates wait only 5 seconds, and the flag sends StartInstallation to the
                // external updater.
                mAutoInstallTimeout = 5;
                mAutoInstallTimer.Start();

                mInstallPlugins = true;

                cmButtonInstall.Visible = true;
                cmButtonConfirm.Visible = false;

                return;
            }
            else if (state == ConnectionStatusFormState.CancelDisabled)
            {
                cmButtonCancel.Visible = false;
                return;
            }
            else if (state == ConnectionStatusFormState.CancelEnabled)
            {
                cmButtonCancel.Visible = true;
                return;
            }
            else if (state == ConnectionStatusFormState.Close)
            {
                // Close behaves exactly like pressing Cancel.
                buttonCancel_Click(null, null);

                return;
            }
        }

        /// <summary>
        /// Tears down in order: disconnect both connections, stop and dispose both timers, then
        /// raise ConnectionAbort so the owner can react. The null checks cover a cancel that comes
        /// before InitPanel has run.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            if (mConnectionClass != null)
            {
                mConnectionClass.DisconnectAsync();
            }

            if (mInstallConnectionClass != null)
            {
                mInstallConnectionClass.DisconnectAsync();
            }

            if (mAutoInstallTimer != null)
            {
                mAutoInstallTimer.Stop();
                mAutoInstallTimer.Dispose();
            }

            if (mReconnectTimer != null)
            {
                mReconnectTimer.Stop();
                mReconnectTimer.Dispose();
            }

            ConnectionAbort?.Invoke();
        }

        private void buttonInstall_Click(object sender, EventArgs e)
        {
            StartInstallation();
        }

        private void cmButtonConfirm_Click(object sender, EventArgs e)
        {
            mReconnectTimer.Stop();
            mReconnectTimer.Enabled = false;
            cmButtonConfirm.Text = mResourceManager.GetString("Connect");

            mConnectionClass.Connect(mProfile);

            cmButtonConfirm.Visible = false;
        }

        private void StartInstallation()
        {
            if (mInstallPlugins == true)
            {
                // The updater is started from this assembly's directory and receives the entry
                // executable's file name as its only argument.
                string executablePath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

                System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
                startInfo.WorkingDirectory = executablePath;
                startInfo.FileName = "PluginUpdater.exe";
                startInfo.Arguments = System.IO.Path.GetFileName(Assembly.GetEntryAssembly().Location);
                // The "runas" verb asks Windows for elevation, which only works with
                // UseShellExecute set to true.
                startInfo.Verb = "runas";
                startInfo.UseShellExecute = true;
                try
                {
                    System.Diagnostics.Process.Start(startInfo);
                }
                catch (Win32Exception)
                {
                    return;
                }

                // The application shuts down right after launching the updater, through the
                // owner's handler when one is attached, otherwise through Application.Exit.
                if (CloseApplication != null)
                    CloseApplication();
                else
                    Application.Exit();

                return;
            }
            else
            {
                // New-version path: stop the countdown so it cannot fire a second time, then
                // connect the install connection with the current profile.
                mAutoInstallTimer.Stop();
                mAutoInstallTimer.Enabled = false;

                mInstallConnectionClass.Connect(mProfile);
                cmButtonInstall.Visible = false;
            }
        }

        private void mAutoInstallTimer_Tick(object sender, EventArgs e)
        {
            // The timer is stopped on each tick and re-enabled only while time remains, so it
            // fires once per second. Starting from 30, the button reads "(29)" down to "(1)", and
            // the thirtieth tick reaches 0 and calls StartInstallation without re-enabling the
            // timer.
            mAutoInstallTimer.Stop();
            mAutoInstallTimeout--;

            if (mAutoInstallTimeout == 0)
            {
                StartInstallation();
            }
            else
            {
                cmButtonInstall.Text = mResourceManager.GetString("InstallButton") + " (" + mAutoInstallTimeout.ToString() + ")";
                mAutoInstallTimer.Enabled = true;
            }
        }

        private void StartReconnect()
        {
            // Always restarts from 5 seconds, even if a countdown was already running.
            mReconnectTimeout = 5;
            mReconnectTimer.Enabled = true;
            mReconnectTimer.Start();
        }

        private void mReconnectTimer_Tick(object sender, EventArgs e)
        {
            // Starting from 5, the button reads "(4)" to "(1)". The fifth tick reaches 0, calls
            // Connect(mProfile), leaves the timer off and restores the plain caption in the same
            // handler.
            mReconnectTimer.Stop();
            mReconnectTimeout--;
            cmButtonConfirm.Text = mResourceManager.GetString("Connect") + " (" + mReconnectTimeout.ToString() + ")";

            if (mReconnectTimeout == 0)
            {
                Connect(mProfile);
                mReconnectTimer.Enabled = false;
                cmButtonConfirm.Text = mResourceManager.GetString("Connect");
            }
            else
            {
                mReconnectTimer.Enabled = true;
            }
        }

        private void ConnectionStatus_SizeChanged(object sender, EventArgs e)
        {
            // On every resize, panel2's size and panel1 are passed to FrameSizeClass.SetPanelSize
            // to lay out the status frame.
            FrameSizeClass.SetPanelSize(panel2.Width, panel2.Height, panel1, null, null, 0);
        }

        public void ShowLoginPanel()
        {
            // Unlike the status callbacks, this uses a synchronous Invoke, so a worker thread
            // waits until the login panel is on screen.
            if (InvokeRequired)
            {
                MethodInvoker method = ShowLoginPanel;
                Invoke(method, Array.Empty<object>());
                return;
            }

            // The status frame is hidden, and the login panel is loaded with the current profile
            // and docked over the whole client area.
            panel1.Visible = false;

            mLoginPanel.LoadData(mProfile);

            mLoginPanel.Size = ClientSize;
            mLoginPanel.Dock = DockStyle.Fill;
            Controls.Add(mLoginPanel);
            mLoginPanel.BringToFront();
        }

        /// <summary>
        /// Handler for the login panel's LoginComplete: restores the status frame and reports an
        /// abort to the owner instead of reconnecting.
        /// </summary>
        public void CloseLoginPanel()
        {
            panel1.Visible = true;
            Controls.Remove(mLoginPanel);
            
            ConnectionAbort?.Invoke();
        }

        /// <summary>
        /// Handler for the login panel's Reconnect: restores the status frame and connects at once
        /// with the stored profile.
        /// </summary>
        public void Reconnect()
        {
            panel1.Visible = true;
            Controls.Remove(mLoginPanel);
            Connect(mProfile);
        }

        protected override void Dispose(bool disposing)
        {
            // Only the designer's component container is disposed here before the base cleanup.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout. A bottom bar holds three right-docked buttons, and Install and
        /// Confirm stay hidden until a state shows them. A seven-row percentage table puts the logo
        /// in row 1, the spinner in row 3 and the status message in row 5.
        /// </summary>
        private void InitializeComponent()
        {
            cmPanel1 = new Panel();
            cmButtonCancel = new CMButton();
            cmButtonInstall = new CMButton();
            cmButtonConfirm = new CMButton();
            panel1 = new CMFrame();
            tableLayoutPanel1 = new TableLayoutPanel();
            pictureBox2 = new PictureBox();
            pictureBox1 = new PictureBox();
            label1 = new Label();
            panel5 = new Panel();
            labelProfileName = new Label();
            panel2 = new Panel();
            cmPanel1.SuspendLayout();
            panel1.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            ((ISupportInitialize)pictureBox2).BeginInit();
            ((ISupportInitialize)pictureBox1).BeginInit();
            panel5.SuspendLayout();
            panel2.SuspendLayout();
            SuspendLayout();
            // 
            // cmPanel1
            // 
            cmPanel1.BackgroundImageLayout = ImageLayout.Stretch;
            cmPanel1.Controls.Add(cmButtonCancel);
            cmPanel1.Controls.Add(cmButtonInstall);
            cmPanel1.Controls.Add(cmButtonConfirm);
            cmPanel1.Dock = DockStyle.Bottom;
            cmPanel1.Font = new Font("Arial", 9.75F);
            cmPanel1.ForeColor = SystemColors.ControlDarkDark;
            cmPanel1.Location = new Point(5, 312);
            cmPanel1.Name = "cmPanel1";
            cmPanel1.Padding = new Padding(0, 5, 0, 0);
            cmPanel1.Size = new Size(369, 55);
            cmPanel1.TabIndex = 84;
            // 
            // cmButtonCancel
            // 
            cmButtonCancel.AutoTextColor = true;
            cmButtonCancel.BackColor = Color.Transparent;
            cmButtonCancel.BackColorOn = Color.Yellow;
            cmButtonCancel.BackgroundImageLayout = ImageLayout.Stretch;
            cmButtonCancel.BorderColor = Color.Empty;
            cmButtonCancel.CenterIcon = false;
            cmButtonCancel.ColorIcon = true;
            cmButtonCancel.DefaultSize = new Size(300, 30);
            cmButtonCancel.Dock = DockStyle.Right;
            cmButtonCancel.Font = new Font("Arial", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            cmButtonCancel.ForeColor = SystemColors.ControlDarkDark;
            cmButtonCancel.HideBorder = false;
            cmButtonCancel.HideShadows = false;
            cmButtonCancel.ImageSvg = "Cancel";
            cmButtonCancel.InvertStatusLight = false;
            cmButtonCancel.Location = new Point(159, 5);
            cmButtonCancel.Margin = new Padding(1);
            cmButtonCancel.Name = "cmButtonCancel";
            cmButtonCancel.Orientation = CMButtonOrientation.Auto;
            cmButtonCancel.Roundness = 1;
            cmButtonCancel.ShowSettingsButton = false;
            cmButtonCancel.ShowStatusLight = false;
            cmButtonCancel.Size = new Size(70, 50);
            cmButtonCancel.State = false;
            cmButtonCancel.StatusLightColorOff = Color.Empty;
            cmButtonCancel.StatusLightColorOn = Color.Empty;
            cmButtonCancel.StatusText = null;
            cmButtonCancel.TabIndex = 5;
            cmButtonCancel.Text = "Cancel";
            cmButtonCancel.TextColor = Color.White;
            cmButtonCancel.TextColorOn = Color.Empty;
            cmButtonCancel.Click += buttonCancel_Click;
            // 
            // cmButtonInstall
            // 
            cmButtonInstall.AutoTextColor = true;
            cmButtonInstall.BackColor = Color.Transparent;
            cmButtonInstall.BackColorOn = Color.Yellow;
            cmButtonInstall.BackgroundImageLayout = ImageLayout.Stretch;
            cmButtonInstall.BorderColor = Color.Empty;
            cmButtonInstall.CenterIcon = false;
            cmButtonInstall.ColorIcon = true;
            cmButtonInstall.DefaultSize = new Size(300, 30);
            cmButtonInstall.Dock = DockStyle.Right;
            cmButtonInstall.Font = new Font("Arial", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            cmButtonInstall.ForeColor = SystemColors.ControlDarkDark;
            cmButtonInstall.HideBorder = false;
            cmButtonInstall.HideShadows = false;
            cmButtonInstall.ImageSvg = "OK";
            cmButtonInstall.InvertStatusLight = false;
            cmButtonInstall.Location = new Point(229, 5);
            cmButtonInstall.Margin = new Padding(1);
            cmButtonInstall.Name = "cmButtonInstall";
            cmButtonInstall.Orientation = CMButtonOrientation.Auto;
            cmButtonInstall.Roundness = 1;
            cmButtonInstall.ShowSettingsButton = false;
            cmButtonInstall.ShowStatusLight = false;
            cmButtonInstall.Size = new Size(70, 50);
            cmButtonInstall.State = false;
            cmButtonInstall.StatusLightColorOff = Color.Empty;
            cmButtonInstall.StatusLightColorOn = Color.Empty;
            cmButtonInstall.StatusText = null;
            cmButtonInstall.TabIndex = 4;
            cmButtonInstall.Text = "Install";
            cmButtonInstall.TextColor = Color.White;
            cmButtonInstall.TextColorOn = Color.Empty;
            cmButtonInstall.Visible = false;
            cmButtonInstall.Click += buttonInstall_Click;
            // 
            // cmButtonConfirm
            // 
            cmButtonConfirm.AutoTextColor = true;
            cmButtonConfirm.BackColor = Color.Transparent;
            cmButtonConfirm.BackColorOn = Color.Yellow;
            cmButtonConfirm.BackgroundImageLayout = ImageLayout.Stretch;
            cmButtonConfirm.BorderColor = Color.Empty;
            cmButtonConfirm.CenterIcon = false;
            cmButtonConfirm.ColorIcon = true;
            cmButtonConfirm.DefaultSize = new Size(300, 30);
            cmButtonConfirm.Dock = DockStyle.Right;
            cmButtonConfirm.Font = new Font("Arial", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            cmButtonConfirm.ForeColor = SystemColors.ControlDarkDark;
            cmButtonConfirm.HideBorder = false;
            cmButtonConfirm.HideShadows = false;
            cmButtonConfirm.ImageSvg = "OK";
            cmButtonConfirm.InvertStatusLight = false;
            cmButtonConfirm.Location = new Point(299, 5);
            cmButtonConfirm.Margin = new Padding(1);
            cmButtonConfirm.Name = "cmButtonConfirm";
            cmButtonConfirm.Orientation = CMButtonOrientation.Auto;
            cmButtonConfirm.Roundness = 1;
            cmButtonConfirm.ShowSettingsButton = false;
            cmButtonConfirm.ShowStatusLight = false;
            cmButtonConfirm.Size = new Size(70, 50);
            cmButtonConfirm.State = false;
            cmButtonConfirm.StatusLightColorOff = Color.Empty;
            cmButtonConfirm.StatusLightColorOn = Color.Empty;
            cmButtonConfirm.StatusText = null;
            cmButtonConfirm.TabIndex = 6;
            cmButtonConfirm.Text = "OK";
            cmButtonConfirm.TextColor = Color.White;
            cmButtonConfirm.TextColorOn = Color.Empty;
            cmButtonConfirm.Visible = false;
            cmButtonConfirm.Click += cmButtonConfirm_Click;
            // 
            // panel1
            // 
            panel1.BackColor = Color.WhiteSmoke;
            panel1.BackgroundColor = Color.Empty;
            panel1.BackgroundImageLayout = ImageLayout.None;
            panel1.Controls.Add(tableLayoutPanel1);
            panel1.Controls.Add(panel5);
            panel1.Controls.Add(cmPanel1);
            panel1.Font = new Font("Arial", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            panel1.ForeColor = Color.Black;
            panel1.Location = new Point(221, 33);
            panel1.Name = "panel1";
            panel1.Padding = new Padding(5);
            panel1.Size = new Size(379, 372);
            panel1.TabIndex = 8;
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 1;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Controls.Add(pictureBox2, 0, 3);
            tableLayoutPanel1.Controls.Add(pictureBox1, 0, 1);
            tableLayoutPanel1.Controls.Add(label1, 0, 5);
            tableLayoutPanel1.Dock = DockStyle.Fill;
            tableLayoutPanel1.Location = new Point(5, 51);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 7;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 15F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 30F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 20F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 7F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 8F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 15F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 5F));
            tableLayoutPanel1.Size = new Size(369, 261);
            tableLayoutPanel1.TabIndex = 89;
            // 
            // pictureBox2
            // 
            pictureBox2.BackgroundImageLayout = ImageLayout.Zoom;
            pictureBox2.Dock = DockStyle.Fill;
            pictureBox2.Image = BitmapGet.GetCommonIcon("Spinner", 32);
            pictureBox2.Location = new Point(3, 172);
            pictureBox2.Name = "pictureBox2";
            pictureBox2.Size = new Size(363, 12);
            pictureBox2.SizeMode = PictureBoxSizeMode.Zoom;
            pictureBox2.TabIndex = 88;
            pictureBox2.TabStop = false;
            // 
            // pictureBox1
            // 
            pictureBox1.BackgroundImageLayout = ImageLayout.Zoom;
            pictureBox1.Dock = DockStyle.Fill;
            pictureBox1.Location = new Point(0, 39);
            pictureBox1.Margin = new Padding(0);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new Size(369, 78);
            pictureBox1.SizeMode = PictureBoxSizeMode.Zoom;
            pictureBox1.TabIndex = 86;
            pictureBox1.TabStop = false;
            // 
            // label1
            // 
            label1.Dock = DockStyle.Fill;
            label1.Location = new Point(3, 207);
            label1.Name = "label1";
            label1.Size = new Size(363, 39);
            label1.TabIndex = 87;
            label1.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // panel5
            // 
            panel5.BackColor = Color.Transparent;
            panel5.Controls.Add(labelProfileName);
            panel5.Dock = DockStyle.Top;
            panel5.ForeColor = Color.Black;
            panel5.Location = new Point(5, 5);
            panel5.Name = "panel5";
            panel5.Size = new Size(369, 46);
            panel5.TabIndex = 82;
            // 
            // labelProfileName
            // 
            labelProfileName.Dock = DockStyle.Fill;
            labelProfileName.Font = new Font("Arial", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(238)));
            labelProfileName.Location = new Point(0, 0);
            labelProfileName.Name = "labelProfileName";
            labelProfileName.Size = new Size(369, 46);
            labelProfileName.TabIndex = 77;
            labelProfileName.Text = "Profile";
            labelProfileName.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // panel2
            // 
            panel2.BackColor = Color.White;
            panel2.Controls.Add(panel1);
            panel2.Dock = DockStyle.Fill;
            panel2.Location = new Point(0, 0);
            panel2.Name = "panel2";
            panel2.Size = new Size(821, 496);
            panel2.TabIndex = 130;
            // 
            // ConnectionStatus
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(panel2);
            Name = "ConnectionStatus";
            Size = new Size(821, 496);
            SizeChanged += ConnectionStatus_SizeChanged;
            cmPanel1.ResumeLayout(false);
            panel1.ResumeLayout(false);
            tableLayoutPanel1.ResumeLayout(false);
            ((ISupportInitialize)pictureBox2).EndInit();
            ((ISupportInitialize)pictureBox1).EndInit();
            panel5.ResumeLayout(false);
            panel2.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
