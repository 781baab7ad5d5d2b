/*
 * Shown by ConnectionStatus in place of its status frame when the server refuses the login. It
 * shows the profile's name and user name and asks for the credentials again. Connect writes the
 * user name, password and remember-me choice into the profile and raises Reconnect, so the owner
 * connects again with the same profile; Cancel or the close button raises LoginComplete, and the
 * owner gives up the connection.
 */
using MelviLix.Client.Data;
using MelviLix.Client.Helpers;
using System;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using UICommon.Controls;
using UICommon.Helpers;

namespace UICommon.Panels
{
    public class LoginPanel : UserControl
    {
        public delegate void LoginCompleteDelegate();
        public delegate void ReconnectDelegate();

        public event LoginCompleteDelegate LoginComplete;
        public event ReconnectDelegate Reconnect;

        private ConnectionProfile mProfile;

        private readonly ResourceManager mResourceManager = new ResourceManager(
            "MelviLix.Properties.Localization", Assembly.Load("MelviLix"));

        private Panel panel3;
        private Label labelTitle;
        private CMButton cmButtonClose1;
        private Panel panelMain;
        private CMFrame panel2;
        private Panel panel4;
        private Label labelUserName;
        private TextBox textBoxUserName;
        private Label labelPassword;
        private TextBox textBoxPassword;
        private CheckBox checkBoxRememberMe;
        private Panel panel1;
        private CMButton cmButtonKeyboard;
        private CMButton cmButtonCancel;
        private CMButton cmButtonOK;

        public LoginPanel()
        {
            InitializeComponent();

            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
                     ControlStyles.DoubleBuffer, true);
        }

        public void Translate()
        {
            labelUserName.Text = mResourceManager.GetString("Username");
            labelPassword.Text = mResourceManager.GetString("Password");
            checkBoxRememberMe.Text = mResourceManager.GetString("RememberMe");
            cmButtonOK.Text = mResourceManager.GetString("Connect");
            cmButtonCancel.Text = mResourceManager.GetString("Cancel");
            cmButtonKeyboard.Text = mResourceManager.GetString("Keyboard");
        }

