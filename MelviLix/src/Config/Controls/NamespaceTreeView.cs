/*
 * Tree of the node types that can be placed under a building, with control types listed under
 * panel nodes. ShowConfiguration stores the configuration and development flag. It then builds the
 * tree by calling ConstructTreeFromDeviceHolder recursively, starting from the building type. Each
 * node's Tag holds its type info. OnDrawNode uses that info to fetch an icon from the
 * configuration, and the Select methods use it to find a node by type name. Double-clicks are
 * passed on through OnDeviceTreeviewDoubleClicked.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using MelviLix.Config.Helpers;

namespace MelviLix.Config.Controls
{
    public class NamespaceTreeView : TreeView
    {
        /// <summary>
        /// Raised on each node double-click, with the sender and arguments of NodeMouseDoubleClick.
        /// </summary>
        public event EventHandler<TreeNodeMouseClickEventArgs> OnDeviceTreeviewDoubleClicked;

        public bool EnableEdit { get; set; }

        public NamespaceTreeView()
        {
            this.InitializeComponent();
            NodeMouseDoubleClick += DeviceTreeView_DoubleClick;
        }

        private void DeviceTreeView_DoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            OnDeviceTreeviewDoubleClicked?.Invoke(sender, e);
        }

        protected override void OnDrawNode(DrawTreeNodeEventArgs e)
        {
            try
            {
                // Only visible nodes are painted; any exception while drawing is caught and
                // ignored, so painting never throws out of this method.
                if (e.Node.IsVisible)
                {
                    var font = e.Node.NodeFont ?? e.Node.TreeView.Font;
                    var color = e.Node.ForeColor;
                    // A node without its own colour uses the tree's colour.
                    if (color == Color.Empty)
                        color = e.Node.TreeView.ForeColor;

                    var flags1 = TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak;
                    // The selected node gets a highlight background and highlight text; the other
                    // nodes are drawn on the window colour.
                    if (e.Node == e.Node.TreeView.SelectedNode)
                    {
                        color = SystemColors.HighlightText;
                        e.Graphics.FillRectangle(SystemBrushes.Highlight, e.Bounds);
                        TextRenderer.DrawText(e.Graphics, e.Node.Text, font, e.Bounds, color, flags1);
                    }
                    else
                    {
                        e.Graphics.FillRectangle(SystemBrushes.Window, e.Bounds);
                        TextRenderer.DrawText(e.Graphics, e.Node.Text, font, e.Bounds, color, flags1);
                    }

                    try
                    {
                        Image icon = null;
                        var nti = e.Node.Tag as NameSpace.NodeTypeInfo;
                        if (nti != null)
                        {
                            // Icons depend on mConfig, which ShowConfiguration sets; an exception
                            // while fetching or drawing an icon is caught by the inner catch,
                            // leaving the node's text already drawn.
                            icon = mConfig.GetIcon(nti.Assembly, nti.Icon, e.Bounds.Height);
                        }

                        var ti = e.Node.Tag as NameSpace.ControlTypeInfo;
                        if (ti != null)
                        {
                            icon = mConfig.GetIcon(ti.Assembly, ti.Icon, e.Bounds.Height);
                        }

                        // The icon is a square as tall as the row, placed just left of the text
                        // bounds on an area first cleared to the window colour; e.g. bounds at x
                        // 40 with height 18 use x 21 to 38.
                        e.Graphics.FillRectangle(SystemBrushes.Window, e.Bounds.Left - e.Bounds.Height - 1, e.Bounds.Top, e.Bounds.Height, e.Bounds.Height);
                        if (icon != null)
                        {
                            e.Graphics.DrawImage(icon, e.Bounds.Left - e.Bounds.Height - 1, e.Bounds.Top, e.Bounds.Height, e.Bounds.Height);
                        }
                    }
                    catch (Exception)
                    {
                    }

                }
            }
            catch (Exception)
            {
            }
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NamespaceTreeView));
            mImageList1 = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            //
            // mImageList1
            //
            mImageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("mImageList1.ImageStream")));
            mImageList1.TransparentColor = System.Drawing.Color.Transparent;
            mImageList1.Images.SetKeyName(0, "Blank.png");
            //
            // NamespaceTreeView
            //
            this.AllowDrop = true;
            HideSelection = false;
            ImageIndex = 0;
            ImageList = mImageList1;
            ItemHeight = 18;
            LineColor = Color.Black;
            SelectedImageIndex = 0;
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.ImageList mImageList1;
        private System.ComponentModel.IContainer components;
        private bool mInDevelopment;
        private MelviLix.Interfaces.IConfig mConfig;

        public void ShowConfiguration(MelviLix.Interfaces.IConfig nb, bool inDevelopment)
        {
            mInDevelopment = inDevelopment;
            mConfig = nb;
            var sorter = new NamespaceSorter();
            // Sorting through NamespaceSorter is set up before the old nodes are cleared and the
            // tree is rebuilt.
            TreeViewNodeSorter = sorter;
            Sorted = true;
            Nodes.Clear();

            TreeNode node = new TreeNode();
            // The building type is always the root; its node is filled recursively before it is
            // added to the tree.
            ConstructTreeFromDeviceHolder(@"NORSAVANGeneral.Building, NORSAVANGeneral", node);
            Nodes.Add(node);
            Nodes[0].Expand();
            // Owner drawing of text is switched on only after the tree is built, and from then on
            // painting goes through OnDrawNode.
            DrawMode = TreeViewDrawMode.OwnerDrawText;
        }

        /// <summary>
        /// List Objects of the given type
        /// </summary>
        /// <param name="type">Full type name <namespace.namespace.Class></param>
        /// <param name="parentNode">Any existing node to add these nodes too</param>
        public void ConstructTreeFromDeviceHolder(string type, TreeNode parentNode)
        {
            // Tags the node with the type's info and display name. It then adds a child for each
            // available sub-object and recurses into it, so the type hierarchy is built depth
            // first. With mInDevelopment false, sub-objects marked as in development are left out,
            // together with everything below them.
            var parentTypeInfo = MelviLix.Helpers.Namespace.NamespaceBrowser.GetNodeTypeInfo(type);
            parentNode.Tag = parentTypeInfo;
            parentNode.Text = parentTypeInfo.DisplayName;
            var subObjects = MelviLix.Helpers.Namespace.NamespaceBrowser.GetAvailableSubObjectsWithFirstType(type);
            foreach (var subObject in subObjects)
            {
                if (mInDevelopment || !subObject.InDevelopment)
                {
                    var subNode = new TreeNode();
                    parentNode.Nodes.Add(subNode);
                    this.ConstructTreeFromDeviceHolder(subObject.Type, subNode);
                }
            }

            // A type whose name contains PanelNode also gets a leaf for every available control
            // type, with the control's info as Tag and no children.
            if (parentTypeInfo.Type.Contains("PanelNode"))
            {
                foreach (var ctrl in MelviLix.Helpers.Namespace.NamespaceBrowser.Controls)
                {
                    if (mInDevelopment || !ctrl.InDevelopment)
                    {
                        var subNode = new TreeNode()
                        {
                            Tag = ctrl,
                            Text = ctrl.DisplayName
                        };
                        parentNode.Nodes.Add(subNode);
                    }
                }
            }
        }

        /// <summary>
        /// Recursive call to find the Node from the given string and select it
        /// </summary>
        /// <param name="type">Full Type name to read from the tree <namespace.namespace.Class></param>
        public void SelectNodeWithType(string type)
        {
            // The selection is cleared first, so a type that matches no node leaves nothing
            // selected.
            SelectedNode = null;
            foreach (TreeNode node in Nodes)
            {
                // Root Tags are expected to be NodeTypeInfo, as ShowConfiguration builds them;
                // deeper levels are checked by SelectSubNodeWithObject.
                if (((NameSpace.NodeTypeInfo)node.Tag).Type == type)
                {
                    SelectedNode = node;
                    SelectedNode.Expand();
                    return;
                }
                else
                {
                    SelectSubNodeWithObject(node, type);
                }
            }
        }

        /// <summary>
        /// Recursive call to find the Node from the given string and select it
        /// </summary>
        /// <param name="node">First node whos subnodes will be searched for the type</param>
        /// <param name="type">Type name to be searched for in the sub nodes</param>
        public void SelectSubNodeWithObject(TreeNode node, string type)
        {
            foreach (TreeNode subNode in node.Nodes)
            {
                // Node types and control types both match on their Type name; when a node does not
                // match, its children are searched depth first.
                if (subNode.Tag is NameSpace.NodeTypeInfo nti && nti.Type == type)
                {
                    SelectedNode = subNode;
                    SelectedNode.Expand();
                    return;
                }
                else if (subNode.Tag is NameSpace.ControlTypeInfo cti && cti.Type == type)
                {
                    SelectedNode = subNode;
                    SelectedNode.Expand();
                    return;
                }
                else
                {
                    SelectSubNodeWithObject(subNode, type);
                    if (IsMatchSelectedUnder(subNode, type))
                        return;
                }
            }
        }

        private bool IsMatchSelectedUnder(TreeNode node, string type)
        {
            if (SelectedNode == null)
                return false;
            var selectedType = SelectedNode.Tag is NameSpace.NodeTypeInfo nti ? nti.Type : (SelectedNode.Tag as NameSpace.ControlTypeInfo)?.Type;
            if (selectedType != type)
                return false;
            for (var n = SelectedNode.Parent; n != null; n = n.Parent)
                if (n == node)
                    return true;
            return false;
        }
    }
}
