/*
 * A Windows Forms control that edits one connection profile in one of two modes: an access code
 * looked up over HTTP, or a server name and addresses typed by hand. The host first calls ShowData
 * with the profile, the list it belongs to and whether it is new, then waits for
 * ConnectionPropertiesComplete. OK writes the fields into CurrentProfile, fetches server details
 * when not in manual mode, appends the profile to the list when adding, and raises the event with
 * true. Cancel and the title-bar close button raise it with false. The manual check box decides
 * which inputs are visible, both on load and whenever it is toggled.
 */
using MelviLix.NORSAVANService;
using MelviLix.Client.Data;
using MelviLix.Client.Helpers;
using UICommon.Controls;
using UICommon.Helpers;
using MelviLix.Helpers;
using MelviLix.Helpers.Serialization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Net.Http;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using UICommon.Common;

namespace UICommon.Panels
{
    /// <summary>
    /// Fields CurrentProfile and ProfileList are public, so the host can read them once
    /// ConnectionPropertiesComplete fires. OK acts on whatever they hold at the moment of the
    /// click.
    /// </summary>
    public class ProfileSettings : UserControl
    {
        /// <summary>
        /// The single argument tells the host whether CurrentProfile now holds the edited values
        /// (true) or the edit was abandoned (false).
        /// </summary>
        public delegate void ConnectionPropertiesCompleteDelegate(bool success);

        /// <summary>
        /// Raised with true only after the profile has been filled in, and with false on cancel or
        /// close. A failed access-code lookup raises nothing, so the panel stays open.
        /// </summary>
        public event ConnectionPropertiesCompleteDelegate ConnectionPropertiesComplete;
        /// <summary>
        /// ShowData overwrites this, and OK writes into whatever it holds when clicked.
        /// </summary>
        public ConnectionProfile CurrentProfile;
        /// <summary>
        /// The empty list lasts only until ShowData replaces it with the host's own list. The Add
        /// in OK then lands in the list the host passed in, not in a copy.
        /// </summary>
        public List<ConnectionProfile> ProfileList = new List<ConnectionProfile>();

        /// <summary>
        /// Set by ShowData. When true, OK appends CurrentProfile to ProfileList and the title shows
        /// the localized "Add" text instead of the profile name.
        /// </summary>
        private bool mAddingProfile;

        /// <summary>
        /// Built once per control. Assembly.Load throws at construction if the MelviLix assembly
        /// cannot be found. GetString returns null for a key missing from the resources, which
        /// leaves that control's text empty.
        /// </summary>
        private readonly ResourceManager mResourceManager = new ResourceManager(
            "MelviLix.Properties.Localization", Assembly.Load("MelviLix"));

        public ProfileSettings()
        {
            InitializeComponent();
            // Translate must follow InitializeComponent, because until then every control field is
            // still null.
            Translate();

            // Double buffering draws into an off-screen buffer first, which cuts flicker when this
            // control repaints.
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
                     ControlStyles.DoubleBuffer, true);
        }

        /// <summary>
        /// Overwrites the designer's built-in English texts with localized ones. labelTitle is left
        /// alone because ShowData sets it according to the mode.
        /// </summary>
        public void Translate()
        {
            checkBoxManual.Text = mResourceManager.GetString("ManualConfiguration");

            labelAccessID.Text = mResourceManager.GetString("AccessID");
            labelServerName.Text = mResourceManager.GetString("ServerName");
            labelLocalAddress.Text = mResourceManager.GetString("LocalAddress");
            labelPublicAddress.Text = mResourceManager.GetString("PublicAddress");
            linkLabelFind.Text = mResourceManager.GetString("Find");

            labelUserName.Text = mResourceManager.GetString("Username");
            labelPassword.Text = mResourceManager.GetString("Password");
            cmButtonOK.Text = mResourceManager.GetString("OK");
            cmButtonCancel.Text = mResourceManager.GetString("Cancel");
            cmButtonKeyboard.Text = mResourceManager.GetString("Keyboard");

            checkBoxRememberMe.Text = mResourceManager.GetString("RememberMe");
        }