        /// <summary>
        /// Fills the fields from the profile whose login failed; the password is always asked
        /// for again.
        /// </summary>
        public void LoadData(ConnectionProfile profile)
        {
            mProfile = profile;

            labelTitle.Text = profile?.Name ?? "";
            textBoxUserName.Text = profile?.UserName ?? "";
            textBoxPassword.Text = "";
            checkBoxRememberMe.Checked = profile?.RememberMe ?? false;

            if (string.IsNullOrEmpty(textBoxUserName.Text))
            {
                textBoxUserName.Select();
            }
            else
            {
                textBoxPassword.Select();
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            if (mProfile != null)
            {
                mProfile.UserName = textBoxUserName.Text;
                mProfile.Password = textBoxPassword.Text;
                mProfile.RememberMe = checkBoxRememberMe.Checked;
            }

            Reconnect?.Invoke();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            LoginComplete?.Invoke();
        }

        private void textBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                e.SuppressKeyPress = true;
                buttonOK_Click(sender, e);
            }
        }

        private void cmButtonKeyboard_Click(object sender, EventArgs e)
        {
            OnScreenKeyboard.ShowOsk();
        }

        private void LoginPanel_SizeChanged(object sender, EventArgs e)
        {
            FrameSizeClass.SetPanelSize(panelMain.Width, panelMain.Height, panel2);
        }

        private static CMButton CreateButton(string name, string text, string imageSvg, DockStyle dock, int tabIndex, EventHandler click)
        {
            CMButton button = new CMButton();
            button.AutoTextColor = true;
            button.BackColor = Color.Transparent;
            button.BackColorOn = Color.Yellow;
            button.BackgroundImageLayout = ImageLayout.Stretch;
            button.BorderColor = Color.Empty;
            button.CenterIcon = false;
            button.ColorIcon = true;
            button.DefaultSize = new Size(300, 30);
            button.Dock = dock;
            button.Font = new Font("Arial", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            button.ForeColor = SystemColors.ControlDarkDark;
            button.HideBorder = false;
            button.HideShadows = false;
            button.ImageSvg = imageSvg;
            button.InvertStatusLight = false;
            button.Margin = new Padding(1);
            button.Name = name;
            button.Orientation = CMButtonOrientation.Auto;
            button.Roundness = 1;
            button.ShowSettingsButton = false;
            button.ShowStatusLight = false;
            button.Size = new Size(70, 50);
            button.State = false;
            button.StatusLightColorOff = Color.Empty;
            button.StatusLightColorOn = Color.Empty;
            button.StatusText = null;
            button.TabIndex = tabIndex;
            button.Text = text;
            button.TextColor = Color.White;
            button.TextColorOn = Color.Empty;
            button.Click += click;
            return button;
        }

        /// <summary>
        /// Same layout as ProfileSettings: a title bar, and a centred frame with the fields
        /// stacked top-down (added in reverse, as top-docked children stack) over a bottom bar
        /// with Keyboard on the left and Cancel and Connect on the right.
        /// </summary>
        private void InitializeComponent()
        {
            panel3 = new Panel();
            labelTitle = new Label();
            cmButtonClose1 = CreateButton("cmButtonClose1", null, "Close", DockStyle.Right, 0, buttonCancel_Click);
            panelMain = new Panel();
            panel2 = new CMFrame();
            panel4 = new Panel();
            labelUserName = new Label();
            textBoxUserName = new TextBox();
            labelPassword = new Label();
            textBoxPassword = new TextBox();
            checkBoxRememberMe = new CheckBox();
            panel1 = new Panel();
            cmButtonKeyboard = CreateButton("cmButtonKeyboard", "Keyboard", "Keyboard", DockStyle.Left, 5, cmButtonKeyboard_Click);
            cmButtonCancel = CreateButton("cmButtonCancel", "Cancel", "Cancel", DockStyle.Right, 4, buttonCancel_Click);
            cmButtonOK = CreateButton("cmButtonOK", "Connect", "OK", DockStyle.Right, 3, buttonOK_Click);
            panel3.SuspendLayout();
            panelMain.SuspendLayout();
            panel2.SuspendLayout();
            panel4.SuspendLayout();
            panel1.SuspendLayout();
            SuspendLayout();
            // 
            // panel3
            // 
            panel3.BackColor = Color.WhiteSmoke;
            panel3.Controls.Add(labelTitle);
            panel3.Controls.Add(cmButtonClose1);
            panel3.Dock = DockStyle.Top;
            panel3.Name = "panel3";
            panel3.Size = new Size(800, 40);
            // 
            // labelTitle
            // 
            labelTitle.BackColor = Color.Transparent;
            labelTitle.Dock = DockStyle.Fill;
            labelTitle.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            labelTitle.Name = "labelTitle";
            labelTitle.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // cmButtonClose1
            // 
            cmButtonClose1.Font = new Font("Arial", 4F, FontStyle.Regular, GraphicsUnit.Pixel);
            cmButtonClose1.HideBorder = true;
            cmButtonClose1.HideShadows = true;
            cmButtonClose1.Size = new Size(40, 40);
            // 
            // panelMain
            // 
            panelMain.BackColor = Color.White;
            panelMain.Controls.Add(panel2);
            panelMain.Dock = DockStyle.Fill;
            panelMain.Name = "panelMain";
            panelMain.Size = new Size(800, 545);
            // 
            // panel2
            // 
            panel2.BackColor = Color.WhiteSmoke;
            panel2.BackgroundColor = Color.Empty;
            panel2.Controls.Add(panel4);
            panel2.Controls.Add(panel1);
            panel2.Font = new Font("Arial", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            panel2.ForeColor = Color.Black;
            panel2.Name = "panel2";
            panel2.Padding = new Padding(5);
            panel2.Size = new Size(375, 300);
            // 
            // panel4
            // 
            panel4.Controls.Add(checkBoxRememberMe);
            panel4.Controls.Add(textBoxPassword);
            panel4.Controls.Add(labelPassword);
            panel4.Controls.Add(textBoxUserName);
            panel4.Controls.Add(labelUserName);
            panel4.Dock = DockStyle.Fill;
            panel4.Name = "panel4";
            panel4.Padding = new Padding(20);
            // 
            // labelUserName
            // 
            labelUserName.AutoSize = true;
            labelUserName.Dock = DockStyle.Top;
            labelUserName.Name = "labelUserName";
            labelUserName.Text = "Username";
            // 
            // textBoxUserName
            // 
            textBoxUserName.Dock = DockStyle.Top;
            textBoxUserName.Name = "textBoxUserName";
            textBoxUserName.TabIndex = 0;
            textBoxUserName.KeyDown += textBox_KeyDown;
            // 
            // labelPassword
            // 
            labelPassword.AutoSize = true;
            labelPassword.Dock = DockStyle.Top;
            labelPassword.Name = "labelPassword";
            labelPassword.Text = "Password";
            // 
            // textBoxPassword
            // 
            textBoxPassword.Dock = DockStyle.Top;
            textBoxPassword.Name = "textBoxPassword";
            textBoxPassword.TabIndex = 1;
            textBoxPassword.UseSystemPasswordChar = true;
            textBoxPassword.KeyDown += textBox_KeyDown;
            // 
            // checkBoxRememberMe
            // 
            checkBoxRememberMe.AutoSize = true;
            checkBoxRememberMe.Dock = DockStyle.Top;
            checkBoxRememberMe.Name = "checkBoxRememberMe";
            checkBoxRememberMe.TabIndex = 2;
            checkBoxRememberMe.Text = "Remember me";
            // 
            // panel1
            // 
            panel1.Controls.Add(cmButtonCancel);
            panel1.Controls.Add(cmButtonKeyboard);
            panel1.Controls.Add(cmButtonOK);
            panel1.Dock = DockStyle.Bottom;
            panel1.Name = "panel1";
            panel1.Size = new Size(365, 50);
            // 
            // LoginPanel
            // 
            BackColor = Color.White;
            Controls.Add(panelMain);
            Controls.Add(panel3);
            Name = "LoginPanel";
            Size = new Size(800, 585);
            SizeChanged += LoginPanel_SizeChanged;
            panel3.ResumeLayout(false);
            panelMain.ResumeLayout(false);
            panel2.ResumeLayout(false);
            panel4.ResumeLayout(false);
            panel4.PerformLayout();
            panel1.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
