namespace MelviLix.Config.Forms
{
    partial class FunctionsPanel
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            labelName = new System.Windows.Forms.Label();
            labelAddress = new System.Windows.Forms.Label();
            pnlTop = new System.Windows.Forms.Panel();
            dgvObjects = new System.Windows.Forms.DataGridView();
            Path = new System.Windows.Forms.DataGridViewTextBoxColumn();
            NameValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
            RunButton = new System.Windows.Forms.DataGridViewButtonColumn();
            contextMenuStripType = new System.Windows.Forms.ContextMenuStrip(components);
            dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            dataGridViewTextBoxColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            genericColumn1 = new Helpers.GenericColumn();
            dataGridViewTextBoxColumn4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            genericColumn2 = new Helpers.GenericColumn();
            pnlTop.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)dgvObjects).BeginInit();
            SuspendLayout();
            // 
            // labelName
            // 
            labelName.AutoSize = true;
            labelName.Location = new System.Drawing.Point(87, 18);
            labelName.Name = "labelName";
            labelName.Size = new System.Drawing.Size(0, 13);
            labelName.TabIndex = 0;
            // 
            // labelAddress
            // 
            labelAddress.AutoSize = true;
            labelAddress.Location = new System.Drawing.Point(87, 45);
            labelAddress.Name = "labelAddress";
            labelAddress.Size = new System.Drawing.Size(0, 13);
            labelAddress.TabIndex = 1;
            // 
            // pnlTop
            // 
            pnlTop.Controls.Add(dgvObjects);
            pnlTop.Dock = System.Windows.Forms.DockStyle.Fill;
            pnlTop.Location = new System.Drawing.Point(0, 0);
            pnlTop.Name = "pnlTop";
            pnlTop.Size = new System.Drawing.Size(638, 436);
            pnlTop.TabIndex = 8;
            // 
            // dgvObjects
            // 
            dgvObjects.AllowUserToAddRows = false;
            dgvObjects.AllowUserToDeleteRows = false;
            dgvObjects.AllowUserToResizeRows = false;
            dgvObjects.BackgroundColor = System.Drawing.Color.White;
            dgvObjects.BorderStyle = System.Windows.Forms.BorderStyle.None;
            dgvObjects.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
            dgvObjects.ColumnHeadersHeight = 25;
            dgvObjects.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dgvObjects.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { Path, NameValue, RunButton });
            dgvObjects.ContextMenuStrip = contextMenuStripType;
            dgvObjects.Dock = System.Windows.Forms.DockStyle.Fill;
            dgvObjects.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            dgvObjects.EnableHeadersVisualStyles = false;
            dgvObjects.Location = new System.Drawing.Point(0, 0);
            dgvObjects.Margin = new System.Windows.Forms.Padding(10);
            dgvObjects.Name = "dgvObjects";
            dgvObjects.RowHeadersVisible = false;
            dgvObjects.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.Color.White;
            dgvObjects.RowsDefaultCellStyle = dataGridViewCellStyle1;
            dgvObjects.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            dgvObjects.Size = new System.Drawing.Size(638, 436);
            dgvObjects.TabIndex = 0;
            // 
            // Path
            // 
            Path.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            Path.HeaderText = "Path";
            Path.MinimumWidth = 100;
            Path.Name = "Path";
            Path.ReadOnly = true;
            Path.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // NameValue
            // 
            NameValue.HeaderText = "Name";
            NameValue.MinimumWidth = 150;
            NameValue.Name = "NameValue";
            NameValue.ReadOnly = true;
            NameValue.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            NameValue.Width = 150;
            // 
            // RunButton
            // 
            RunButton.HeaderText = "Run";
            RunButton.Name = "RunButton";
            RunButton.Width = 35;
            // 
            // contextMenuStripType
            // 
            contextMenuStripType.Name = "contextMenuStripType";
            contextMenuStripType.Size = new System.Drawing.Size(61, 4);
            contextMenuStripType.Opening += contextMenuStrip1_Opening;
            contextMenuStripType.ItemClicked += contextMenuStrip1_ItemClicked;
            // 
            // dataGridViewTextBoxColumn1
            // 
            dataGridViewTextBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewTextBoxColumn1.HeaderText = "Path";
            dataGridViewTextBoxColumn1.MinimumWidth = 100;
            dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            dataGridViewTextBoxColumn1.ReadOnly = true;
            dataGridViewTextBoxColumn1.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // dataGridViewTextBoxColumn2
            // 
            dataGridViewTextBoxColumn2.HeaderText = "Value";
            dataGridViewTextBoxColumn2.MinimumWidth = 150;
            dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            dataGridViewTextBoxColumn2.ReadOnly = true;
            dataGridViewTextBoxColumn2.Width = 150;
            // 
            // dataGridViewTextBoxColumn3
            // 
            dataGridViewTextBoxColumn3.HeaderText = "Unit";
            dataGridViewTextBoxColumn3.MinimumWidth = 150;
            dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
            dataGridViewTextBoxColumn3.ReadOnly = true;
            dataGridViewTextBoxColumn3.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            dataGridViewTextBoxColumn3.Width = 150;
            // 
            // genericColumn1
            // 
            genericColumn1.HeaderText = "Value";
            genericColumn1.Name = "genericColumn1";
            genericColumn1.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            genericColumn1.Width = 150;
            // 
            // dataGridViewTextBoxColumn4
            // 
            dataGridViewTextBoxColumn4.HeaderText = "Unit";
            dataGridViewTextBoxColumn4.Name = "dataGridViewTextBoxColumn4";
            dataGridViewTextBoxColumn4.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // genericColumn2
            // 
            genericColumn2.HeaderText = "Value";
            genericColumn2.Name = "genericColumn2";
            // 
            // FunctionsPanel
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(pnlTop);
            Controls.Add(labelAddress);
            Controls.Add(labelName);
            Name = "FunctionsPanel";
            Size = new System.Drawing.Size(638, 436);
            pnlTop.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)dgvObjects).EndInit();
            ResumeLayout(false);
            PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label labelName;
        private System.Windows.Forms.Label labelAddress;
        private System.Windows.Forms.Panel pnlTop;
        private System.Windows.Forms.DataGridView dgvObjects;
        private System.Windows.Forms.DataGridViewTextBoxColumn ValueName;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private Helpers.GenericColumn genericColumn2;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripType;
        private Helpers.GenericColumn genericColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Path;
        private System.Windows.Forms.DataGridViewTextBoxColumn NameValue;
        private System.Windows.Forms.DataGridViewButtonColumn RunButton;
    }
}