        /// <summary>
        /// buttonOK_Click reads CurrentProfile and ProfileList, so this must run before the user
        /// can press OK.
        /// </summary>
        public void ShowData(IConnectionPanelHost host, ConnectionProfile profile, List<ConnectionProfile> profileList, bool addingProfile)
        {
            mAddingProfile = addingProfile;
            CurrentProfile = profile;
            ProfileList = profileList;

            if (mAddingProfile)
            {
                panelMore.Visible = false;
                labelTitle.Text = mResourceManager.GetString("Add");
            }
            else
            {
                // An existing profile is titled by its stored Name, which is also copied into the
                // server name box below.
                labelTitle.Text = profile.Name;
            }

            // Assigning Checked raises CheckedChanged only when the value actually changes, so
            // panelMore.Enabled is set by that handler only in that case; the block below sets
            // visibility either way.
            checkBoxManual.Checked = CurrentProfile.Manual;

            if (CurrentProfile.Manual)
            {
                labelAccessID.Visible = textBoxAccessID.Visible = false;
                panelMore.Visible = true;
            }
            else
            {
                labelAccessID.Visible = textBoxAccessID.Visible = true;
                panelMore.Visible = false;
            }

            // The text boxes are filled for both modes, so toggling the check box later shows the
            // values already stored for the other mode.
            textBoxAccessID.Text = CurrentProfile.AccessID;
            textBoxServerName.Text = CurrentProfile.Name;
            textBoxLocalAddress.Text = CurrentProfile.LocalAddress;
            textBoxPublicAddress.Text = CurrentProfile.PublicAddress;
            textBoxUserName.Text = CurrentProfile.UserName;
            textBoxPassword.Text = CurrentProfile.Password;
            checkBoxRememberMe.Checked = CurrentProfile.RememberMe;
        }

        /// <summary>
        /// Fields shared by both modes are written first, so they are already stored in the profile
        /// even when the lookup below fails and the method returns early.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            // Manual comes from the check box at click time, not from the value ShowData loaded.
            CurrentProfile.Manual = checkBoxManual.Checked;
            CurrentProfile.UserName = textBoxUserName.Text;
            CurrentProfile.Password = textBoxPassword.Text;
            CurrentProfile.RememberMe = checkBoxRememberMe.Checked;

            // In manual mode both addresses are normalised by AppendPrefix, and the access-code
            // text box is ignored.
            if (CurrentProfile.Manual)
            {
                CurrentProfile.Name = textBoxServerName.Text;
                CurrentProfile.LocalAddress = AppendPrefix(textBoxLocalAddress.Text);
                CurrentProfile.PublicAddress = AppendPrefix(textBoxPublicAddress.Text);
            }
            else
            {
                try
                {
                    using (var client = new HttpClient())
                    {
                        // Because the base ends in "/", URI resolution appends
                        // "GetController?accessId=..." after "api/NORSAVANClient/" instead of
                        // replacing that last segment.
                        client.BaseAddress = new Uri(BridgeUrl.Url + "api/NORSAVANClient/");
                        // Five seconds, and .Result blocks the UI thread until the reply arrives
                        // or the timeout is hit.
                        client.Timeout = new TimeSpan(0, 0, 0, 5);

                        // The status code is not checked, so a non-success reply still goes on to
                        // deserialization. Only an exception thrown by the request, the read, the
                        // deserializer or Update leads to the message below.
                        var response = client.GetAsync("GetController?accessId=" + textBoxAccessID.Text).Result;
                        string result = response.Content.ReadAsStringAsync().Result;

                        // The JSON reply is turned into a Controllers2 object, and
                        // CurrentProfile.Update copies the server details from it into the
                        // profile.
                        Controllers2 config = (Controllers2)JSSer.Deserialize(result, typeof(Controllers2));
                        CurrentProfile.Update(config.ServerName, config.AccessID, config.LocalAddress, config.PublicAddress, config.GatewayAddress, config.PublicKey);
                    }
                }
                catch (Exception)
                {
                    // The access code stays in its box, so the user can correct it and press OK
                    // again.
                    MessageBox.Show(mResourceManager.GetString("AccessIDNotFound"));
                    return;
                }
            }

            if (mAddingProfile)
            {
                // Only add mode appends; in edit mode the list is left as it is.
                ProfileList.Add(CurrentProfile);
            }

