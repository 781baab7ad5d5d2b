namespace MelviLix.Config.Forms
{
    partial class FunctionsForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            btnOK = new System.Windows.Forms.Button();
            labelName = new System.Windows.Forms.Label();
            labelAddress = new System.Windows.Forms.Label();
            pnlBottom = new System.Windows.Forms.Panel();
            dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            pnlTop = new System.Windows.Forms.Panel();
            functionsPanel = new FunctionsPanel();
            toolStrip = new System.Windows.Forms.ToolStrip();
            toolStripLabelFilter = new System.Windows.Forms.ToolStripLabel();
            toolStripTextBoxSearch = new System.Windows.Forms.ToolStripTextBox();
            toolStripButtonClearSearch = new MelviLix.Config.Controls.ToolStripButtonSvg();
            pnlBottom.SuspendLayout();
            pnlTop.SuspendLayout();
            toolStrip.SuspendLayout();
            SuspendLayout();
            // 
            // btnOK
            // 
            btnOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btnOK.DialogResult = System.Windows.Forms.DialogResult.No;
            btnOK.Location = new System.Drawing.Point(902, 9);
            btnOK.Name = "btnOK";
            btnOK.Size = new System.Drawing.Size(75, 35);
            btnOK.TabIndex = 0;
            btnOK.Text = "Close";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += btnOK_Click;
            // 
            // labelName
            // 
            labelName.AutoSize = true;
            labelName.Location = new System.Drawing.Point(97, 28);
            labelName.Name = "labelName";
            labelName.Size = new System.Drawing.Size(0, 13);
            labelName.TabIndex = 0;
            // 
            // labelAddress
            // 
            labelAddress.AutoSize = true;
            labelAddress.Location = new System.Drawing.Point(97, 55);
            labelAddress.Name = "labelAddress";
            labelAddress.Size = new System.Drawing.Size(0, 13);
            labelAddress.TabIndex = 1;
            // 
            // pnlBottom
            // 
            pnlBottom.Controls.Add(btnOK);
            pnlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            pnlBottom.Location = new System.Drawing.Point(10, 491);
            pnlBottom.Name = "pnlBottom";
            pnlBottom.Size = new System.Drawing.Size(977, 44);
            pnlBottom.TabIndex = 2;
            // 
            // dataGridViewTextBoxColumn1
            // 
            dataGridViewTextBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewTextBoxColumn1.HeaderText = "Path";
            dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            dataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // dataGridViewTextBoxColumn2
            // 
            dataGridViewTextBoxColumn2.HeaderText = "Value";
            dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            dataGridViewTextBoxColumn2.ReadOnly = true;
            // 
            // pnlTop
            // 
            pnlTop.Controls.Add(functionsPanel);
            pnlTop.Dock = System.Windows.Forms.DockStyle.Fill;
            pnlTop.Location = new System.Drawing.Point(10, 36);
            pnlTop.Name = "pnlTop";
            pnlTop.Size = new System.Drawing.Size(977, 455);
            pnlTop.TabIndex = 8;
            // 
            // toolStrip
            // 
            toolStrip.BackColor = System.Drawing.SystemColors.Control;
            toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            toolStrip.ImageScalingSize = new System.Drawing.Size(18, 18);
            toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { toolStripLabelFilter, toolStripTextBoxSearch, toolStripButtonClearSearch });
            toolStrip.Location = new System.Drawing.Point(10, 10);
            toolStrip.Name = "toolStrip";
            toolStrip.Padding = new System.Windows.Forms.Padding(0, 0, 0, 1);
            toolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            toolStrip.Size = new System.Drawing.Size(977, 26);
            toolStrip.TabIndex = 99;
            toolStrip.Text = "toolStrip";
            // 
            // toolStripLabelFilter
            // 
            toolStripLabelFilter.Name = "toolStripLabelFilter";
            toolStripLabelFilter.Size = new System.Drawing.Size(33, 22);
            toolStripLabelFilter.Text = "Filter";
            // 
            // toolStripTextBoxSearch
            // 
            toolStripTextBoxSearch.Font = new System.Drawing.Font("Segoe UI", 9F);
            toolStripTextBoxSearch.Name = "toolStripTextBoxSearch";
            toolStripTextBoxSearch.Size = new System.Drawing.Size(250, 25);
            // Mono lays a tool strip text box out as wide as its text; the minimum keeps this width.
            toolStripTextBoxSearch.TextBox.MinimumSize = toolStripTextBoxSearch.Size;
            toolStripTextBoxSearch.TextChanged += toolStripTextBoxSearch_TextChanged;
            // 
            // functionsPanel
            // 
            functionsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            functionsPanel.Location = new System.Drawing.Point(0, 0);
            functionsPanel.Name = "functionsPanel";
            functionsPanel.Size = new System.Drawing.Size(977, 455);
            functionsPanel.TabIndex = 0;
            // 
            // toolStripButtonClearSearch
            // 
            toolStripButtonClearSearch.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            toolStripButtonClearSearch.ImageSvg = "Delete";
            toolStripButtonClearSearch.ImageTransparentColor = System.Drawing.Color.Magenta;
            toolStripButtonClearSearch.Name = "toolStripButtonClearSearch";
            toolStripButtonClearSearch.Size = new System.Drawing.Size(23, 22);
            toolStripButtonClearSearch.Text = "Clear";
            toolStripButtonClearSearch.Click += toolStripButtonClearSearch_Click;
            // 
            // FunctionsForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = btnOK;
            ClientSize = new System.Drawing.Size(997, 545);
            Controls.Add(pnlTop);
            Controls.Add(toolStrip);
            Controls.Add(pnlBottom);
            Controls.Add(labelAddress);
            Controls.Add(labelName);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FunctionsForm";
            Padding = new System.Windows.Forms.Padding(10);
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Functions";
            FormClosing += FunctionsForm_FormClosing;
            Load += FunctionsForm_Load;
            pnlBottom.ResumeLayout(false);
            pnlTop.ResumeLayout(false);
            toolStrip.ResumeLayout(false);
            toolStrip.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Label labelName;
        private System.Windows.Forms.Label labelAddress;
        private System.Windows.Forms.Panel pnlBottom;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private System.Windows.Forms.Panel pnlTop;
        private FunctionsPanel functionsPanel;
        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.ToolStripLabel toolStripLabelFilter;
        private System.Windows.Forms.ToolStripTextBox toolStripTextBoxSearch;
        private Controls.ToolStripButtonSvg toolStripButtonClearSearch;
    }
}
