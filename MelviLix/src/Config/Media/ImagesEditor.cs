/*
 * Picks an image of the configuration's image folder (General\Files\Images). The folder tree is a
 * NodeTreeView of the images host, with the tree's own add, delete, rename and move commands; the
 * images of the selected folder are shown as thumbnails. OK with an image selected gives it as
 * SelectedItem, an ImageReference whose ObjectName is the image's path below the images folder;
 * "No image" gives an empty reference. Import adds image files from disk to the selected folder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MelviLix.Config.Controls;
using MelviLix.Config.Helpers;
using MelviLix.Helpers;
using MelviLix.Helpers.Namespace;
using MelviLix.Interfaces;
using MelviLix.Node.Common;
using MelviLix.Object.Namespace;
using MelviLix.References;

namespace MelviLix.Config.Media
{
    public class ImagesEditor : Form, IImagesEditor
    {
        private const int ThumbnailSize = 64;

        private IConfig mConfig;
        private NodeHost mImagesHost;
        private NodeHost mFolder;

        private SplitContainer splitContainer;
        private NodeTreeView treeViewFolders;
        private ListView listViewImages;
        private ImageList imageListThumbnails;
        private Panel pnlBottom;
        private Label labelSelected;
        private Button btnImport;
        private Button btnNone;
        private Button btnOK;
        private Button btnCancel;

        public ImagesEditor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The image picked; null when none was picked.
        /// </summary>
        public ImageReference SelectedItem { get; private set; }

        /// <summary>
        /// Shows the images of <paramref name="config"/>'s configuration with <paramref name="image"/>
        /// selected; without an image the folder <paramref name="folder"/> (or the images folder) is
        /// opened.
        /// </summary>
        public void ShowData(IConfig config, ImageReference image, NodeHost folder)
        {
            mConfig = config;
            mImagesHost = config?.Configuration?.ImagesHost;
            SelectedItem = null;
            if (mImagesHost == null)
            {
                labelSelected.Text = "The configuration has no image folder.";
                btnImport.Enabled = btnOK.Enabled = false;
                return;
            }

            treeViewFolders.EnableEditMode();
            treeViewFolders.ShowConfigurationSubNodes(config, mImagesHost);

            NodeHost start = null;
            if (image != null && !string.IsNullOrEmpty(image.ObjectName) && !image.IsInternal)
            {
                start = mImagesHost.GetNode(GetShortPath(image.ObjectName), true);
            }
            start = start ?? folder ?? mImagesHost;

            treeViewFolders.SelectPath(start.Path);
            ShowFolder(IsImage(start) ? start.Parent : start, start);
        }

        /// <summary>
        /// Rebuilds the tree below <paramref name="nh"/> and the thumbnails when it is the folder
        /// shown (after images were added, removed or renamed).
        /// </summary>
        public void RefreshSubNodes(NodeHost nh)
        {
            if (nh == null)
            {
                return;
            }

            treeViewFolders.RefreshSubNodes(nh);
            if (mFolder != null && (nh == mFolder || nh.Path == mFolder.Path))
            {
                ShowFolder(mFolder, null);
            }
        }

        private static string GetShortPath(string objectName)
        {
            return objectName.StartsWith(@"General\Files\Images\") ? objectName.Substring(@"General\Files\Images\".Length) : objectName;
        }

        private static bool IsImage(NodeHost host)
        {
            return host?.NodeObjectType != null && host.NodeObjectType.Contains("ImageFile");
        }

        private string GetRelativePath(NodeHost host)
        {
            string basePath = mImagesHost.Path;
            return host.Path.StartsWith(basePath + "\\") ? host.Path.Substring(basePath.Length + 1) : host.Path;
        }

        private void ShowFolder(NodeHost folder, NodeHost selected)
        {
            mFolder = folder ?? mImagesHost;
            listViewImages.BeginUpdate();
            try
            {
                listViewImages.Items.Clear();
                foreach (Image old in imageListThumbnails.Images)
                {
                    old.Dispose();
                }
                imageListThumbnails.Images.Clear();

                var root = mConfig.Configuration;
                foreach (NodeHost host in mFolder.GetNodes().Where(IsImage))
                {
                    var reference = new ImageReference(GetRelativePath(host));
                    Image thumbnail;
                    if (host.MediaFile != null)
                    {
                        thumbnail = BitmapGet.GetImageFromBytes(host.MediaFile, host.Name, ThumbnailSize);
                    }
                    else
                    {
                        thumbnail = BitmapGet.GetMedia(root, reference, ThumbnailSize);
                    }

                    imageListThumbnails.Images.Add(thumbnail);
                    var item = new ListViewItem(host.Name, imageListThumbnails.Images.Count - 1)
                    {
                        Tag = host
                    };
                    listViewImages.Items.Add(item);
                    if (host == selected)
                    {
                        item.Selected = true;
                        item.EnsureVisible();
                    }
                }
            }
            finally
            {
                listViewImages.EndUpdate();
            }

            UpdateSelection();
        }

        private void UpdateSelection()
        {
            var host = listViewImages.SelectedItems.Count > 0 ? listViewImages.SelectedItems[0].Tag as NodeHost : null;
            if (host == null && IsImage(treeViewFolders.GetSelectedObject()))
            {
                host = treeViewFolders.GetSelectedObject();
            }

            SelectedItem = host != null ? new ImageReference(GetRelativePath(host)) : null;
            labelSelected.Text = SelectedItem != null ? SelectedItem.ObjectName : "No image selected";
            btnOK.Enabled = SelectedItem != null;
        }

        private void treeViewFolders_AfterSelect(object sender, TreeViewEventArgs e)
        {
            var host = treeViewFolders.GetSelectedObject();
            if (host == null)
            {
                return;
            }

            if (IsImage(host))
            {
                // The thumbnails are rebuilt when the folder changed or the tree added or removed
                // images in it.
                bool listed = listViewImages.Items.Cast<ListViewItem>().Any(i => i.Tag == host);
                if (host.Parent != mFolder || !listed || listViewImages.Items.Count != mFolder.GetNodes().Count(IsImage))
                {
                    ShowFolder(host.Parent, host);
                }
                else
                {
                    foreach (ListViewItem item in listViewImages.Items)
                    {
                        item.Selected = item.Tag == host;
                    }
                    UpdateSelection();
                }
            }
            else if (host != mFolder)
            {
                ShowFolder(host, null);
            }
        }

        private void listViewImages_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateSelection();
        }

        private void listViewImages_DoubleClick(object sender, EventArgs e)
        {
            UpdateSelection();
            if (SelectedItem != null)
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        private void btnImport_Click(object sender, EventArgs e)
        {
            var folder = mFolder ?? mImagesHost;
            var imageType = NamespaceBrowser.GetAvailableSubObjects(folder).FirstOrDefault(t => t != null && t.Type.Contains("ImageFile"));
            if (imageType == null)
            {
                MessageBox.Show(this, "Images can not be added to '" + folder.Name + "'.", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            using (var dialog = new OpenFileDialog())
            {
                dialog.Filter = "Image files|*.svg;*.png;*.jpg;*.jpeg;*.gif;*.bmp|All files|*.*";
                dialog.Multiselect = true;
                if (dialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

                NodeHost last = null;
                var errors = new List<string>();
                foreach (var file in dialog.FileNames)
                {
                    string name = ConfigurationValidators.GetUniqueName(folder, Path.GetFileName(file));
                    var node = Reflector.CreateInstance(Reflector.ResolveTypeString(imageType.Type)) as NodeBase;
                    try
                    {
                        var added = node == null ? null : folder.AddSubnode(name, node);
                        if (added == null)
                        {
                            errors.Add(name);
                            continue;
                        }

                        using (var stream = File.OpenRead(file))
                        {
                            added.SetMediaFile(stream);
                        }
                        last = added;
                    }
                    catch (Exception ex)
                    {
                        errors.Add(name + ": " + ex.Message);
                    }
                }

                treeViewFolders.RefreshSubNodes(folder);
                (mConfig.GetConfigNodes() as NodeTreeView)?.RefreshSubNodes(folder);
                ShowFolder(folder, last);
                if (errors.Count > 0)
                {
                    MessageBox.Show(this, "These images could not be added:" + Environment.NewLine + string.Join(Environment.NewLine, errors), Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
        }

        private void btnNone_Click(object sender, EventArgs e)
        {
            SelectedItem = new ImageReference();
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            UpdateSelection();
            if (SelectedItem == null)
            {
                return;
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            SelectedItem = null;
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void ImagesEditor_Load(object sender, EventArgs e)
        {
            AppDataStorage.ApplyFormBounds(this);
        }

        private void ImagesEditor_FormClosing(object sender, FormClosingEventArgs e)
        {
            AppDataStorage.SaveFormBounds(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (Image image in imageListThumbnails.Images)
                {
                    image.Dispose();
                }
                imageListThumbnails.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            splitContainer = new SplitContainer();
            treeViewFolders = new NodeTreeView();
            listViewImages = new ListView();
            imageListThumbnails = new ImageList();
            pnlBottom = new Panel();
            labelSelected = new Label();
            btnImport = new Button();
            btnNone = new Button();
            btnOK = new Button();
            btnCancel = new Button();
            ((System.ComponentModel.ISupportInitialize)splitContainer).BeginInit();
            splitContainer.Panel1.SuspendLayout();
            splitContainer.Panel2.SuspendLayout();
            splitContainer.SuspendLayout();
            pnlBottom.SuspendLayout();
            SuspendLayout();
            // 
            // treeViewFolders
            // 
            treeViewFolders.Dock = DockStyle.Fill;
            treeViewFolders.Name = "treeViewFolders";
            treeViewFolders.TabIndex = 0;
            treeViewFolders.AfterSelect += treeViewFolders_AfterSelect;
            // 
            // imageListThumbnails
            // 
            imageListThumbnails.ColorDepth = ColorDepth.Depth32Bit;
            imageListThumbnails.ImageSize = new Size(ThumbnailSize, ThumbnailSize);
            // 
            // listViewImages
            // 
            listViewImages.Dock = DockStyle.Fill;
            listViewImages.HideSelection = false;
            listViewImages.LargeImageList = imageListThumbnails;
            listViewImages.MultiSelect = false;
            listViewImages.Name = "listViewImages";
            listViewImages.TabIndex = 1;
            listViewImages.View = View.LargeIcon;
            listViewImages.SelectedIndexChanged += listViewImages_SelectedIndexChanged;
            listViewImages.DoubleClick += listViewImages_DoubleClick;
            // 
            // splitContainer
            // 
            splitContainer.Dock = DockStyle.Fill;
            splitContainer.Name = "splitContainer";
            splitContainer.Panel1.Controls.Add(treeViewFolders);
            splitContainer.Panel2.Controls.Add(listViewImages);
            splitContainer.Size = new Size(760, 440);
            splitContainer.SplitterDistance = 250;
            // 
            // labelSelected
            // 
            labelSelected.AutoEllipsis = true;
            labelSelected.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            labelSelected.Location = new Point(0, 18);
            labelSelected.Name = "labelSelected";
            labelSelected.Size = new Size(350, 20);
            // 
            // btnImport
            // 
            btnImport.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnImport.Location = new Point(441, 9);
            btnImport.Name = "btnImport";
            btnImport.Size = new Size(75, 35);
            btnImport.TabIndex = 2;
            btnImport.Text = "Import...";
            btnImport.UseVisualStyleBackColor = true;
            btnImport.Click += btnImport_Click;
            // 
            // btnNone
            // 
            btnNone.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnNone.Location = new Point(522, 9);
            btnNone.Name = "btnNone";
            btnNone.Size = new Size(75, 35);
            btnNone.TabIndex = 3;
            btnNone.Text = "No image";
            btnNone.UseVisualStyleBackColor = true;
            btnNone.Click += btnNone_Click;
            // 
            // btnOK
            // 
            btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnOK.Location = new Point(603, 9);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(75, 35);
            btnOK.TabIndex = 4;
            btnOK.Text = "OK";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += btnOK_Click;
            // 
            // btnCancel
            // 
            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(684, 9);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(75, 35);
            btnCancel.TabIndex = 5;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += btnCancel_Click;
            // 
            // pnlBottom
            // 
            pnlBottom.Controls.Add(labelSelected);
            pnlBottom.Controls.Add(btnImport);
            pnlBottom.Controls.Add(btnNone);
            pnlBottom.Controls.Add(btnOK);
            pnlBottom.Controls.Add(btnCancel);
            pnlBottom.Dock = DockStyle.Bottom;
            pnlBottom.Name = "pnlBottom";
            pnlBottom.Size = new Size(760, 44);
            // 
            // ImagesEditor
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new Size(780, 514);
            Controls.Add(splitContainer);
            Controls.Add(pnlBottom);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ImagesEditor";
            Padding = new Padding(10);
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Images";
            Load += ImagesEditor_Load;
            FormClosing += ImagesEditor_FormClosing;
            splitContainer.Panel1.ResumeLayout(false);
            splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)splitContainer).EndInit();
            splitContainer.ResumeLayout(false);
            pnlBottom.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
