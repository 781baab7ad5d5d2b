/*
 * Opened from ProfilePanel's Import menu entry. The user picks a connection settings file (for
 * example ConnectionPanelSettings3.bin copied from another computer, or an older
 * ConnectionPanelSettings2.bin); OK merges the profiles the list does not have yet into the
 * host's settings, saves them and closes the panel with a reload, so the list is rebuilt from
 * disk. Cancel closes the panel without changes.
 */
using MelviLix.Client.Data;
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using UICommon.Common;
using UICommon.Controls;
using UICommon.Helpers;

namespace UICommon.Panels
{
    public class ImportPanel : UserControl, IConnectionPanelForm
    {
        private ProfilePanel mHost;

        private readonly ResourceManager mResourceManager = new ResourceManager("NORSAVANTranslations.Properties.Localization", Assembly.Load("NORSAVANTranslations"));

        private Panel panel3;
        private Label labelTitle;
        private Panel panelMain;
        private CMFrame panel2;
        private Panel panel4;
        private Label labelFile;
        private TextBox textBoxFile;
        private LinkLabel linkLabelBrowse;
        private Label labelResult;
        private Panel panel1;
        private Button buttonOK;
        private Button buttonCancel;

        public ImportPanel()
        {
            InitializeComponent();
        }

        public void ShowPanel(ProfilePanel host)
        {
            mHost = host;
            labelTitle.Text = mResourceManager.GetString("Import");
        }

        private void linkLabelBrowse_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = "Connection settings (*.bin)|*.bin|All files (*.*)|*.*";
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    textBoxFile.Text = dialog.FileName;
                }
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            try
            {
                ConnectionPanelSettingsStore.Import(mHost.Settings, textBoxFile.Text);
            }
            catch (Exception ex)
            {
                labelResult.Text = ex.Message;
                return;
            }

            mHost.SaveSettings();
            mHost.ClosePanel(this, true);
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            mHost.ClosePanel(this, false);
        }

        private void ImportPanel_SizeChanged(object sender, EventArgs e)
        {
            FrameSizeClass.SetPanelSize(panelMain.Width, panelMain.Height, panel2);
        }

        private void InitializeComponent()
        {
            panel3 = new Panel();
            labelTitle = new Label();
            panelMain = new Panel();
            panel2 = new CMFrame();
            panel4 = new Panel();
            labelFile = new Label();
            textBoxFile = new TextBox();
            linkLabelBrowse = new LinkLabel();
            labelResult = new Label();
            panel1 = new Panel();
            buttonOK = new Button();
            buttonCancel = new Button();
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
            labelTitle.Text = "Import";
            labelTitle.TextAlign = ContentAlignment.MiddleCenter;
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
            panel2.Size = new Size(375, 250);
            // 
            // panel4
            // 
            panel4.Controls.Add(labelResult);
            panel4.Controls.Add(linkLabelBrowse);
            panel4.Controls.Add(textBoxFile);
            panel4.Controls.Add(labelFile);
            panel4.Dock = DockStyle.Fill;
            panel4.Name = "panel4";
            panel4.Padding = new Padding(20);
            // 
            // labelFile
            // 
            labelFile.AutoSize = true;
            labelFile.Dock = DockStyle.Top;
            labelFile.Name = "labelFile";
            labelFile.Text = "Connection settings file";
            // 
            // textBoxFile
            // 
            textBoxFile.Dock = DockStyle.Top;
            textBoxFile.Name = "textBoxFile";
            textBoxFile.TabIndex = 0;
            // 
            // linkLabelBrowse
            // 
            linkLabelBrowse.AutoSize = true;
            linkLabelBrowse.Dock = DockStyle.Top;
            linkLabelBrowse.Name = "linkLabelBrowse";
            linkLabelBrowse.TabIndex = 1;
            linkLabelBrowse.Text = "Browse...";
            linkLabelBrowse.Click += linkLabelBrowse_Click;
            // 
            // labelResult
            // 
            labelResult.Dock = DockStyle.Fill;
            labelResult.ForeColor = Color.DarkRed;
            labelResult.Name = "labelResult";
            // 
            // panel1
            // 
            panel1.Controls.Add(buttonCancel);
            panel1.Controls.Add(buttonOK);
            panel1.Dock = DockStyle.Bottom;
            panel1.Name = "panel1";
            panel1.Size = new Size(365, 40);
            // 
            // buttonOK
            // 
            buttonOK.Dock = DockStyle.Right;
            buttonOK.Name = "buttonOK";
            buttonOK.Size = new Size(90, 40);
            buttonOK.TabIndex = 2;
            buttonOK.Text = "OK";
            buttonOK.Click += buttonOK_Click;
            // 
            // buttonCancel
            // 
            buttonCancel.Dock = DockStyle.Right;
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new Size(90, 40);
            buttonCancel.TabIndex = 3;
            buttonCancel.Text = "Cancel";
            buttonCancel.Click += buttonCancel_Click;
            // 
            // ImportPanel
            // 
            BackColor = Color.White;
            Controls.Add(panelMain);
            Controls.Add(panel3);
            Name = "ImportPanel";
            Size = new Size(800, 585);
            SizeChanged += ImportPanel_SizeChanged;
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
