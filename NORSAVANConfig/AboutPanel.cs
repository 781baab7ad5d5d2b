/*
 * Shown by ProfilePanel's About entry (the host's GetAboutPanel): the program's title, its version
 * and the library's build version in the centred frame the other panels use; Close returns to the
 * profile list.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using MelviLix.Helpers.Instance;
using UICommon.Common;
using UICommon.Controls;
using UICommon.Helpers;
using UICommon.Panels;

namespace NORSAVANConfig
{
    public class AboutPanel : UserControl, IConnectionPanelForm
    {
        private readonly ResourceManager mResourceManager = new ResourceManager("NORSAVANTranslations.Properties.Localization", Assembly.Load("NORSAVANTranslations"));
        private readonly Label mLabelTitle = new Label();
        private readonly Panel mPanelMain = new Panel();
        private readonly CMFrame mFrame = new CMFrame();
        private readonly Label mLabelText = new Label();
        private readonly Button mButtonClose = new Button();
        private ProfilePanel mHost;

        public AboutPanel()
        {
            BackColor = Color.White;

            mLabelTitle.Dock = DockStyle.Top;
            mLabelTitle.Height = 40;
            mLabelTitle.BackColor = Color.WhiteSmoke;
            mLabelTitle.Font = new Font("Microsoft Sans Serif", 12F);
            mLabelTitle.TextAlign = ContentAlignment.MiddleCenter;

            mLabelText.Dock = DockStyle.Fill;
            mLabelText.Padding = new Padding(20);
            mLabelText.TextAlign = ContentAlignment.MiddleCenter;

            mButtonClose.Dock = DockStyle.Bottom;
            mButtonClose.Height = 40;
            mButtonClose.Click += (sender, e) => mHost.ClosePanel(this, false);

            mFrame.BackColor = Color.WhiteSmoke;
            mFrame.ForeColor = Color.Black;
            mFrame.Font = new Font("Arial", 9.75F);
            mFrame.Padding = new Padding(5);
            mFrame.Controls.Add(mLabelText);
            mFrame.Controls.Add(mButtonClose);

            mPanelMain.Dock = DockStyle.Fill;
            mPanelMain.Controls.Add(mFrame);
            mPanelMain.SizeChanged += (sender, e) => FrameSizeClass.SetPanelSize(mPanelMain.Width, mPanelMain.Height, mFrame);

            Controls.Add(mPanelMain);
            Controls.Add(mLabelTitle);
        }

        public void ShowPanel(ProfilePanel host)
        {
            mHost = host;
            mLabelTitle.Text = mResourceManager.GetString("About");
            mButtonClose.Text = mResourceManager.GetString("Close");
            mLabelText.Text = GlobalVariables.AssemblyTitle + Environment.NewLine + Environment.NewLine +
                              mResourceManager.GetString("Version") + " " + AssemblyInfo.GetInstalledVersion() + Environment.NewLine +
                              "MelviLix " + GlobalVariables.GetNorsavanBuildVersionString();
        }
    }
}
