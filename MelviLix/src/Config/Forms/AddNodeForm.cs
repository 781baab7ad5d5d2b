/*
 * Adds a node below a node of the configuration tree. The node types of the catalogue are shown in
 * a NamespaceTreeView with the parent's own type selected, so the types that go below it are listed
 * right under it. A type is accepted when the catalogue allows it below the parent
 * (NamespaceBrowser.GetAvailableSubObjects). The name starts as the type's display name made unique
 * among the parent's subnodes, and follows the tree's name rules. Image and sound file nodes take
 * the file picked here as their media file. Add (or a double-click on a type) creates the node
 * through NodeTreeView.AddSubnode, which selects it in the tree.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MelviLix.Config.Controls;
using MelviLix.Helpers;
using MelviLix.Helpers.Namespace;
using MelviLix.NameSpace;
using MelviLix.Node.Common;
using MelviLix.Object.Namespace;

namespace MelviLix.Config.Forms
{
    public class AddNodeForm : Form
    {
        private readonly bool mInDevelopment;
        private readonly NodeTreeView mTreeView;
        private readonly NodeHost mParent;
        private readonly List<string> mAllowedTypes;
        private string mLastProposedName = "";

        private NamespaceTreeView namespaceTreeView;
        private Label labelInfo;
        private Label labelName;
        private TextBox textBoxName;
        private Label labelFile;
        private TextBox textBoxFile;
        private Button btnBrowse;
        private Panel pnlEdit;
        private Panel pnlBottom;
        private Button btnAdd;
        private Button btnCancel;

        public AddNodeForm(bool inDevelopment, NodeTreeView treeView, NodeHost parent)
        {
            mInDevelopment = inDevelopment;
            mTreeView = treeView;
            mParent = parent;
            mAllowedTypes = NamespaceBrowser.GetAvailableSubObjects(parent)
                .Where(t => t != null && (inDevelopment || !t.InDevelopment))
                .Select(t => t.Type).ToList();

            InitializeComponent();
            Text = "Add to '" + (string.IsNullOrEmpty(parent.Path) ? parent.Name : parent.Path) + "'";
        }

        private NodeTypeInfo SelectedType => namespaceTreeView.SelectedNode?.Tag as NodeTypeInfo;

        private static bool IsFileType(NodeTypeInfo typeInfo)
        {
            return typeInfo != null && (typeInfo.Type.Contains("ImageFile") || typeInfo.Type.Contains("SoundFile"));
        }

        private void AddNodeForm_Load(object sender, EventArgs e)
        {
            try
            {
                namespaceTreeView.ShowConfiguration(mParent.Config, mInDevelopment);
                namespaceTreeView.SelectNodeWithType(mParent.NodeObjectType);
            }
            catch (Exception ex)
            {
                // Without the node catalogue (NamespaceBrowser) no type can be listed.
                btnAdd.Enabled = false;
                labelInfo.Text = "The node types could not be listed: " + ex.Message;
                return;
            }

            // The first type that may go below the parent is proposed.
            var first = namespaceTreeView.SelectedNode?.Nodes.Cast<TreeNode>()
                .FirstOrDefault(n => n.Tag is NodeTypeInfo nti && mAllowedTypes.Contains(nti.Type));
            if (first != null)
            {
                namespaceTreeView.SelectedNode = first;
            }
            UpdateSelection();
        }

        private void namespaceTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            UpdateSelection();
        }

        private void namespaceTreeView_DoubleClicked(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Node?.Tag is NodeTypeInfo nti && mAllowedTypes.Contains(nti.Type))
            {
                AddNode();
            }
        }

        private void UpdateSelection()
        {
            var typeInfo = SelectedType;
            bool allowed = typeInfo != null && mAllowedTypes.Contains(typeInfo.Type);
            btnAdd.Enabled = allowed;
            labelFile.Visible = textBoxFile.Visible = btnBrowse.Visible = allowed && IsFileType(typeInfo);

            if (typeInfo == null)
            {
                labelInfo.Text = "Select the type of the new node.";
                return;
            }

            labelInfo.Text = allowed
                ? (string.IsNullOrEmpty(typeInfo.Info) ? typeInfo.DisplayName : typeInfo.Info)
                : "'" + typeInfo.DisplayName + "' can not be added below '" + mParent.Name + "'.";

            // A name the user typed is kept; a proposed one follows the selected type.
            if (allowed && (textBoxName.Text == "" || textBoxName.Text == mLastProposedName) && !IsFileType(typeInfo))
            {
                mLastProposedName = ConfigurationValidators.GetUniqueName(mParent, typeInfo.DisplayName);
                textBoxName.Text = mLastProposedName;
            }
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog())
            {
                dialog.Filter = SelectedType != null && SelectedType.Type.Contains("SoundFile")
                    ? "Sound files|*.wav;*.mp3;*.ogg|All files|*.*"
                    : "Image files|*.svg;*.png;*.jpg;*.jpeg;*.gif;*.bmp|All files|*.*";
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    textBoxFile.Text = dialog.FileName;
                    if (textBoxName.Text == "" || textBoxName.Text == mLastProposedName)
                    {
                        mLastProposedName = ConfigurationValidators.GetUniqueName(mParent, Path.GetFileName(dialog.FileName));
                        textBoxName.Text = mLastProposedName;
                    }
                }
            }
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            AddNode();
        }

        private void AddNode()
        {
            var typeInfo = SelectedType;
            if (typeInfo == null || !mAllowedTypes.Contains(typeInfo.Type))
            {
                ShowError("Select a node type that can be added below '" + mParent.Name + "'.");
                return;
            }

            string name = textBoxName.Text.Trim();
            if (name == string.Empty || ConfigurationValidators.CheckIfObjectContainsIllegalChars(name))
            {
                ShowError("Name cannot be empty and cannot contain character '\\' or '~'.");
                return;
            }

            if (ConfigurationValidators.CheckIfObjectAlreadyExists(mParent, name))
            {
                ShowError("Node with same name already exists.");
                return;
            }

            string file = null;
            if (IsFileType(typeInfo))
            {
                file = textBoxFile.Text;
                if (string.IsNullOrEmpty(file) || !File.Exists(file))
                {
                    ShowError("Select the file of the new node.");
                    return;
                }
            }

            var node = Reflector.CreateInstance(Reflector.ResolveTypeString(typeInfo.Type)) as NodeBase;
            if (node == null)
            {
                ShowError("Node of type '" + typeInfo.DisplayName + "' can not be created.");
                return;
            }

            try
            {
                if (mTreeView.AddSubnode(mParent, name, node, file))
                {
                    DialogResult = DialogResult.OK;
                    Close();
                }
                else
                {
                    ShowError("Node '" + name + "' could not be added below '" + mParent.Name + "'.");
                }
            }
            catch (Exception ex)
            {
                ShowError("Error adding node '" + name + "'." + Environment.NewLine + ex.Message);
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void ShowError(string message)
        {
            MessageBox.Show(this, message, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        private void InitializeComponent()
        {
            namespaceTreeView = new NamespaceTreeView();
            labelInfo = new Label();
            labelName = new Label();
            textBoxName = new TextBox();
            labelFile = new Label();
            textBoxFile = new TextBox();
            btnBrowse = new Button();
            pnlEdit = new Panel();
            pnlBottom = new Panel();
            btnAdd = new Button();
            btnCancel = new Button();
            pnlEdit.SuspendLayout();
            pnlBottom.SuspendLayout();
            SuspendLayout();
            // 
            // namespaceTreeView
            // 
            namespaceTreeView.Dock = DockStyle.Fill;
            namespaceTreeView.Name = "namespaceTreeView";
            namespaceTreeView.TabIndex = 0;
            namespaceTreeView.AfterSelect += namespaceTreeView_AfterSelect;
            namespaceTreeView.OnDeviceTreeviewDoubleClicked += namespaceTreeView_DoubleClicked;
            // 
            // labelInfo
            // 
            labelInfo.AutoEllipsis = true;
            labelInfo.Location = new System.Drawing.Point(0, 6);
            labelInfo.Name = "labelInfo";
            labelInfo.Size = new System.Drawing.Size(440, 30);
            labelInfo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            // 
            // labelName
            // 
            labelName.AutoSize = true;
            labelName.Location = new System.Drawing.Point(0, 45);
            labelName.Name = "labelName";
            labelName.Text = "Name";
            // 
            // textBoxName
            // 
            textBoxName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            textBoxName.Location = new System.Drawing.Point(60, 42);
            textBoxName.Name = "textBoxName";
            textBoxName.Size = new System.Drawing.Size(380, 20);
            textBoxName.TabIndex = 1;
            // 
            // labelFile
            // 
            labelFile.AutoSize = true;
            labelFile.Location = new System.Drawing.Point(0, 75);
            labelFile.Name = "labelFile";
            labelFile.Text = "File";
            labelFile.Visible = false;
            // 
            // textBoxFile
            // 
            textBoxFile.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            textBoxFile.Location = new System.Drawing.Point(60, 72);
            textBoxFile.Name = "textBoxFile";
            textBoxFile.Size = new System.Drawing.Size(300, 20);
            textBoxFile.TabIndex = 2;
            textBoxFile.Visible = false;
            // 
            // btnBrowse
            // 
            btnBrowse.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnBrowse.Location = new System.Drawing.Point(365, 70);
            btnBrowse.Name = "btnBrowse";
            btnBrowse.Size = new System.Drawing.Size(75, 24);
            btnBrowse.TabIndex = 3;
            btnBrowse.Text = "Browse...";
            btnBrowse.UseVisualStyleBackColor = true;
            btnBrowse.Visible = false;
            btnBrowse.Click += btnBrowse_Click;
            // 
            // pnlEdit
            // 
            pnlEdit.Controls.Add(labelInfo);
            pnlEdit.Controls.Add(labelName);
            pnlEdit.Controls.Add(textBoxName);
            pnlEdit.Controls.Add(labelFile);
            pnlEdit.Controls.Add(textBoxFile);
            pnlEdit.Controls.Add(btnBrowse);
            pnlEdit.Dock = DockStyle.Bottom;
            pnlEdit.Name = "pnlEdit";
            pnlEdit.Size = new System.Drawing.Size(440, 100);
            // 
            // btnAdd
            // 
            btnAdd.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnAdd.Location = new System.Drawing.Point(284, 9);
            btnAdd.Name = "btnAdd";
            btnAdd.Size = new System.Drawing.Size(75, 35);
            btnAdd.TabIndex = 4;
            btnAdd.Text = "Add";
            btnAdd.UseVisualStyleBackColor = true;
            btnAdd.Click += btnAdd_Click;
            // 
            // btnCancel
            // 
            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new System.Drawing.Point(365, 9);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(75, 35);
            btnCancel.TabIndex = 5;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += btnCancel_Click;
            // 
            // pnlBottom
            // 
            pnlBottom.Controls.Add(btnAdd);
            pnlBottom.Controls.Add(btnCancel);
            pnlBottom.Dock = DockStyle.Bottom;
            pnlBottom.Name = "pnlBottom";
            pnlBottom.Size = new System.Drawing.Size(440, 44);
            // 
            // AddNodeForm
            // 
            AcceptButton = btnAdd;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new System.Drawing.Size(460, 560);
            Controls.Add(namespaceTreeView);
            Controls.Add(pnlEdit);
            Controls.Add(pnlBottom);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "AddNodeForm";
            Padding = new Padding(10);
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Add";
            Load += AddNodeForm_Load;
            pnlEdit.ResumeLayout(false);
            pnlEdit.PerformLayout();
            pnlBottom.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
