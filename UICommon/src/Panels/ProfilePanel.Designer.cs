namespace UICommon.Panels
{
    partial class ProfilePanel
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.panelMain = new System.Windows.Forms.Panel();
            this.panelMain2 = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.panel1 = new UICommon.Controls.CMFrame();
            this.profileListView = new UICommon.Helpers.ProfileListBox();
            this.panelSearch = new System.Windows.Forms.Panel();
            this.panel4 = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.panelSearchBox = new System.Windows.Forms.Panel();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.cmButton3 = new UICommon.Controls.CMButton();
            this.cmButton2 = new UICommon.Controls.CMButton();
            this.label1 = new System.Windows.Forms.Label();
            this.cmButton1 = new UICommon.Controls.CMButton();
            this.profileMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.profileMenuConnect = new UICommon.Controls.ToolStripMenuItemSvg();
            this.profileMenuOpenConfig = new UICommon.Controls.ToolStripMenuItemSvg();
            this.profileMenuOpenClient = new UICommon.Controls.ToolStripMenuItemSvg();
            this.buttonOpenClientHamburgerMenu = new UICommon.Controls.ToolStripMenuItemSvg();
            this.buttonOpenConfigHamburgerMenu = new UICommon.Controls.ToolStripMenuItemSvg();
            this.profileMenuEdit = new UICommon.Controls.ToolStripMenuItemSvg();
            this.profileMenuDelete = new UICommon.Controls.ToolStripMenuItemSvg();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.addProfileToolStripMenuItem = new UICommon.Controls.ToolStripMenuItemSvg();
            this.importToolStripMenuItem = new UICommon.Controls.ToolStripMenuItemSvg();
            this.buttonReload = new UICommon.Controls.ToolStripMenuItemSvg();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.settingsToolStripMenuItem = new UICommon.Controls.ToolStripMenuItemSvg();
            this.aboutToolStripMenuItem = new UICommon.Controls.ToolStripMenuItemSvg();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.closeToolStripMenuItem = new UICommon.Controls.ToolStripMenuItemSvg();
            this.panelMain.SuspendLayout();
            this.panelMain2.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panelSearch.SuspendLayout();
            this.panel4.SuspendLayout();
            this.panelSearchBox.SuspendLayout();
            this.panel2.SuspendLayout();
            this.profileMenu.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelMain
            // 
            this.panelMain.BackColor = System.Drawing.Color.White;
            this.panelMain.Controls.Add(this.panelMain2);
            this.panelMain.Controls.Add(this.panelSearch);
            this.panelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelMain.Location = new System.Drawing.Point(0, 46);
            this.panelMain.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.panelMain.Name = "panelMain";
            this.panelMain.Size = new System.Drawing.Size(611, 503);
            this.panelMain.TabIndex = 90;
            this.panelMain.SizeChanged += new System.EventHandler(this.ConnectionPanel_SizeChanged);
            // 
            // panelMain2
            // 
            this.panelMain2.Controls.Add(this.panel3);
            this.panelMain2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelMain2.Location = new System.Drawing.Point(0, 46);
            this.panelMain2.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.panelMain2.Name = "panelMain2";
            this.panelMain2.Size = new System.Drawing.Size(611, 457);
            this.panelMain2.TabIndex = 133;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.panel1);
            this.panel3.Location = new System.Drawing.Point(102, 0);
            this.panel3.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(410, 435);
            this.panel3.TabIndex = 131;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.panel1.BackgroundColor = System.Drawing.Color.Empty;
            this.panel1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.panel1.Controls.Add(this.profileListView);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.panel1.ForeColor = System.Drawing.Color.Black;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.panel1.Name = "panel1";
            this.panel1.Padding = new System.Windows.Forms.Padding(6);
            this.panel1.Size = new System.Drawing.Size(410, 435);
            this.panel1.TabIndex = 86;
            // 
            // profileListView
            // 
            this.profileListView.AutoScroll = true;
            this.profileListView.BackColor = System.Drawing.Color.FromArgb(0, 0, 0, 0);
            this.profileListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.profileListView.Items = null;
            this.profileListView.Location = new System.Drawing.Point(6, 6);
            this.profileListView.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.profileListView.Name = "profileListView";
            this.profileListView.SelectedIndex = 0;
            this.profileListView.SelectedItem = null;
            this.profileListView.Size = new System.Drawing.Size(398, 423);
            this.profileListView.TabIndex = 1;
            this.profileListView.Connect += new UICommon.Helpers.ProfileListBox.EditClickedDelegate(this.profileListView_Connect);
            this.profileListView.RightClick += new UICommon.Helpers.ProfileListBox.DeleteClickedDelegate(this.profileListView_RightClick);
            // 
            // panelSearch
            // 
            this.panelSearch.Controls.Add(this.panel4);
            this.panelSearch.Controls.Add(this.panelSearchBox);
            this.panelSearch.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelSearch.Location = new System.Drawing.Point(0, 0);
            this.panelSearch.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.panelSearch.Name = "panelSearch";
            this.panelSearch.Size = new System.Drawing.Size(611, 46);
            this.panelSearch.TabIndex = 132;
            this.panelSearch.Visible = false;
            this.panelSearch.Paint += new System.Windows.Forms.PaintEventHandler(this.panelSearch_Paint);
            // 
            // panel4
            // 
            this.panel4.BackColor = System.Drawing.Color.WhiteSmoke;
            this.panel4.Controls.Add(this.label2);
            this.panel4.Location = new System.Drawing.Point(92, 16);
            this.panel4.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.panel4.Name = "panel4";
            this.panel4.Padding = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.panel4.Size = new System.Drawing.Size(84, 22);
            this.panel4.TabIndex = 136;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.label2.Location = new System.Drawing.Point(4, 3);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(53, 16);
            this.label2.TabIndex = 135;
            this.label2.Text = "Search:";
            // 
            // panelSearchBox
            // 
            this.panelSearchBox.BackColor = System.Drawing.Color.WhiteSmoke;
            this.panelSearchBox.Controls.Add(this.textBox1);
            this.panelSearchBox.Location = new System.Drawing.Point(167, 16);
            this.panelSearchBox.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.panelSearchBox.Name = "panelSearchBox";
            this.panelSearchBox.Padding = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.panelSearchBox.Size = new System.Drawing.Size(344, 22);
            this.panelSearchBox.TabIndex = 135;
            // 
            // textBox1
            // 
            this.textBox1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.textBox1.Location = new System.Drawing.Point(4, 3);
            this.textBox1.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(336, 15);
            this.textBox1.TabIndex = 133;
            this.textBox1.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.WhiteSmoke;
            this.panel2.Controls.Add(this.cmButton3);
            this.panel2.Controls.Add(this.cmButton2);
            this.panel2.Controls.Add(this.label1);
            this.panel2.Controls.Add(this.cmButton1);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(611, 46);
            this.panel2.TabIndex = 131;
            // 
            // cmButton3
            // 
            this.cmButton3.AutoTextColor = true;
            this.cmButton3.BackColor = System.Drawing.Color.Transparent;
            this.cmButton3.BackColorOn = System.Drawing.Color.Transparent;
            this.cmButton3.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.cmButton3.BorderColor = System.Drawing.Color.Empty;
            this.cmButton3.CenterIcon = false;
            this.cmButton3.ColorIcon = false;
            this.cmButton3.DefaultSize = new System.Drawing.Size(300, 30);
            this.cmButton3.Dock = System.Windows.Forms.DockStyle.Right;
            this.cmButton3.Font = new System.Drawing.Font("Arial", 4F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.cmButton3.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.cmButton3.HideBorder = false;
            this.cmButton3.HideShadows = false;
            this.cmButton3.ImageSvg = "Search";
            this.cmButton3.InvertStatusLight = false;
            this.cmButton3.Location = new System.Drawing.Point(517, 0);
            this.cmButton3.Margin = new System.Windows.Forms.Padding(1);
            this.cmButton3.Name = "cmButton3";
            this.cmButton3.Orientation = UICommon.Controls.CMButtonOrientation.Auto;
            this.cmButton3.Roundness = 0;
            this.cmButton3.ShowSettingsButton = false;
            this.cmButton3.ShowStatusLight = false;
            this.cmButton3.Size = new System.Drawing.Size(47, 46);
            this.cmButton3.State = null;
            this.cmButton3.StatusLightColorOff = System.Drawing.Color.Empty;
            this.cmButton3.StatusLightColorOn = System.Drawing.Color.Empty;
            this.cmButton3.StatusText = null;
            this.cmButton3.TabIndex = 134;
            this.cmButton3.Text = null;
            this.cmButton3.TextColor = System.Drawing.Color.White;
            this.cmButton3.TextColorOn = System.Drawing.Color.Black;
            this.cmButton3.Click += new System.EventHandler(this.cmButton3_Click);
            // 
            // cmButton2
            // 
            this.cmButton2.AutoTextColor = true;
            this.cmButton2.BackColor = System.Drawing.Color.Transparent;
            this.cmButton2.BackColorOn = System.Drawing.Color.Yellow;
            this.cmButton2.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.cmButton2.BorderColor = System.Drawing.Color.Empty;
            this.cmButton2.CenterIcon = false;
            this.cmButton2.ColorIcon = true;
            this.cmButton2.DefaultSize = new System.Drawing.Size(300, 30);
            this.cmButton2.Dock = System.Windows.Forms.DockStyle.Left;
            this.cmButton2.Font = new System.Drawing.Font("Arial", 4F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.cmButton2.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.cmButton2.HideBorder = true;
            this.cmButton2.HideShadows = true;
            this.cmButton2.ImageSvg = "LogoC";
            this.cmButton2.InvertStatusLight = false;
            this.cmButton2.Location = new System.Drawing.Point(0, 0);
            this.cmButton2.Margin = new System.Windows.Forms.Padding(1);
            this.cmButton2.Name = "cmButton2";
            this.cmButton2.Orientation = UICommon.Controls.CMButtonOrientation.Auto;
            this.cmButton2.Roundness = 1;
            this.cmButton2.ShowSettingsButton = false;
            this.cmButton2.ShowStatusLight = false;
            this.cmButton2.Size = new System.Drawing.Size(47, 46);
            this.cmButton2.State = false;
            this.cmButton2.StatusLightColorOff = System.Drawing.Color.Empty;
            this.cmButton2.StatusLightColorOn = System.Drawing.Color.Empty;
            this.cmButton2.StatusText = null;
            this.cmButton2.TabIndex = 95;
            this.cmButton2.Text = null;
            this.cmButton2.TextColor = System.Drawing.Color.White;
            this.cmButton2.TextColorOn = System.Drawing.Color.Black;
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.label1.ForeColor = System.Drawing.Color.Black;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(564, 46);
            this.label1.TabIndex = 93;
            this.label1.Text = "norsaVan Client";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // cmButton1
            // 
            this.cmButton1.AutoTextColor = true;
            this.cmButton1.BackColor = System.Drawing.Color.Transparent;
            this.cmButton1.BackColorOn = System.Drawing.Color.Yellow;
            this.cmButton1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.cmButton1.BorderColor = System.Drawing.Color.Empty;
            this.cmButton1.CenterIcon = false;
            this.cmButton1.ColorIcon = true;
            this.cmButton1.DefaultSize = new System.Drawing.Size(300, 30);
            this.cmButton1.Dock = System.Windows.Forms.DockStyle.Right;
            this.cmButton1.Font = new System.Drawing.Font("Arial", 4F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.cmButton1.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.cmButton1.HideBorder = true;
            this.cmButton1.HideShadows = true;
            this.cmButton1.ImageSvg = "Menu";
            this.cmButton1.InvertStatusLight = false;
            this.cmButton1.Location = new System.Drawing.Point(564, 0);
            this.cmButton1.Margin = new System.Windows.Forms.Padding(1);
            this.cmButton1.Name = "cmButton1";
            this.cmButton1.Orientation = UICommon.Controls.CMButtonOrientation.Auto;
            this.cmButton1.Roundness = 1;
            this.cmButton1.ShowSettingsButton = false;
            this.cmButton1.ShowStatusLight = false;
            this.cmButton1.Size = new System.Drawing.Size(47, 46);
            this.cmButton1.State = false;
            this.cmButton1.StatusLightColorOff = System.Drawing.Color.Empty;
            this.cmButton1.StatusLightColorOn = System.Drawing.Color.Empty;
            this.cmButton1.StatusText = null;
            this.cmButton1.TabIndex = 94;
            this.cmButton1.Text = null;
            this.cmButton1.TextColor = System.Drawing.Color.White;
            this.cmButton1.TextColorOn = System.Drawing.Color.Black;
            this.cmButton1.Click += new System.EventHandler(this.cmButton1_Click);
            // 
            // profileMenu
            // 
            this.profileMenu.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.profileMenu.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.profileMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.profileMenuConnect,
            this.profileMenuOpenConfig,
            this.profileMenuOpenClient,
            this.profileMenuEdit,
            this.profileMenuDelete});
            this.profileMenu.Name = "contextMenuStrip1";
            this.profileMenu.Size = new System.Drawing.Size(214, 124);
            // 
            // profileMenuConnect
            // 
            this.profileMenuConnect.ImageSvg = "OK";
            this.profileMenuConnect.Name = "profileMenuConnect";
            this.profileMenuConnect.Size = new System.Drawing.Size(213, 30);
            this.profileMenuConnect.Text = "Connect";
            this.profileMenuConnect.Click += new System.EventHandler(this.aboutToolStripMenuConnect_Click);
            // 
            // profileMenuOpenConfig
            // 
            this.profileMenuOpenConfig.ImageSvg = "Config";
            this.profileMenuOpenConfig.Name = "profileMenuOpenConfig";
            this.profileMenuOpenConfig.Size = new System.Drawing.Size(213, 30);
            this.profileMenuOpenConfig.Text = "OpenConfigurator";
            this.profileMenuOpenConfig.Click += new System.EventHandler(this.profileMenuOpenConfig_Click);
            // 
            // profileMenuEdit
            // 
            this.profileMenuEdit.ImageSvg = "Edit";
            this.profileMenuEdit.Name = "profileMenuEdit";
            this.profileMenuEdit.Size = new System.Drawing.Size(213, 30);
            this.profileMenuEdit.Text = "Edit";
            this.profileMenuEdit.Click += new System.EventHandler(this.profileMenuEdit_Click);
            // 
            // profileMenuDelete
            // 
            this.profileMenuDelete.ImageSvg = "Delete";
            this.profileMenuDelete.Name = "profileMenuDelete";
            this.profileMenuDelete.Size = new System.Drawing.Size(213, 30);
            this.profileMenuDelete.Text = "Delete";
            this.profileMenuDelete.Click += new System.EventHandler(this.profileMenuDelete_Click);
            // 
            // profileMenuOpenClient
            // 
            this.profileMenuOpenClient.ImageSvg = "Client";
            this.profileMenuOpenClient.Name = "profileMenuOpenClient";
            this.profileMenuOpenClient.Size = new System.Drawing.Size(213, 30);
            this.profileMenuOpenClient.Text = "Client";
            this.profileMenuOpenClient.Click += new System.EventHandler(this.profileMenuOpenClient_Click);
            // 
            // buttonOpenClientHamburgerMenu
            // 
            this.buttonOpenClientHamburgerMenu.ImageSvg = "Client";
            this.buttonOpenClientHamburgerMenu.Name = "buttonOpenClientHamburgerMenu";
            this.buttonOpenClientHamburgerMenu.Size = new System.Drawing.Size(213, 30);
            this.buttonOpenClientHamburgerMenu.Text = "Client";
            this.buttonOpenClientHamburgerMenu.Click += new System.EventHandler(this.profileMenuOpenClient_Click);
            // 
            // buttonOpenConfigHamburgerMenu
            // 
            this.buttonOpenConfigHamburgerMenu.ImageSvg = "Config";
            this.buttonOpenConfigHamburgerMenu.Name = "buttonOpenConfigHamburgerMenu";
            this.buttonOpenConfigHamburgerMenu.Size = new System.Drawing.Size(213, 30);
            this.buttonOpenConfigHamburgerMenu.Text = "Configurator";
            this.buttonOpenConfigHamburgerMenu.Click += new System.EventHandler(this.profileMenuOpenConfig_Click);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.contextMenuStrip1.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addProfileToolStripMenuItem,
            this.importToolStripMenuItem,
            this.buttonReload,
            this.toolStripSeparator1,
            this.buttonOpenClientHamburgerMenu,
            this.buttonOpenConfigHamburgerMenu,
            this.toolStripSeparator2,
            this.settingsToolStripMenuItem,
            this.aboutToolStripMenuItem,
            this.toolStripSeparator3,
            this.closeToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(146, 196);
            // 
            // addProfileToolStripMenuItem
            // 
            this.addProfileToolStripMenuItem.ImageSvg = "Add";
            this.addProfileToolStripMenuItem.Name = "addProfileToolStripMenuItem";
            this.addProfileToolStripMenuItem.Size = new System.Drawing.Size(145, 30);
            this.addProfileToolStripMenuItem.Text = "Add";
            this.addProfileToolStripMenuItem.Click += new System.EventHandler(this.addProfileToolStripMenuItemSvg_Click);
            // 
            // importToolStripMenuItem
            // 
            this.importToolStripMenuItem.ImageSvg = "Import";
            this.importToolStripMenuItem.Name = "importToolStripMenuItem";
            this.importToolStripMenuItem.Size = new System.Drawing.Size(145, 30);
            this.importToolStripMenuItem.Text = "Import";
            this.importToolStripMenuItem.Click += new System.EventHandler(this.importToolStripMenuItemSvg_Click);
            // 
            // buttonReload
            // 
            this.buttonReload.ImageSvg = "Refresh";
            this.buttonReload.Name = "buttonReload";
            this.buttonReload.Size = new System.Drawing.Size(145, 30);
            this.buttonReload.Text = "Refresh";
            this.buttonReload.Click += new System.EventHandler(this.toolStripMenuItemSvg1_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(142, 6);
            // 
            // settingsToolStripMenuItem
            // 
            this.settingsToolStripMenuItem.ImageSvg = "Settings";
            this.settingsToolStripMenuItem.Name = "settingsToolStripMenuItem";
            this.settingsToolStripMenuItem.Size = new System.Drawing.Size(145, 30);
            this.settingsToolStripMenuItem.Text = "Settings";
            this.settingsToolStripMenuItem.Click += new System.EventHandler(this.settingsToolStripMenuItemSvg_Click);
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.ImageSvg = "Info";
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(145, 30);
            this.aboutToolStripMenuItem.Text = "About";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItemSvg_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(142, 6);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(142, 6);
            // 
            // closeToolStripMenuItem
            // 
            this.closeToolStripMenuItem.ImageSvg = "Close";
            this.closeToolStripMenuItem.Name = "closeToolStripMenuItem";
            this.closeToolStripMenuItem.Size = new System.Drawing.Size(145, 30);
            this.closeToolStripMenuItem.Text = "Close";
            this.closeToolStripMenuItem.Click += new System.EventHandler(this.closeToolStripMenuItemSvg_Click);
            // 
            // ProfilePanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.panelMain);
            this.Controls.Add(this.panel2);
            this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.Name = "ProfilePanel";
            this.Size = new System.Drawing.Size(611, 549);
            this.panelMain.ResumeLayout(false);
            this.panelMain2.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panelSearch.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            this.panelSearchBox.ResumeLayout(false);
            this.panelSearchBox.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.profileMenu.ResumeLayout(false);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Panel panelMain;
        private System.Windows.Forms.ContextMenuStrip profileMenu;
        private UICommon.Controls.ToolStripMenuItemSvg profileMenuConnect;
        private UICommon.Controls.ToolStripMenuItemSvg profileMenuEdit;
        private UICommon.Controls.ToolStripMenuItemSvg profileMenuDelete;
        private System.Windows.Forms.Panel panel2;
        private UICommon.Controls.CMButton cmButton2;
        private System.Windows.Forms.Label label1;
        private UICommon.Controls.CMButton cmButton1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private UICommon.Controls.ToolStripMenuItemSvg addProfileToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private UICommon.Controls.ToolStripMenuItemSvg settingsToolStripMenuItem;
        private UICommon.Controls.ToolStripMenuItemSvg aboutToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private UICommon.Controls.ToolStripMenuItemSvg closeToolStripMenuItem;
        private UICommon.Controls.ToolStripMenuItemSvg importToolStripMenuItem;
        private System.Windows.Forms.Panel panelSearch;
        private System.Windows.Forms.Panel panelMain2;
        private System.Windows.Forms.Panel panel3;
        private UICommon.Controls.CMFrame panel1;
        private UICommon.Helpers.ProfileListBox profileListView;
        private System.Windows.Forms.TextBox textBox1;
        private UICommon.Controls.CMButton cmButton3;
        private System.Windows.Forms.Panel panelSearchBox;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Label label2;
        private UICommon.Controls.ToolStripMenuItemSvg buttonReload;
        private UICommon.Controls.ToolStripMenuItemSvg profileMenuOpenConfig;
        private UICommon.Controls.ToolStripMenuItemSvg profileMenuOpenClient;
        private UICommon.Controls.ToolStripMenuItemSvg buttonOpenClientHamburgerMenu;
        private UICommon.Controls.ToolStripMenuItemSvg buttonOpenConfigHamburgerMenu;
    }
}