            // The null-conditional call means nothing happens when no host has subscribed.
            ConnectionPropertiesComplete?.Invoke(true);
        }

        private string AppendPrefix(string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                return string.Empty;
            }

            string descr = source;

            if (!descr.StartsWith("http"))
            {
                descr = $"https://{source}";
            }

            if (!descr.EndsWith("/"))
            {
                descr += "/";
            }

            return descr;
        }

        /// <summary>
        /// Shared by Cancel and the title-bar close button. It writes nothing, but fields stored by
        /// an earlier OK whose lookup failed stay in CurrentProfile.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            ConnectionPropertiesComplete?.Invoke(false);
        }

        /// <summary>
        /// Entering the field wipes the loaded password, so leaving it without typing stores an
        /// empty password on OK.
        /// </summary>
        private void textBoxPassword_Enter(object sender, EventArgs e)
        {
            textBoxPassword.Text = "";
        }

        /// <summary>
        /// The local address is written already in the form AppendPrefix produces, so OK leaves it
        /// unchanged. Nothing is filled in unless the dialog returns OK.
        /// </summary>
        private void buttonFind_Click(object sender, EventArgs e)
        {
            ServerFindForm findServer = new ServerFindForm();

            // ShowDialog blocks until the find form closes, so the check below reads its final
            // DialogResult.
            findServer.ShowDialog();

            if (findServer.DialogResult == DialogResult.OK)
            {
                textBoxServerName.Text = findServer.SelectedLocation;
                textBoxLocalAddress.Text = $"https://{findServer.SelectedIP}/";
            }
        }

        private void cmButtonKeyboard_Click(object sender, EventArgs e)
        {
            OnScreenKeyboard.ShowOsk();
        }

        /// <summary>
        /// Hands panelMain's current size and panel2 to FrameSizeClass.SetPanelSize each time the
        /// control is resized.
        /// </summary>
        private void ProfileSettings_SizeChanged(object sender, EventArgs e)
        {
            FrameSizeClass.SetPanelSize(panelMain.Width, panelMain.Height, panel2);
        }

        /// <summary>
        /// Enabled is toggled together with Visible, so the hand-entry fields cannot take input
        /// while in access-code mode.
        /// </summary>
        private void checkBoxManual_CheckedChanged(object sender, EventArgs e)
        {
            // Runs whenever Checked changes, whether from a click or from the assignment in
            // ShowData.
            if (checkBoxManual.Checked)
            {
                labelAccessID.Visible = textBoxAccessID.Visible = false;
                panelMore.Enabled = true;
                panelMore.Visible = true;
            }
            else
            {
                labelAccessID.Visible = textBoxAccessID.Visible = true;
                panelMore.Enabled = false;
                panelMore.Visible = false;
            }
        }

        /// <summary>
        /// base.Dispose also disposes the child controls added in InitializeComponent.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Top-docked children stack in reverse of the order they are added. checkBoxManual is
        /// added to panel4 last and ends up at the top, while checkBoxRememberMe is added first and
        /// ends up at the bottom; reordering the Add calls reorders the form.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel3 = new Panel();
            this.labelTitle = new Label();
            this.cmButton2 = new CMButton();
            this.cmButtonClose1 = new CMButton();
            this.panelMain = new Panel();
            this.panel2 = new CMFrame();
            this.panel4 = new Panel();
            this.checkBoxRememberMe = new CheckBox();
            this.textBoxPassword = new TextBox();
            this.labelPassword = new Label();
            this.textBoxUserName = new TextBox();
            this.labelUserName = new Label();
            this.panelMore = new Panel();
            this.textBoxPublicAddress = new TextBox();
            this.labelPublicAddress = new Label();
            this.linkLabelFind = new LinkLabel();
            this.textBoxLocalAddress = new TextBox();
            this.labelLocalAddress = new Label();
            this.textBoxServerName = new TextBox();
            this.labelServerName = new Label();
            this.textBoxAccessID = new TextBox();
            this.labelAccessID = new Label();
            this.checkBoxManual = new CheckBox();
            this.panel1 = new Panel();
            this.cmButtonCancel = new CMButton();
            this.cmButtonKeyboard = new CMButton();
            this.cmButtonOK = new CMButton();
            this.panel3.SuspendLayout();
            this.panelMain.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel4.SuspendLayout();
            this.panelMore.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel3
            // 
            this.panel3.BackColor = Color.WhiteSmoke;
            this.panel3.Controls.Add(this.labelTitle);
            this.panel3.Controls.Add(this.cmButton2);
            this.panel3.Controls.Add(this.cmButtonClose1);
            this.panel3.Dock = DockStyle.Top;
            this.panel3.Location = new Point(0, 0);
            this.panel3.Name = "panel3";
            this.panel3.Size = new Size(800, 40);
            this.panel3.TabIndex = 94;
            // 
            // labelTitle
            // 
            this.labelTitle.BackColor = Color.Transparent;
            this.labelTitle.Dock = DockStyle.Fill;
            this.labelTitle.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            this.labelTitle.Location = new Point(40, 0);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new Size(720, 40);
            this.labelTitle.TabIndex = 95;
            this.labelTitle.Text = "About";
            this.labelTitle.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // cmButton2
            // 
            this.cmButton2.AutoTextColor = true;
            this.cmButton2.BackColor = Color.Transparent;
            this.cmButton2.BackColorOn = Color.Yellow;
            this.cmButton2.BackgroundImageLayout = ImageLayout.Stretch;
            this.cmButton2.BorderColor = Color.Empty;
            this.cmButton2.CenterIcon = false;
            this.cmButton2.ColorIcon = true;
            this.cmButton2.DefaultSize = new Size(300, 30);
            this.cmButton2.Dock = DockStyle.Left;
            this.cmButton2.Font = new Font("Arial", 4F, FontStyle.Regular, GraphicsUnit.Pixel);
            this.cmButton2.ForeColor = SystemColors.ControlDarkDark;
            this.cmButton2.HideBorder = true;
            this.cmButton2.HideShadows = true;
            this.cmButton2.ImageSvg = "LogoC";
            this.cmButton2.InvertStatusLight = false;
            this.cmButton2.Location = new Point(0, 0);
            this.cmButton2.Margin = new Padding(1);
            this.cmButton2.Name = "cmButton2";
            this.cmButton2.Orientation = CMButtonOrientation.Auto;
            this.cmButton2.Roundness = 1;
            this.cmButton2.ShowSettingsButton = false;
            this.cmButton2.ShowStatusLight = false;
            this.cmButton2.Size = new Size(40, 40);
            this.cmButton2.State = false;
            this.cmButton2.StatusLightColorOff = Color.Empty;
            this.cmButton2.StatusLightColorOn = Color.Empty;
            this.cmButton2.StatusText = null;
            this.cmButton2.TabIndex = 94;
            this.cmButton2.Text = null;
            this.cmButton2.TextColor = Color.White;
            this.cmButton2.TextColorOn = Color.Black;
            // 
            // cmButtonClose1
            // 
            this.cmButtonClose1.AutoTextColor = true;
            this.cmButtonClose1.BackColor = Color.Transparent;
            this.cmButtonClose1.BackColorOn = Color.Yellow;
            this.cmButtonClose1.BackgroundImageLayout = ImageLayout.Stretch;
            this.cmButtonClose1.BorderColor = Color.Empty;
            this.cmButtonClose1.CenterIcon = false;
            this.cmButtonClose1.ColorIcon = true;
            this.cmButtonClose1.DefaultSize = new Size(300, 30);
            this.cmButtonClose1.Dock = DockStyle.Right;
            this.cmButtonClose1.Font = new Font("Arial", 4F, FontStyle.Regular, GraphicsUnit.Pixel);
            this.cmButtonClose1.ForeColor = SystemColors.ControlDarkDark;
            this.cmButtonClose1.HideBorder = true;
            this.cmButtonClose1.HideShadows = true;
            this.cmButtonClose1.ImageSvg = "Close";
            this.cmButtonClose1.InvertStatusLight = false;
            this.cmButtonClose1.Location = new Point(760, 0);
            this.cmButtonClose1.Margin = new Padding(1);
            this.cmButtonClose1.Name = "cmButtonClose1";
            this.cmButtonClose1.Orientation = CMButtonOrientation.Auto;
            this.cmButtonClose1.Roundness = 1;
            this.cmButtonClose1.ShowSettingsButton = false;
            this.cmButtonClose1.ShowStatusLight = false;
            this.cmButtonClose1.Size = new Size(40, 40);
            this.cmButtonClose1.State = false;
            this.cmButtonClose1.StatusLightColorOff = Color.Empty;
            this.cmButtonClose1.StatusLightColorOn = Color.Empty;
            this.cmButtonClose1.StatusText = null;
            this.cmButtonClose1.TabIndex = 0;
            this.cmButtonClose1.Text = null;
            this.cmButtonClose1.TextColor = Color.White;
            this.cmButtonClose1.TextColorOn = Color.Black;
            this.cmButtonClose1.Click += new EventHandler(this.buttonCancel_Click);
            // 
            // panelMain
            // 
            this.panelMain.BackColor = Color.White;
            this.panelMain.Controls.Add(this.panel2);
            this.panelMain.Dock = DockStyle.Fill;
            this.panelMain.Location = new Point(0, 40);
            this.panelMain.Name = "panelMain";
            this.panelMain.Size = new Size(800, 545);
            this.panelMain.TabIndex = 95;
            // 
            // panel2
            // 
            this.panel2.BackColor = Color.WhiteSmoke;
            this.panel2.BackgroundColor = Color.Empty;
            this.panel2.BackgroundImageLayout = ImageLayout.None;
            this.panel2.Controls.Add(this.panel4);
            this.panel2.Controls.Add(this.panel1);
            this.panel2.Font = new Font("Arial", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            this.panel2.ForeColor = Color.Black;
            this.panel2.Location = new Point(211, 62);
            this.panel2.Name = "panel2";
            this.panel2.Padding = new Padding(5);
            this.panel2.Size = new Size(375, 470);
            this.panel2.TabIndex = 83;
            // 
            // panel4
            // 
            this.panel4.AutoScroll = true;
            this.panel4.BackColor = Color.Transparent;
            this.panel4.Controls.Add(this.checkBoxRememberMe);
            this.panel4.Controls.Add(this.textBoxPassword);
            this.panel4.Controls.Add(this.labelPassword);
            this.panel4.Controls.Add(this.textBoxUserName);
            this.panel4.Controls.Add(this.labelUserName);
            this.panel4.Controls.Add(this.panelMore);
            this.panel4.Controls.Add(this.textBoxAccessID);
            this.panel4.Controls.Add(this.labelAccessID);
            this.panel4.Controls.Add(this.checkBoxManual);
            this.panel4.Dock = DockStyle.Fill;
            this.panel4.Location = new Point(5, 5);
            this.panel4.Name = "panel4";
            this.panel4.Padding = new Padding(20);
            this.panel4.Size = new Size(365, 410);
            this.panel4.TabIndex = 0;
            // 
            // checkBoxRememberMe
            // 
            this.checkBoxRememberMe.AutoSize = true;
            this.checkBoxRememberMe.Dock = DockStyle.Top;
            this.checkBoxRememberMe.Location = new Point(20, 272);
            this.checkBoxRememberMe.Name = "checkBoxRememberMe";
            this.checkBoxRememberMe.Size = new Size(325, 20);
            this.checkBoxRememberMe.TabIndex = 4;
            this.checkBoxRememberMe.Text = "Remember Me";
            this.checkBoxRememberMe.UseVisualStyleBackColor = true;
            // 
            // textBoxPassword
            // 
            this.textBoxPassword.Dock = DockStyle.Top;
            this.textBoxPassword.Font = new Font("Arial", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            this.textBoxPassword.ForeColor = SystemColors.ControlText;
            this.textBoxPassword.Location = new Point(20, 252);
            this.textBoxPassword.Name = "textBoxPassword";
            this.textBoxPassword.PasswordChar = '*';
            this.textBoxPassword.Size = new Size(325, 20);
            this.textBoxPassword.TabIndex = 3;
            this.textBoxPassword.Enter += new EventHandler(this.textBoxPassword_Enter);
            // 
            // labelPassword
            // 
            this.labelPassword.AutoSize = true;
            this.labelPassword.Dock = DockStyle.Top;
            this.labelPassword.Font = new Font("Arial", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(238)));
            this.labelPassword.Location = new Point(20, 236);
            this.labelPassword.Name = "labelPassword";
            this.labelPassword.Size = new Size(69, 16);
            this.labelPassword.TabIndex = 63;
            this.labelPassword.Text = "Password";
            this.labelPassword.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // textBoxUserName
            // 
            this.textBoxUserName.Dock = DockStyle.Top;
            this.textBoxUserName.Font = new Font("Arial", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            this.textBoxUserName.ForeColor = SystemColors.ControlText;
            this.textBoxUserName.Location = new Point(20, 216);
            this.textBoxUserName.Name = "textBoxUserName";
            this.textBoxUserName.Size = new Size(325, 20);
            this.textBoxUserName.TabIndex = 2;
            // 
            // labelUserName
            // 
            this.labelUserName.AutoSize = true;
            this.labelUserName.Dock = DockStyle.Top;
            this.labelUserName.Font = new Font("Arial", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(238)));
            this.labelUserName.Location = new Point(20, 200);
            this.labelUserName.Name = "labelUserName";
            this.labelUserName.Size = new Size(72, 16);
            this.labelUserName.TabIndex = 62;
            this.labelUserName.Text = "Username";
            this.labelUserName.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // panelMore
            // 
            this.panelMore.AutoSize = true;
            this.panelMore.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.panelMore.Controls.Add(this.textBoxPublicAddress);
            this.panelMore.Controls.Add(this.labelPublicAddress);
            this.panelMore.Controls.Add(this.linkLabelFind);
            this.panelMore.Controls.Add(this.textBoxLocalAddress);
            this.panelMore.Controls.Add(this.labelLocalAddress);
            this.panelMore.Controls.Add(this.textBoxServerName);
            this.panelMore.Controls.Add(this.labelServerName);
            this.panelMore.Dock = DockStyle.Top;
            this.panelMore.Location = new Point(20, 76);
            this.panelMore.Name = "panelMore";
            this.panelMore.Size = new Size(325, 124);
            this.panelMore.TabIndex = 1;
            // 
            // textBoxPublicAddress
            // 
            this.textBoxPublicAddress.Dock = DockStyle.Top;
            this.textBoxPublicAddress.Font = new Font("Arial", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            this.textBoxPublicAddress.ForeColor = SystemColors.ControlText;
            this.textBoxPublicAddress.Location = new Point(0, 104);
            this.textBoxPublicAddress.Name = "textBoxPublicAddress";
            this.textBoxPublicAddress.Size = new Size(325, 20);
            this.textBoxPublicAddress.TabIndex = 78;
            // 
            // labelPublicAddress
            // 
            this.labelPublicAddress.AutoSize = true;
            this.labelPublicAddress.Dock = DockStyle.Top;
            this.labelPublicAddress.Font = new Font("Arial", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(238)));
            this.labelPublicAddress.Location = new Point(0, 88);
            this.labelPublicAddress.Name = "labelPublicAddress";
            this.labelPublicAddress.Size = new Size(102, 16);
            this.labelPublicAddress.TabIndex = 79;
            this.labelPublicAddress.Text = "Public Address";
            this.labelPublicAddress.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // linkLabelFind
            // 
            this.linkLabelFind.AutoSize = true;
            this.linkLabelFind.Dock = DockStyle.Top;
            this.linkLabelFind.Location = new Point(0, 72);
            this.linkLabelFind.Name = "linkLabelFind";
            this.linkLabelFind.Size = new Size(33, 16);
            this.linkLabelFind.TabIndex = 77;
            this.linkLabelFind.TabStop = true;
            this.linkLabelFind.Text = "Find";
            this.linkLabelFind.TextAlign = ContentAlignment.MiddleRight;
            this.linkLabelFind.Click += new EventHandler(this.buttonFind_Click);
            // 
            // textBoxLocalAddress
            // 
            this.textBoxLocalAddress.Dock = DockStyle.Top;
            this.textBoxLocalAddress.Font = new Font("Arial", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            this.textBoxLocalAddress.ForeColor = SystemColors.ControlText;
            this.textBoxLocalAddress.Location = new Point(0, 52);
            this.textBoxLocalAddress.Name = "textBoxLocalAddress";
            this.textBoxLocalAddress.Size = new Size(325, 20);
            this.textBoxLocalAddress.TabIndex = 1;
            // 
            // labelLocalAddress
            // 
            this.labelLocalAddress.AutoSize = true;
            this.labelLocalAddress.Dock = DockStyle.Top;
            this.labelLocalAddress.Font = new Font("Arial", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(238)));
            this.labelLocalAddress.Location = new Point(0, 36);
            this.labelLocalAddress.Name = "labelLocalAddress";
            this.labelLocalAddress.Size = new Size(97, 16);
            this.labelLocalAddress.TabIndex = 43;
            this.labelLocalAddress.Text = "Local Address";
            this.labelLocalAddress.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // textBoxServerName
            // 
            this.textBoxServerName.Dock = DockStyle.Top;
            this.textBoxServerName.Font = new Font("Arial", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            this.textBoxServerName.ForeColor = SystemColors.ControlText;
            this.textBoxServerName.Location = new Point(0, 16);
            this.textBoxServerName.Name = "textBoxServerName";
            this.textBoxServerName.Size = new Size(325, 20);
            this.textBoxServerName.TabIndex = 0;
            // 
            // labelServerName
            // 
            this.labelServerName.AutoSize = true;
            this.labelServerName.Dock = DockStyle.Top;
            this.labelServerName.Font = new Font("Arial", 9.75F, FontStyle.Bold);
            this.labelServerName.Location = new Point(0, 0);
            this.labelServerName.Name = "labelServerName";
            this.labelServerName.Size = new Size(91, 16);
            this.labelServerName.TabIndex = 48;
            this.labelServerName.Text = "Server Name";
            this.labelServerName.TextAlign = ContentAlignment.MiddleRight;
            // 
            // textBoxAccessID
            // 
            this.textBoxAccessID.Dock = DockStyle.Top;
            this.textBoxAccessID.Font = new Font("Arial", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            this.textBoxAccessID.ForeColor = SystemColors.ControlText;
            this.textBoxAccessID.Location = new Point(20, 56);
            this.textBoxAccessID.Name = "textBoxAccessID";
            this.textBoxAccessID.Size = new Size(325, 20);
            this.textBoxAccessID.TabIndex = 0;
            // 
            // labelAccessID
            // 
            this.labelAccessID.AutoSize = true;
            this.labelAccessID.Dock = DockStyle.Top;
            this.labelAccessID.Font = new Font("Arial", 9.75F, FontStyle.Bold);
            this.labelAccessID.Location = new Point(20, 40);
            this.labelAccessID.Name = "labelAccessID";
            this.labelAccessID.Size = new Size(68, 16);
            this.labelAccessID.TabIndex = 5;
            this.labelAccessID.Text = "Access ID";
            this.labelAccessID.TextAlign = ContentAlignment.MiddleRight;
            // 
            // checkBoxManual
            // 
            this.checkBoxManual.AutoSize = true;
            this.checkBoxManual.Dock = DockStyle.Top;
            this.checkBoxManual.Location = new Point(20, 20);
            this.checkBoxManual.Name = "checkBoxManual";
            this.checkBoxManual.Size = new Size(325, 20);
            this.checkBoxManual.TabIndex = 80;
            this.checkBoxManual.Text = "Manual configuration";
            this.checkBoxManual.UseVisualStyleBackColor = true;
            this.checkBoxManual.CheckedChanged += new EventHandler(this.checkBoxManual_CheckedChanged);
            // 
            // panel1
            // 
            this.panel1.BackColor = Color.Transparent;
            this.panel1.Controls.Add(this.cmButtonCancel);
            this.panel1.Controls.Add(this.cmButtonKeyboard);
            this.panel1.Controls.Add(this.cmButtonOK);
            this.panel1.Dock = DockStyle.Bottom;
            this.panel1.Location = new Point(5, 415);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(365, 50);
            this.panel1.TabIndex = 84;
            // 
            // cmButtonCancel
            // 
            this.cmButtonCancel.AutoTextColor = true;
            this.cmButtonCancel.BackColor = Color.Transparent;
            this.cmButtonCancel.BackColorOn = Color.Yellow;
            this.cmButtonCancel.BackgroundImageLayout = ImageLayout.Stretch;
            this.cmButtonCancel.BorderColor = Color.Empty;
            this.cmButtonCancel.CenterIcon = false;
            this.cmButtonCancel.ColorIcon = true;
            this.cmButtonCancel.DefaultSize = new Size(300, 30);
            this.cmButtonCancel.Dock = DockStyle.Right;
            this.cmButtonCancel.Font = new Font("Arial", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            this.cmButtonCancel.ForeColor = SystemColors.ControlDarkDark;
            this.cmButtonCancel.HideBorder = false;
            this.cmButtonCancel.HideShadows = false;
            this.cmButtonCancel.ImageSvg = "Cancel";
            this.cmButtonCancel.InvertStatusLight = false;
            this.cmButtonCancel.Location = new Point(225, 0);
            this.cmButtonCancel.Margin = new Padding(1);
            this.cmButtonCancel.Name = "cmButtonCancel";
            this.cmButtonCancel.Orientation = CMButtonOrientation.Auto;
            this.cmButtonCancel.Roundness = 1;
            this.cmButtonCancel.ShowSettingsButton = false;
            this.cmButtonCancel.ShowStatusLight = false;
            this.cmButtonCancel.Size = new Size(70, 50);
            this.cmButtonCancel.State = false;
            this.cmButtonCancel.StatusLightColorOff = Color.Empty;
            this.cmButtonCancel.StatusLightColorOn = Color.Empty;
            this.cmButtonCancel.StatusText = null;
            this.cmButtonCancel.TabIndex = 1;
            this.cmButtonCancel.Text = "Cancel";
            this.cmButtonCancel.TextColor = Color.White;
            this.cmButtonCancel.TextColorOn = Color.Empty;
            this.cmButtonCancel.Click += new EventHandler(this.buttonCancel_Click);
            // 
            // cmButtonKeyboard
            // 
            this.cmButtonKeyboard.AutoTextColor = true;
            this.cmButtonKeyboard.BackColor = Color.Transparent;
            this.cmButtonKeyboard.BackColorOn = Color.Yellow;
            this.cmButtonKeyboard.BackgroundImageLayout = ImageLayout.Stretch;
            this.cmButtonKeyboard.BorderColor = Color.Empty;
            this.cmButtonKeyboard.CenterIcon = false;
            this.cmButtonKeyboard.ColorIcon = false;
            this.cmButtonKeyboard.DefaultSize = new Size(300, 30);
            this.cmButtonKeyboard.Dock = DockStyle.Left;
            this.cmButtonKeyboard.Font = new Font("Arial", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            this.cmButtonKeyboard.ForeColor = Color.White;
            this.cmButtonKeyboard.HideBorder = false;
            this.cmButtonKeyboard.HideShadows = false;
            this.cmButtonKeyboard.ImageSvg = "Keyboard";
            this.cmButtonKeyboard.InvertStatusLight = false;
            this.cmButtonKeyboard.Location = new Point(0, 0);
            this.cmButtonKeyboard.Margin = new Padding(1);
            this.cmButtonKeyboard.Name = "cmButtonKeyboard";
            this.cmButtonKeyboard.Orientation = CMButtonOrientation.Auto;
            this.cmButtonKeyboard.Roundness = 1;
            this.cmButtonKeyboard.ShowSettingsButton = false;
            this.cmButtonKeyboard.ShowStatusLight = false;
            this.cmButtonKeyboard.Size = new Size(70, 50);
            this.cmButtonKeyboard.State = false;
            this.cmButtonKeyboard.StatusLightColorOff = Color.Empty;
            this.cmButtonKeyboard.StatusLightColorOn = Color.Empty;
            this.cmButtonKeyboard.StatusText = null;
            this.cmButtonKeyboard.TabIndex = 0;
            this.cmButtonKeyboard.Text = "Keyboard";
            this.cmButtonKeyboard.TextColor = Color.White;
            this.cmButtonKeyboard.TextColorOn = Color.Empty;
            this.cmButtonKeyboard.Click += new EventHandler(this.cmButtonKeyboard_Click);
            // 
            // cmButtonOK
            // 
            this.cmButtonOK.AutoTextColor = true;
            this.cmButtonOK.BackColor = Color.Transparent;
            this.cmButtonOK.BackColorOn = Color.Yellow;
            this.cmButtonOK.BackgroundImageLayout = ImageLayout.Stretch;
            this.cmButtonOK.BorderColor = Color.Empty;
            this.cmButtonOK.CenterIcon = false;
            this.cmButtonOK.ColorIcon = true;
            this.cmButtonOK.DefaultSize = new Size(300, 30);
            this.cmButtonOK.Dock = DockStyle.Right;
            this.cmButtonOK.Font = new Font("Arial", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            this.cmButtonOK.ForeColor = SystemColors.ControlDarkDark;
            this.cmButtonOK.HideBorder = false;
            this.cmButtonOK.HideShadows = false;
            this.cmButtonOK.ImageSvg = "OK";
            this.cmButtonOK.InvertStatusLight = false;
            this.cmButtonOK.Location = new Point(295, 0);
            this.cmButtonOK.Margin = new Padding(1);
            this.cmButtonOK.Name = "cmButtonOK";
            this.cmButtonOK.Orientation = CMButtonOrientation.Auto;
            this.cmButtonOK.Roundness = 1;
            this.cmButtonOK.ShowSettingsButton = false;
            this.cmButtonOK.ShowStatusLight = false;
            this.cmButtonOK.Size = new Size(70, 50);
            this.cmButtonOK.State = false;
            this.cmButtonOK.StatusLightColorOff = Color.Empty;
            this.cmButtonOK.StatusLightColorOn = Color.Empty;
            this.cmButtonOK.StatusText = null;
            this.cmButtonOK.TabIndex = 2;
            this.cmButtonOK.Text = "OK";
            this.cmButtonOK.TextColor = Color.White;
            this.cmButtonOK.TextColorOn = Color.Empty;
            this.cmButtonOK.Click += new EventHandler(this.buttonOK_Click);
            // 
            // ProfileSettings
            // 
            this.BackColor = Color.Transparent;
            this.Controls.Add(this.panelMain);
            this.Controls.Add(this.panel3);
            this.Name = "ProfileSettings";
            this.Size = new Size(800, 585);
            this.SizeChanged += new EventHandler(this.ProfileSettings_SizeChanged);
            this.panel3.ResumeLayout(false);
            this.panelMain.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            this.panelMore.ResumeLayout(false);
            this.panelMore.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private IContainer components;
        private TextBox textBoxServerName;
        private Label labelLocalAddress;
        private TextBox textBoxLocalAddress;
        private Label labelServerName;
        private Label labelUserName;
        private Label labelPassword;
        private TextBox textBoxUserName;
        /// <summary>
        /// Masked with '*' in InitializeComponent; its Enter handler clears it.
        /// </summary>
        private TextBox textBoxPassword;
        /// <summary>
        /// Sized through FrameSizeClass.SetPanelSize on every resize of this control rather than by
        /// docking, since it has no Dock set.
        /// </summary>
        private CMFrame panel2;
        private Panel panel4;
        private CMButton cmButtonCancel;
        private CMButton cmButtonOK;
        private CMButton cmButtonKeyboard;
        private Panel panel1;
        private Panel panel3;
        private Label labelTitle;
        /// <summary>
        /// Logo button on the left of the title bar; InitializeComponent attaches no Click handler
        /// to it.
        /// </summary>
        private CMButton cmButton2;
        /// <summary>
        /// Title-bar close; its Click goes to buttonCancel_Click, so it behaves exactly like
        /// Cancel.
        /// </summary>
        private CMButton cmButtonClose1;
        private Panel panelMain;
        /// <summary>
        /// Its Click event, not LinkClicked, is wired to buttonFind_Click.
        /// </summary>
        private LinkLabel linkLabelFind;
        /// <summary>
        /// Holds the server name, Find link and both address boxes, shown only in manual mode.
        /// AutoSize with GrowAndShrink fits it to those children.
        /// </summary>
        private Panel panelMore;
        /// <summary>
        /// Wired to checkBoxManual_CheckedChanged; its state is copied into CurrentProfile.Manual
        /// on OK.
        /// </summary>
        private CheckBox checkBoxManual;
        /// <summary>
        /// Read only when manual mode is off, where its text becomes the accessId query value.
        /// </summary>
        private TextBox textBoxAccessID;
        private Label labelAccessID;
        private CheckBox checkBoxRememberMe;
        private TextBox textBoxPublicAddress;
        private Label labelPublicAddress;
    }
}
