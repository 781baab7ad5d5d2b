/*
 * Shows a hierarchy of NodeHost objects as a WinForms tree and, once edit mode is on, lets the
 * user add, rename, delete, copy, paste, move and drag them through a context menu and its
 * shortcut keys. The tree is built by walking NodeHost.GetNodes recursively, and each TreeNode
 * keeps its NodeHost in Tag. After any change the affected parent's subtree is rebuilt with
 * RefreshSubNodes, and the result is reselected by path with SelectPath. OnAfterSelect recomputes
 * the permission flags for the selected node and enables menu items from them; the action methods
 * then work on SelectedNode. Nodes are painted by OnDrawNode in owner-draw mode with an icon,
 * colour swatch or media thumbnail plus error or notification markers, and an UndoBuffer of
 * selections backs GoBack and GoFwd.
 */
namespace MelviLix.Config.Controls
{
    using System;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using MelviLix.Helpers;
    using MelviLix.Interfaces;
    using MelviLix.Log.Undo;
    using MelviLix.Node.Attributes;
    using MelviLix.Node.Common;
    using MelviLix.NameSpace;
    using MelviLix.Config.Forms;
    using MelviLix.Helpers.Namespace;
    using MelviLix.References.Common;
    using System.Collections.Generic;
    using System.IO;
    using MelviLix.Data;
    using MelviLix.Config.Helpers;

    /// <summary>
    /// Holds two kinds of state: the shown configuration (mConfiguration and Config), set by the
    /// Show* methods and UpdateDevicesStyle, and per-selection permission flags that OnAfterSelect
    /// refreshes and the menu and action methods consult.
    /// </summary>
    public class NodeTreeView : TreeView
    {
        public delegate void NodeDeletedEventHandler(
            object sender);

        /// <summary>
        /// Raised with the tree's own arguments whenever a node is double-clicked; see
        /// DeviceTreeView_DoubleClick.
        /// </summary>
        public event EventHandler<TreeNodeMouseClickEventArgs> OnDeviceTreeviewDoubleClicked;

        public event NodeDeletedEventHandler NodeDeleted;

        /// <summary>
        /// Which task members a node must offer to survive HideUnsupportedNodes. UpdateDevicesStyle
        /// sets it before pruning, and TreeNodeContainsCompatibleType reads it.
        /// </summary>
        private ShowFilter mShowTaskInputProperties;
        /// <summary>
        /// Set by GoBack and GoFwd just before they change the selection, so the next
        /// RefreshNavigation call does not record that move as new history; RefreshNavigation
        /// clears it again.
        /// </summary>
        private bool mNavigating;
        
        /// <summary>
        /// Whether the selected node may be renamed. OnAfterSelect recomputes it, and RenameNode
        /// and OnAfterLabelEdit check it. It is separate from EnableEdit, which switches the whole
        /// control into edit mode.
        /// </summary>
        private bool EditEnabled;
        /// <summary>
        /// Per-selection permissions written by OnAfterSelect. PasteEnabled keeps its previous
        /// value when the clipboard holds no CMTreeNode entry. DeleteEnabled also gates Copy and
        /// Cut in the menu and is checked again inside DeleteNode.
        /// </summary>
        public bool AddEnabled;
        public bool PasteEnabled;
        public bool DeleteEnabled;
        public bool MoveEnabled;
        /// <summary>
        /// Root NodeHost currently shown. ShowConfigurationSubNodes sets it to a sub-host, and
        /// DeleteNode reads its UsersHost for the administrator check.
        /// </summary>
        private NodeHost mConfiguration;
        private ContextMenuStrip toolStripRightClickTree;
        private ToolStripMenuItemSvg toolStripMenuAdd;
        private ToolStripMenuItemSvg toolStripMenuDelete;
        private ToolStripMenuItemSvg toolStripMenuRename;
        private ToolStripSeparator toolStripSeparator6;
        private ToolStripMenuItemSvg toolStripMenuCopy;
        private ToolStripMenuItemSvg toolStripMenuPaste;
        private ToolStripMenuItemSvg toolStripMenuCut;
        private ToolStripMenuItemSvg toolStripMenuMoveTop;
        private ToolStripMenuItemSvg toolStripMenuMoveUp;
        private ToolStripMenuItemSvg toolStripMenuMoveDown;
        private ToolStripMenuItemSvg toolStripMenuMoveBottom;
        private ToolStripSeparator toolStripSeparator1;
        private ImageList imageList1;
        private System.ComponentModel.IContainer components;
        private ToolStripMenuItemSvg toolStripMenuItemEditValues;
        private ToolStripMenuItemSvg toolStripMenuItemEditSettings;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripMenuItemSvg toolStripMenuItemExport;
        private ToolStripMenuItemSvg toolStripMenuItemImport;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripMenuItemSvg toolStripMenuItemUndo;
        private ToolStripMenuItemSvg toolStripMenuItemRedo;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripMenuItemSvg toolStripMenuItemSvgHelp;

        private ToolStripMenuItemSvg toolStripMenuItemFunctions;

        /// <summary>
        /// Turned on by EnableEditMode. It decides whether labels can be edited in
        /// ShowConfiguration and whether OnDrawNode paints error markers.
        /// </summary>
        public bool EnableEdit { get; set; }

        /// <summary>
        /// Either this or NewUpdates makes OnDrawNode put a yellow marker on nodes of the building
        /// type.
        /// </summary>
        public bool LicenseError { get; set; }

        public bool NewUpdates { get; set; }

        /// <summary>
        /// Application-side services used for copies, usage lookups, thumbnails and the dialogs
        /// opened from the menu. Every Show* method and UpdateDevicesStyle sets it, so one of them
        /// must run before the menu actions that use it.
        /// </summary>
        private IConfig Config { get; set; }

        /// <summary>
        /// History of selection changes, recorded by RefreshNavigation and replayed by GoBack and
        /// GoFwd.
        /// </summary>
        private UndoBuffer mNavigation;

        /// <summary>
        /// Win32 SendMessage, used by DragScroll to send scroll messages to this control's own
        /// window handle.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern int SendMessage(IntPtr hWnd, int wMsg, int wParam, int lParam);

        /// <summary>
        /// Builds the context menu and image list first, then forwards double clicks and starts an
        /// empty navigation history. The context menu and the editing handlers stay detached until
        /// EnableEditMode is called.
        /// </summary>
        public NodeTreeView()
        {
            this.InitializeComponent();
            this.NodeMouseDoubleClick += this.DeviceTreeView_DoubleClick;
            this.mNavigation = new UndoBuffer();
        }

        private void DeviceTreeView_DoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            OnDeviceTreeviewDoubleClicked?.Invoke(sender, e);
        }

        /// <summary>
        /// Scrolls the tree one step while a drag hovers near its top or bottom edge, sending at
        /// most one message per DragOver event. The pointer is converted to client coordinates. For
        /// example, with Height 300 a client Y of 285 gives 305 &gt; 300 and scrolls down. The
        /// upper test compares against Top plus 20, where Top is the control's offset inside its
        /// parent, so with Top 0 any Y below 20 scrolls up.
        /// </summary>
        private void DragScroll(object sender, DragEventArgs e)
        {
            System.Drawing.Point MousePosition = PointToClient(Cursor.Position);
            if (MousePosition.Y + 20 > Height)
            {
                //if within the viewable 20 px of the bottom, scroll down
                SendMessage(Handle, 277, 1, 0);
            }
            else if (MousePosition.Y < (Top + 20))
            {
                // if in the first 20px of the tree, scroll up
                SendMessage(Handle, 277, 0, 0);
            }
        }

        /// <summary>
        /// Paints each visible node itself. It draws the text word-wrapped and vertically centred,
        /// highlighted when selected. Next it fills a square of side Bounds.Height just left of the
        /// text with a swatch, media image or type icon, and finally adds overlay markers. With
        /// Bounds.Left 40 and Height 18, that square spans x 21 to 38. Any exception while painting
        /// is caught and dropped, which leaves that node partly drawn.
        /// </summary>
        protected override void OnDrawNode(DrawTreeNodeEventArgs e)
        {
            try
            {
                if (e.Node.IsVisible)
                {
                    // The node's font and colour fall back to the tree's own when the node has
                    // none set.
                    Font nodeFont = e.Node.NodeFont;
                    if (nodeFont == null)
                    {
                        nodeFont = e.Node.TreeView.Font;
                    }
                    Color foreColor = e.Node.ForeColor;
                    if (foreColor == Color.Empty)
                    {
                        foreColor = e.Node.TreeView.ForeColor;
                    }
                    TextFormatFlags flags = TextFormatFlags.WordBreak | TextFormatFlags.VerticalCenter;
                    string nodeText = e.Node.Text;
                    if (e.Node == e.Node.TreeView.SelectedNode)
                    {
                        foreColor = SystemColors.HighlightText;
                        e.Graphics.FillRectangle(SystemBrushes.Highlight, e.Bounds);
                        TextRenderer.DrawText(e.Graphics, nodeText, nodeFont, e.Bounds, foreColor, flags);
                    }
                    else
                    {
                        e.Graphics.FillRectangle(SystemBrushes.Window, e.Bounds);
                        TextRenderer.DrawText(e.Graphics, nodeText, nodeFont, e.Bounds, foreColor, flags);
                    }

                    // Blanks the icon slot before this node's own image is drawn into it, so
                    // nothing painted there earlier shows through.
                    e.Graphics.FillRectangle(SystemBrushes.Window, e.Bounds.Left - e.Bounds.Height - 1, e.Bounds.Top, e.Bounds.Height, e.Bounds.Height);
                    // The cast throws for a Tag that is not a NodeHost; the catch below then ends
                    // painting for that node.
                    NodeHost holder = (NodeHost)e.Node.Tag;
                    if (holder != null)
                    {
                        // Nodes of the system-colour template type show a filled swatch of their
                        // colour instead of an icon.
                        if (holder.NodeObjectType == "NORSAVANGeneral.Template.SystemColor, NORSAVANGeneral")
                        {
                            // Get color
                            MelviLix.Drawing.Color systemColor = holder.GetColor();
                            if (systemColor != null)
                            {
                                Color c = systemColor.ToWindowsColor();
                                e.Graphics.FillRectangle(new SolidBrush(c), e.Bounds.Left - e.Bounds.Height - 1, e.Bounds.Top, e.Bounds.Height, e.Bounds.Height);
                            }
                        }
                        else if (holder.MediaFile != null)
                        {
                            // Nodes with a media file show a thumbnail obtained from Config, sized
                            // to the row height.
                            Image image = this.Config.GetImageFromArray(holder.MediaFile, holder.Name, e.Bounds.Height);
                            e.Graphics.DrawImage(image, e.Bounds.Left - e.Bounds.Height - 1, e.Bounds.Top, e.Bounds.Height, e.Bounds.Height);
                        }
                        else
                        {
                            Image icon = holder.GetIcon(e.Bounds.Height);
                            if (icon != null)
                            {
                                e.Graphics.DrawImage(icon, e.Bounds.Left - e.Bounds.Height - 1, e.Bounds.Top, e.Bounds.Height, e.Bounds.Height);
                            }
                        }
                        // The yellow marker is drawn before the red error marker at the same
                        // rectangle, so when both apply the red one ends up on top.
                        if (LicenseError || NewUpdates)
                        {
                            if (holder.NodeObjectType == "NORSAVANGeneral.Building, NORSAVANGeneral")
                            {
                                this.DrawNotificationCircle(e);
                            }
                        }
                        if (this.EnableEdit)
                        {
                            // A marker is drawn when GetErrorNotificationCount is above zero and
                            // the node is either collapsed or has entries of its own in
                            // ReferencesInError. An expanded node with an empty ReferencesInError
                            // gets no marker, even when the count is positive.
                            if (holder.GetErrorNotificationCount() > 0)
                            {
                                if (!e.Node.IsExpanded || holder.ReferencesInError.Count > 0)
                                {
                                    // With a row height of 18, the marker is a 12x12 circle at x =
                                    // Left - 21, y = Top + 6, overlapping the icon slot. The text
                                    // rectangle is then shifted 2 px right before the '!' is
                                    // centred in it.
                                    Rectangle markerPosition = new Rectangle(e.Bounds.Left - e.Bounds.Height - 3, e.Bounds.Top + 6, e.Bounds.Height - 6, e.Bounds.Height - 6);
                                    // Draw fill for error symbol
                                    e.Graphics.FillEllipse(new SolidBrush(Color.Red), markerPosition);

                                    TextFormatFlags errorMarkerFlags = TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter;
                                    StringFormat format = new StringFormat();

                                    format.Alignment = StringAlignment.Center;
                                    markerPosition.X = markerPosition.Left + 2;

                                    TextRenderer.DrawText(e.Graphics, "!", new Font("Arial", 8), markerPosition, Color.White, errorMarkerFlags);
                                }
                            }

                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public bool Local { get; set; }

        /// <summary>
        /// Draws a yellow circle with a black '!' at the same rectangle and offsets as the red
        /// error marker in OnDrawNode.
        /// </summary>
        private void DrawNotificationCircle(DrawTreeNodeEventArgs e)
        {
            Rectangle markerPosition = new Rectangle(e.Bounds.Left - e.Bounds.Height - 3, e.Bounds.Top + 6, e.Bounds.Height - 6, e.Bounds.Height - 6);
            // Draw fill for warning symbol
            e.Graphics.FillEllipse(new SolidBrush(Color.Yellow), markerPosition);

            TextFormatFlags errorMarkerFlags = TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter;
            StringFormat format = new StringFormat();

            format.Alignment = StringAlignment.Center;
            markerPosition.X = markerPosition.Left + 2;

            TextRenderer.DrawText(e.Graphics, "!", new Font("Arial", 8), markerPosition, Color.Black, errorMarkerFlags);
        }

        /// <summary>
        /// Creates the context menu with its items, shortcut keys and click handlers, and
        /// configures the tree itself. Only EnableEditMode attaches the menu to the control, so in
        /// view-only mode neither the menu nor its shortcuts (see ProcessCmdKey) are active. Every
        /// node uses index 0 of imageList1, which keeps an image slot left of each label for
        /// OnDrawNode to paint over. ItemHeight 18 sets the row height that sizes those icons.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NodeTreeView));
            this.toolStripRightClickTree = new System.Windows.Forms.ContextMenuStrip();
            this.toolStripMenuAdd = new MelviLix.Config.Controls.ToolStripMenuItemSvg();
            this.toolStripMenuDelete = new MelviLix.Config.Controls.ToolStripMenuItemSvg();
            this.toolStripMenuRename = new MelviLix.Config.Controls.ToolStripMenuItemSvg();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuCopy = new MelviLix.Config.Controls.ToolStripMenuItemSvg();
            this.toolStripMenuPaste = new MelviLix.Config.Controls.ToolStripMenuItemSvg();
            this.toolStripMenuCut = new MelviLix.Config.Controls.ToolStripMenuItemSvg();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuMoveTop = new MelviLix.Config.Controls.ToolStripMenuItemSvg();
            this.toolStripMenuMoveUp = new MelviLix.Config.Controls.ToolStripMenuItemSvg();
            this.toolStripMenuMoveDown = new MelviLix.Config.Controls.ToolStripMenuItemSvg();
            this.toolStripMenuMoveBottom = new MelviLix.Config.Controls.ToolStripMenuItemSvg();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItemUndo = new MelviLix.Config.Controls.ToolStripMenuItemSvg();
            this.toolStripMenuItemRedo = new MelviLix.Config.Controls.ToolStripMenuItemSvg();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItemExport = new MelviLix.Config.Controls.ToolStripMenuItemSvg();
            this.toolStripMenuItemImport = new MelviLix.Config.Controls.ToolStripMenuItemSvg();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItemEditValues = new MelviLix.Config.Controls.ToolStripMenuItemSvg();
            this.toolStripMenuItemEditSettings = new MelviLix.Config.Controls.ToolStripMenuItemSvg();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItemSvgHelp = new MelviLix.Config.Controls.ToolStripMenuItemSvg();
            this.imageList1 = new System.Windows.Forms.ImageList();
            this.toolStripMenuItemFunctions = new MelviLix.Config.Controls.ToolStripMenuItemSvg();
            this.toolStripRightClickTree.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripRightClickTree
            // 
            this.toolStripRightClickTree.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.toolStripRightClickTree.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuAdd,
            this.toolStripMenuDelete,
            this.toolStripMenuRename,
            this.toolStripSeparator1,
            this.toolStripMenuCopy,
            this.toolStripMenuPaste,
            this.toolStripMenuCut,
            this.toolStripSeparator6,
            this.toolStripMenuMoveTop,
            this.toolStripMenuMoveUp,
            this.toolStripMenuMoveDown,
            this.toolStripMenuMoveBottom,
            this.toolStripSeparator4,
            this.toolStripMenuItemUndo,
            this.toolStripMenuItemRedo,
            this.toolStripSeparator2,
            this.toolStripMenuItemExport,
            this.toolStripMenuItemImport,
            this.toolStripSeparator3,
            this.toolStripMenuItemEditValues,
            this.toolStripMenuItemEditSettings,
            this.toolStripMenuItemFunctions,
            this.toolStripSeparator5,
            this.toolStripMenuItemSvgHelp});
            this.toolStripRightClickTree.Name = "contextMenuStrip1";
            this.toolStripRightClickTree.Size = new System.Drawing.Size(268, 580);
            this.toolStripRightClickTree.Text = "Cut";
            // 
            // toolStripMenuAdd
            // 
            this.toolStripMenuAdd.ImageSvg = "Add";
            this.toolStripMenuAdd.Name = "toolStripMenuAdd";
            this.toolStripMenuAdd.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.A)));
            this.toolStripMenuAdd.Size = new System.Drawing.Size(267, 30);
            this.toolStripMenuAdd.Text = "Add";
            this.toolStripMenuAdd.Click += new System.EventHandler(this.toolStripButtonAddDevice_Click);
            // 
            // toolStripMenuDelete
            // 
            this.toolStripMenuDelete.ImageSvg = "Delete";
            this.toolStripMenuDelete.Name = "toolStripMenuDelete";
            this.toolStripMenuDelete.ShortcutKeys = System.Windows.Forms.Keys.Delete;
            this.toolStripMenuDelete.Size = new System.Drawing.Size(267, 30);
            this.toolStripMenuDelete.Text = "Delete";
            this.toolStripMenuDelete.Click += new System.EventHandler(this.toolStripButtonDeleteDevice_Click);
            // 
            // toolStripMenuRename
            // 
            this.toolStripMenuRename.ImageSvg = "Edit";
            this.toolStripMenuRename.Name = "toolStripMenuRename";
            this.toolStripMenuRename.ShortcutKeys = System.Windows.Forms.Keys.F2;
            this.toolStripMenuRename.Size = new System.Drawing.Size(267, 30);
            this.toolStripMenuRename.Text = "Rename";
            this.toolStripMenuRename.Click += new System.EventHandler(this.toolStripButtonRenameDevice_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(264, 6);
            // 
            // toolStripMenuCopy
            // 
            this.toolStripMenuCopy.ImageSvg = "Copy";
            this.toolStripMenuCopy.Name = "toolStripMenuCopy";
            this.toolStripMenuCopy.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C)));
            this.toolStripMenuCopy.Size = new System.Drawing.Size(267, 30);
            this.toolStripMenuCopy.Text = "Copy";
            this.toolStripMenuCopy.Click += new System.EventHandler(this.toolStripButtonCopyDevice_Click);
            // 
            // toolStripMenuPaste
            // 
            this.toolStripMenuPaste.ImageSvg = "Paste";
            this.toolStripMenuPaste.Name = "toolStripMenuPaste";
            this.toolStripMenuPaste.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.V)));
            this.toolStripMenuPaste.Size = new System.Drawing.Size(267, 30);
            this.toolStripMenuPaste.Text = "Paste";
            this.toolStripMenuPaste.Click += new System.EventHandler(this.toolStripButtonPasteDevice_Click);
            // 
            // toolStripMenuCut
            // 
            this.toolStripMenuCut.ImageSvg = "Cut";
            this.toolStripMenuCut.Name = "toolStripMenuCut";
            this.toolStripMenuCut.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.X)));
            this.toolStripMenuCut.Size = new System.Drawing.Size(267, 30);
            this.toolStripMenuCut.Text = "Cut";
            this.toolStripMenuCut.Click += new System.EventHandler(this.toolStripButtonCutDevice_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(264, 6);
            // 
            // toolStripMenuMoveTop
            // 
            this.toolStripMenuMoveTop.ImageSvg = "Top";
            this.toolStripMenuMoveTop.Name = "toolStripMenuMoveTop";
            this.toolStripMenuMoveTop.ShortcutKeys = ((System.Windows.Forms.Keys)(((((System.Windows.Forms.Keys.RButton | System.Windows.Forms.Keys.MButton) 
            | System.Windows.Forms.Keys.Space) 
            | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.Control)));
            this.toolStripMenuMoveTop.Size = new System.Drawing.Size(267, 30);
            this.toolStripMenuMoveTop.Text = "Move To Top";
            this.toolStripMenuMoveTop.Click += new System.EventHandler(this.toolStripMenuMoveTop_Click);
            // 
            // toolStripMenuMoveUp
            // 
            this.toolStripMenuMoveUp.ImageSvg = "Up";
            this.toolStripMenuMoveUp.Name = "toolStripMenuMoveUp";
            this.toolStripMenuMoveUp.ShortcutKeys = ((System.Windows.Forms.Keys)((((System.Windows.Forms.Keys.RButton | System.Windows.Forms.Keys.MButton) 
            | System.Windows.Forms.Keys.Space) 
            | System.Windows.Forms.Keys.Control)));
            this.toolStripMenuMoveUp.Size = new System.Drawing.Size(267, 30);
            this.toolStripMenuMoveUp.Text = "Move Up";
            this.toolStripMenuMoveUp.Click += new System.EventHandler(this.toolStripMenuMoveUp_Click);
            // 
            // toolStripMenuMoveDown
            // 
            this.toolStripMenuMoveDown.ImageSvg = "Down";
            this.toolStripMenuMoveDown.Name = "toolStripMenuMoveDown";
            this.toolStripMenuMoveDown.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Space) 
            | System.Windows.Forms.Keys.Back)));
            this.toolStripMenuMoveDown.Size = new System.Drawing.Size(267, 30);
            this.toolStripMenuMoveDown.Text = "Move Down";
            this.toolStripMenuMoveDown.Click += new System.EventHandler(this.toolStripMenuMoveDown_Click);
            // 
            // toolStripMenuMoveBottom
            // 
            this.toolStripMenuMoveBottom.ImageSvg = "Bottom";
            this.toolStripMenuMoveBottom.Name = "toolStripMenuMoveBottom";
            this.toolStripMenuMoveBottom.ShortcutKeys = ((System.Windows.Forms.Keys)((((System.Windows.Forms.Keys.Space | System.Windows.Forms.Keys.Control) 
            | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.Back)));
            this.toolStripMenuMoveBottom.Size = new System.Drawing.Size(267, 30);
            this.toolStripMenuMoveBottom.Text = "Move To Bottom";
            this.toolStripMenuMoveBottom.Click += new System.EventHandler(this.toolStripMenuMoveBottom_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(264, 6);
            // 
            // toolStripMenuItemUndo
            // 
            this.toolStripMenuItemUndo.ImageSvg = "Undo";
            this.toolStripMenuItemUndo.Name = "toolStripMenuItemUndo";
            this.toolStripMenuItemUndo.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Z)));
            this.toolStripMenuItemUndo.Size = new System.Drawing.Size(267, 30);
            this.toolStripMenuItemUndo.Text = "Undo";
            this.toolStripMenuItemUndo.Click += new System.EventHandler(this.toolStripButtonUndo_Click);
            // 
            // toolStripMenuItemRedo
            // 
            this.toolStripMenuItemRedo.ImageSvg = "Redo";
            this.toolStripMenuItemRedo.Name = "toolStripMenuItemRedo";
            this.toolStripMenuItemRedo.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Y)));
            this.toolStripMenuItemRedo.Size = new System.Drawing.Size(267, 30);
            this.toolStripMenuItemRedo.Text = "Redo";
            this.toolStripMenuItemRedo.Click += new System.EventHandler(this.toolStripButtonRedo_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(264, 6);
            // 
            // toolStripMenuItemExport
            // 
            this.toolStripMenuItemExport.ImageSvg = "Export";
            this.toolStripMenuItemExport.Name = "toolStripMenuItemExport";
            this.toolStripMenuItemExport.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.E)));
            this.toolStripMenuItemExport.Size = new System.Drawing.Size(267, 30);
            this.toolStripMenuItemExport.Text = "Export";
            this.toolStripMenuItemExport.Click += new System.EventHandler(this.toolStripMenuItemExport_Click);
            // 
            // toolStripMenuItemImport
            // 
            this.toolStripMenuItemImport.ImageSvg = "Import";
            this.toolStripMenuItemImport.Name = "toolStripMenuItemImport";
            this.toolStripMenuItemImport.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.I)));
            this.toolStripMenuItemImport.Size = new System.Drawing.Size(267, 30);
            this.toolStripMenuItemImport.Text = "Import";
            this.toolStripMenuItemImport.Click += new System.EventHandler(this.toolStripMenuItemImport_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(264, 6);
            // 
            // toolStripMenuItemEditValues
            // 
            this.toolStripMenuItemEditValues.ImageSvg = "More";
            this.toolStripMenuItemEditValues.Name = "toolStripMenuItemEditValues";
            this.toolStripMenuItemEditValues.ShortcutKeys = System.Windows.Forms.Keys.F3;
            this.toolStripMenuItemEditValues.Size = new System.Drawing.Size(267, 30);
            this.toolStripMenuItemEditValues.Text = "Values";
            this.toolStripMenuItemEditValues.Click += new System.EventHandler(this.toolStripButtonEditValues_Click);
            // 
            // toolStripMenuItemEditSettings
            // 
            this.toolStripMenuItemEditSettings.ImageSvg = "ListButtons";
            this.toolStripMenuItemEditSettings.Name = "toolStripMenuItemEditSettings";
            this.toolStripMenuItemEditSettings.ShortcutKeys = System.Windows.Forms.Keys.F4;
            this.toolStripMenuItemEditSettings.Size = new System.Drawing.Size(267, 30);
            this.toolStripMenuItemEditSettings.Text = "Settings";
            this.toolStripMenuItemEditSettings.Click += new System.EventHandler(this.toolStripMenuItemEditSettings_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(264, 6);
            // 
            // toolStripMenuItemSvgHelp
            // 
            this.toolStripMenuItemSvgHelp.ImageSvg = "Info";
            this.toolStripMenuItemSvgHelp.Name = "toolStripMenuItemSvgHelp";
            this.toolStripMenuItemSvgHelp.ShortcutKeys = System.Windows.Forms.Keys.F1;
            this.toolStripMenuItemSvgHelp.Size = new System.Drawing.Size(267, 30);
            this.toolStripMenuItemSvgHelp.Text = "Help";
            this.toolStripMenuItemSvgHelp.Click += new System.EventHandler(this.toolStripButtonHelp_Click);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "Blank.png");
            // 
            // toolStripMenuItemFunctions
            // 
            this.toolStripMenuItemFunctions.ImageSvg = "Function";
            this.toolStripMenuItemFunctions.Name = "toolStripMenuItemFunctions";
            this.toolStripMenuItemFunctions.ShortcutKeys = System.Windows.Forms.Keys.F5;
            this.toolStripMenuItemFunctions.Size = new System.Drawing.Size(267, 30);
            this.toolStripMenuItemFunctions.Text = "Functions";
            this.toolStripMenuItemFunctions.Click += new System.EventHandler(this.toolStripMenuItemFunctions_Click);
            // 
            // NodeTreeView
            // 
            this.AllowDrop = true;
            this.HideSelection = false;
            this.ImageIndex = 0;
            this.ImageList = this.imageList1;
            this.ItemHeight = 18;
            this.LineColor = System.Drawing.Color.Black;
            this.SelectedImageIndex = 0;
            this.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.OnAfterSelect);
            this.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeViewDevices_NodeMouseClick);
            this.toolStripRightClickTree.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Switches the control into editing: it sets EnableEdit, attaches the context menu and
        /// subscribes the label-edit and drag-and-drop handlers. It must run before
        /// ShowConfiguration, which copies EnableEdit into LabelEdit. Each call subscribes the
        /// handlers again, so after a second call every drag or edit event runs its handler twice.
        /// </summary>
        public void EnableEditMode()
        {
            this.EnableEdit = true;
            this.ContextMenuStrip = this.toolStripRightClickTree;
            this.AfterLabelEdit += new NodeLabelEditEventHandler(this.OnAfterLabelEdit);
            this.ItemDrag += new ItemDragEventHandler(this.OnItemDrag);
            this.DragDrop += new DragEventHandler(this.OnDragDrop);
            this.DragEnter += new DragEventHandler(this.OnDragEnter);
            this.DragOver += new DragEventHandler(this.OnDragOver);
        }

        /// <summary>
        /// Replaces the whole tree with one built from configuration, expands the root and switches
        /// to owner-drawn text. If configuration is null the tree stays empty, the Nodes[0] access
        /// throws, and because of the catch DrawMode stays unchanged.
        /// </summary>
        public void ShowConfiguration(IConfig config, NodeHost configuration)
        {
            try
            {
                this.mConfiguration = configuration;
                this.Config = config;

                this.LabelEdit = this.EnableEdit;
                Nodes.Clear();
                if (this.mConfiguration != null)
                {
                    this.ConstructTreeFromDeviceHolder(mConfiguration, null);
                }

                Nodes[0].Expand();
                DrawMode = TreeViewDrawMode.OwnerDrawText;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Shows the same tree as the view returned by config.GetConfigNodes, which must be a
        /// NodeTreeView. It clones each of that view's top-level nodes with their subtrees rather
        /// than rebuilding from NodeHost objects. Sorted is switched off so the clones keep the
        /// source order.
        /// </summary>
        public void ShowConfigurationClone(IConfig config)
        {
            this.mConfiguration = config.Configuration;
            this.Config = config;

            Sorted = false;
            Nodes.Clear();
            foreach (TreeNode tn in ((NodeTreeView)config.GetConfigNodes()).Nodes)
            {
                this.Nodes.Add((TreeNode)tn.Clone());
            }
            DrawMode = TreeViewDrawMode.OwnerDrawText;
        }

        /// <summary>
        /// Shows a filtered clone of the configuration tree. Nodes are cloned as in
        /// ShowConfigurationClone and pruned by HideUnsupportedNodes using showTaskInputProperties
        /// and compatibleTypes, and then the node named by pRef is selected.
        /// mShowTaskInputProperties is stored before pruning because TreeNodeContainsCompatibleType
        /// reads it.
        /// </summary>
        public void UpdateDevicesStyle(IConfig config, NodeHost host, ReferenceBase pRef, ShowFilter showTaskInputProperties, List<string> compatibleTypes)
        {
            this.mConfiguration = config.Configuration;
            this.Config = config;

            this.mShowTaskInputProperties = showTaskInputProperties;
            Sorted = false;
            this.Nodes.Clear();
            foreach (TreeNode tn in ((NodeTreeView)config.GetConfigNodes()).Nodes)
            {
                this.Nodes.Add((TreeNode)tn.Clone());
            }

            if (this.Nodes.Count > 0)
            {
                this.HideUnsupportedNodes(this.Nodes[0], compatibleTypes);
            }
            DrawMode = TreeViewDrawMode.OwnerDrawText;
            this.SelectPath(pRef);
        }

        /// <summary>
        /// Prunes bottom-up. Children are visited first and in reverse index order, so removing one
        /// does not shift the indexes still to be visited. A node is removed only when, after its
        /// children were pruned, it has none left and offers nothing that matches the filter. For
        /// example, a folder whose two children are both removed becomes a leaf and is then removed
        /// itself unless its own type matches. A matching descendant keeps every ancestor on its
        /// path.
        /// </summary>
        private void HideUnsupportedNodes(TreeNode treeNode, List<string> compatibleTypes)
        {
            for (int i = treeNode.Nodes.Count - 1; i >= 0; --i)
            {
                TreeNode childTreeNode = treeNode.Nodes[i];
                this.HideUnsupportedNodes(childTreeNode, compatibleTypes);
            }

            if (TreeNodeContainsCompatibleType((NodeHost)treeNode.Tag, compatibleTypes) == false && treeNode.Nodes.Count == 0)
            {
                treeNode.Remove();
            }
        }

        /// <summary>
        /// Removes every node whose FullPath ends in the segment Control, Button or Icon, together
        /// with its whole subtree. For example A\Control is removed and A\MyControl is kept.
        /// FullPath joins texts with the tree's PathSeparator, so the tests rely on the default
        /// backslash. Children are handled first and in reverse order, for the same reason as in
        /// HideUnsupportedNodes.
        /// </summary>
        public void HideControlStyles(TreeNode treeNode)
        {
            for (int i = treeNode.Nodes.Count - 1; i >= 0; --i)
            {
                TreeNode childTreeNode = treeNode.Nodes[i];
                this.HideControlStyles(childTreeNode);
            }

            if (treeNode.FullPath.EndsWith("\\Control") || treeNode.FullPath.EndsWith("\\Button") || treeNode.FullPath.EndsWith("\\Icon"))
            {
                treeNode.Remove();
            }
        }

        /// <summary>
        /// Uses the same bottom-up pruning as HideUnsupportedNodes, but a leaf survives only when
        /// its NodeObjectType string appears exactly in compatibleTypes. Each Tag must be a
        /// NodeHost, or the cast throws.
        /// </summary>
        public void HideUnsupportedTypes(TreeNode treeNode, List<string> compatibleTypes)
        {
            for (int i = treeNode.Nodes.Count - 1; i >= 0; --i)
            {
                TreeNode childTreeNode = treeNode.Nodes[i];
                this.HideUnsupportedTypes(childTreeNode, compatibleTypes);
            }

            if (compatibleTypes.Contains(((NodeHost)treeNode.Tag).NodeObjectType) == false && treeNode.Nodes.Count == 0)
            {
                treeNode.Remove();
            }
        }

        /// <summary>
        /// Selects the node named by a backslash-separated ObjectName. Segments are matched against
        /// node texts starting with the children of the first root, so the root's own name is not
        /// part of the path. If the path runs out of matches, the deepest matched node is selected.
        /// A null ObjectName or an empty tree leaves the selection alone.
        /// </summary>
        public void SelectPath(ReferenceBase path)
        {
            if (path.ObjectName != null && Nodes.Count > 0)
            {
                SelectedNode = FindNextNode(Nodes[0], path.ObjectName.Split('\\'), 0);
            }
        }

        /// <summary>
        /// Walks one level per call. The first child whose Text equals pathStrings[level] is either
        /// the answer (at the last segment) or the start of the next level. When no child matches,
        /// dhMain itself is returned; with the segments General, Files, Missing it returns the
        /// Files node.
        /// </summary>
        private TreeNode FindNextNode(TreeNode dhMain, String[] pathStrings, int level)
        {
            foreach (TreeNode dh in dhMain.Nodes)
            {
                if (dh.Text == pathStrings[level])
                {
                    if (level == pathStrings.Length - 1 && dh.Text == pathStrings[level])
                    {
                        SelectedNode = dh;
                        return dh;
                    }
                    level++;
                    return this.FindNextNode(dh, pathStrings, level);
                }
            }
            return dhMain;
        }

        /// <summary>
        /// Fills baseNode, or a new top-level node when baseNode is null, from dh and recreates its
        /// children recursively from dh.GetNodes, with no depth limit. Each child is created with
        /// its text and tag and then passed back in. There those values are set again and its empty
        /// child list is cleared before its own children are added.
        /// </summary>
        public void TreeNodeFromDeviceHolder(NodeHost dh, TreeNode baseNode)
        {
            if (baseNode == null)
            {
                baseNode = new TreeNode();
                this.Nodes.Add(baseNode);
            }
            baseNode.ImageIndex = 0;
            baseNode.Text = dh.Name;
            baseNode.Tag = dh;
            baseNode.Nodes.Clear();
            foreach (NodeHost dhSub in dh.GetNodes())
            {
                TreeNode tnSub = new TreeNode
                {
                    ImageIndex = 0,
                    Text = dhSub.Name,
                    Tag = dhSub
                };
                baseNode.Nodes.Add(tnSub);
                this.TreeNodeFromDeviceHolder(dhSub, tnSub);
            }
        }

        /// <summary>
        /// Decides whether a node's type offers task members of the kind chosen by
        /// mShowTaskInputProperties: functions; readable, writable or readable-and-writable
        /// properties; or, for FunctionsAndWritableProperties, either writable properties or
        /// functions. The property lists are filtered by compatibleTypes and the function list is
        /// not. All four lists are fetched before the filter is checked, and any other filter value
        /// gives false.
        /// </summary>
        public bool TreeNodeContainsCompatibleType(NodeHost nodeHost, List<string> compatibleTypes)
        {
            NodeTypeInfo nodeTypeData = NamespaceBrowser.GetNodeTypeInfo(nodeHost.NodeObjectType);
            List<NodeFunctionInfo> taskFunctions = nodeTypeData.GetTaskFunctions();
            List<NodeValueInfo> taskReadableProperties = nodeTypeData.GetTaskReadableProperties(compatibleTypes);
            List<NodeValueInfo> taskWritableProperties = nodeTypeData.GetTaskWritableProperties(compatibleTypes);
            List<NodeValueInfo> taskReadableAndWritableProperties = nodeTypeData.GetTaskReadableAndWritableProperties(compatibleTypes);
            if (mShowTaskInputProperties == ShowFilter.Functions)
            {
                if (taskFunctions.Count > 0)
                {
                    return true;
                }
            }
            else if (this.mShowTaskInputProperties == ShowFilter.ReadableProperties)
            {
                if (taskReadableProperties.Count > 0)
                {
                    return true;
                }
            }
            else if (this.mShowTaskInputProperties == ShowFilter.WritableProperties)
            {
                if (taskWritableProperties.Count > 0)
                {
                    return true;
                }
            }
            else if (this.mShowTaskInputProperties == ShowFilter.ReadableAndWritableProperties)
            {
                if (taskReadableAndWritableProperties.Count > 0)
                {
                    return true;
                }
            }
            else if (this.mShowTaskInputProperties == ShowFilter.FunctionsAndWritableProperties)
            {
                if (taskWritableProperties.Count > 0)
                {
                    return true;
                }
                if (taskFunctions.Count > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Works like ShowConfiguration but is rooted at subHost, which becomes mConfiguration.
        /// There is no try here, so a null subHost leaves Nodes empty and the Nodes[0] exception
        /// reaches the caller.
        /// </summary>
        public void ShowConfigurationSubNodes(IConfig config, NodeHost subHost)
        {
            this.mConfiguration = subHost;
            this.Config = config;

            Nodes.Clear();
            if (this.mConfiguration != null)
            {
                this.ConstructTreeFromDeviceHolder(this.mConfiguration, null);
            }

            Nodes[0].Expand();
            DrawMode = TreeViewDrawMode.OwnerDrawText;
        }

        /// <summary>
        /// Builds the subtree for dh in one of three ways. With no baseNode, a new root is filled
        /// first and only then added to Nodes. With a baseNode that has a parent, that node is
        /// removed and a freshly filled replacement is appended to the old parent, so it ends up as
        /// the parent's last child. Otherwise baseNode is filled in place, and new children are
        /// appended to any it already has.
        /// </summary>
        public void ConstructTreeFromDeviceHolder(NodeHost dh, TreeNode baseNode)
        {
            if (baseNode == null)
            {
                baseNode = new TreeNode();
                baseNode.ImageIndex = 0;
                this.ConstructTreeFromDeviceHolderLoop(dh, baseNode);
                this.Nodes.Add(baseNode);
            }
            else
            {
                if (baseNode != null && baseNode.Parent != null)
                {
                    var oldParent = baseNode.Parent;
                    baseNode.Parent.Nodes.Remove(baseNode);

                    baseNode = new TreeNode();
                    baseNode.ImageIndex = 0;
                    this.ConstructTreeFromDeviceHolderLoop(dh, baseNode);

                    oldParent.Nodes.Add(baseNode);
                }
                else
                {
                    this.ConstructTreeFromDeviceHolderLoop(dh, baseNode);
                }
            }
        }

        /// <summary>
        /// Sets the text and Tag from dh and recurses through dh.GetNodes, stopping at MaxDepth
        /// when that is positive. Level counts the node's parents, so depth is measured from
        /// wherever baseNode currently sits. RefreshSubNodes passes an attached node and so gets
        /// its real depth, while a detached replacement from ConstructTreeFromDeviceHolder starts
        /// at level 0. With MaxDepth 2 and an attached root, grandchildren are created but get no
        /// children.
        /// </summary>
        private void ConstructTreeFromDeviceHolderLoop(NodeHost dh, TreeNode baseNode)
        {
            TreeNode parentTreeNode = baseNode;
            parentTreeNode.Text = dh.Name;
            parentTreeNode.Tag = dh;
            if (this.MaxDepth > 0 && parentTreeNode.Level == this.MaxDepth)
            {
                return;
            }
            foreach (NodeHost dhSub in dh.GetNodes())
            {
                TreeNode childTreeNode = new TreeNode
                {
                    ImageIndex = 0,
                    Text = dhSub.Name,
                    Tag = dhSub
                };
                baseNode.Nodes.Add(childTreeNode);
                this.ConstructTreeFromDeviceHolderLoop(dhSub, childTreeNode);
            }
        }

        /// <summary>
        /// Deepest TreeNode.Level that still gets children built; zero or a negative value means no
        /// limit.
        /// </summary>
        public int MaxDepth;

        /// <summary>
        /// Finds the tree node whose NodeHost path equals host.Path and rebuilds its children from
        /// the current model, inside BeginUpdate and EndUpdate so the tree repaints once. The old
        /// child TreeNodes are discarded, so expansion state below this node is lost and callers
        /// reselect with SelectPath afterwards. If no node has that path, nothing changes.
        /// </summary>
        public void RefreshSubNodes(NodeHost host)
        {
            BeginUpdate();
            TreeNode tn = GetNodeWithPath(host.Path);
            if (tn != null)
            {
                tn.Nodes.Clear();
                this.ConstructTreeFromDeviceHolderLoop(host, tn);
            }

            EndUpdate();
        }

        /// <summary>
        /// Steps the history back and selects the recorded previous path. mNavigating is set first
        /// so that RefreshNavigation does not record this selection change as new history.
        /// </summary>
        public void GoBack()
        {
            if (this.mNavigation.CanUndo)
            {
                NavigationData prev = (NavigationData)this.mNavigation.Undo();
                if (prev != null)
                {
                    this.mNavigating = true;
                    this.SelectPath(prev.PreviousPath);
                }
            }
        }

        /// <summary>
        /// Steps the history forward in the same way as GoBack, selecting the recorded current
        /// path.
        /// </summary>
        public void GoFwd()
        {
            if (this.mNavigation.CanRedo)
            {
                NavigationData next = (NavigationData)this.mNavigation.Redo();
                if (next != null)
                {
                    this.mNavigating = true;
                    this.SelectPath(next.CurrentPath);
                }
            }
        }

        /// <summary>
        /// Records a history entry from currentNode.Path and the path of the selected node, unless
        /// the change came from GoBack or GoFwd. Either way mNavigating is cleared, so only one
        /// call is skipped. A selected node is needed whenever currentNode is non-null. Returns the
        /// buffer so callers can read its undo and redo state.
        /// </summary>
        public UndoBuffer RefreshNavigation(NodeHost currentNode)
        {
            if (!this.mNavigating && currentNode != null)
            {
                var current = new NavigationData(
                    currentNode.Path,
                    ((NodeHost)this.SelectedNode.Tag).Path);

                this.mNavigation.Do(current);
            }

            this.mNavigating = false;
            return this.mNavigation;
        }

        /// <summary>
        /// Validates a rename typed into the tree and applies it to the model. CancelEdit is set
        /// first so every early return restores the old label, and it is cleared only after
        /// NodeHost.Rename succeeds. A null Label means the user cancelled or left the text
        /// unchanged. Renaming a root node, which has no parent, does nothing.
        /// </summary>
        private void OnAfterLabelEdit(
            object sender,
            NodeLabelEditEventArgs e)
        {
            e.CancelEdit = true;
            if (e.Label == null)
            {
                return;
            }
            String label = e.Label;
            if (label == String.Empty || ConfigurationValidators.CheckIfObjectContainsIllegalChars(label))
            {
                this.ShowError("Name cannot be empty and cannot contain character '\\' or '~'.");
                return;
            }

            if (!this.EditEnabled)
            {
                this.ShowError("This object can not be renamed!");
                return;
            }
            
            NodeHost holder = (NodeHost)this.SelectedNode.Tag;
            NodeHost parent = (NodeHost)this.SelectedNode.Parent?.Tag;
            if (parent != null)
            {
                if (ConfigurationValidators.CheckIfObjectAlreadyExists(parent, label))
                {
                    this.ShowError("Node with same name already exists.");
                    return;
                }
                // Image and sound file nodes must keep their extension, compared case-sensitively:
                // renaming logo.png to logo.jpg or to logo.PNG is refused, while banner.png is
                // allowed.
                if (holder.NodeObjectType.Contains("ImageFile") || holder.NodeObjectType.Contains("SoundFile"))
                {
                    if (Path.GetExtension(holder.Name) != Path.GetExtension(label))
                    {
                        ShowError("File extensions can not be changed.");
                        return;
                    }
                }

                if (holder.Rename(label))
                {
                    SelectedNode.Text = e.Label;
                    e.CancelEdit = false;
                }
                else
                {
                    e.CancelEdit = true;
                }
            }
        }

        /// <summary>
        /// Examines only the first top-level node. That node is returned when its NodeHost path
        /// matches; otherwise the result of searching its descendants is returned, which is null
        /// when nothing matches.
        /// </summary>
        public TreeNode GetNodeWithPath(string path)
        {
            foreach (TreeNode tn in Nodes)
            {
                if (((NodeHost)tn.Tag).Path == path) return tn;
                return SearchNodeWithObjectPath(tn, path);
            }
            return null;
        }

        /// <summary>
        /// Selects the descendant of the first root whose NodeHost path equals path, and falls back
        /// to the first root when none does. The search never matches the root itself, so the
        /// root's own path also ends in the fallback. If the node is already selected, the
        /// selection is reset to null first so the assignment is a real change; AfterSelect then
        /// runs again and refreshes the menu flags.
        /// </summary>
        public void SelectPath(string path)
        {
            if (this.Nodes.Count == 0)
            {
                return;
            }
            TreeNode nextNode = SearchNodeWithObjectPath(Nodes[0], path);
            if (nextNode != null)
            {
                if (this.SelectedNode == nextNode)
                {
                    this.SelectedNode = null;
                }
                this.SelectedNode = nextNode;
            }
            else if (this.Nodes.Count > 0)
            {
                this.SelectedNode = Nodes[0];
            }
        }

        /// <summary>
        /// Searches depth-first in pre-order: each child is compared before its own subtree is
        /// searched, and the first match wins.
        /// </summary>
        private TreeNode SearchNodeWithObjectPath(TreeNode node, string path)
        {
            foreach (TreeNode tn in node.Nodes)
            {
                if (((NodeHost)tn.Tag).Path == path)
                {
                    return tn;
                }
                TreeNode nextNode = this.SearchNodeWithObjectPath(tn, path);
                if (nextNode != null)
                {
                    return nextNode;
                }
            }
            return null;
        }

        /// <summary>
        /// Opens the modal add dialog with the selected node as parent and passes this view along.
        /// SelectedNode must be set; the Add menu handler checks that.
        /// </summary>
        public void AddNode()
        {
            NodeHost parent = (NodeHost)this.SelectedNode.Tag;
            AddNodeForm frmAddDevice = new AddNodeForm(Development.InDevelopment, this, parent);
            frmAddDevice.ShowDialog(this);
        }

        /// <summary>
        /// Adds a child to host through the model and returns false when the result is null. When
        /// image names a file, that file is opened, its stream is handed to SetMediaFile and then
        /// closed; errors opening it are not caught here. On success the parent's subtree is
        /// rebuilt and the new node selected.
        /// </summary>
        public bool AddSubnode(NodeHost host, string name, NodeBase node, string image)
        {
            NodeHost result = host.AddSubnode(name, node);
            if (result != null)
            {
                if (!string.IsNullOrEmpty(image))
                {
                    using (var stream = File.OpenRead(image))
                    {
                        result.SetMediaFile(stream);
                    }
                }
                this.RefreshSubNodes(result.Parent);
                this.SelectPath(result.Path);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Renames newHost to deviceName before adding it and passes position i through to
        /// NodeHost.AddSubnodeCopy. On success it refreshes and selects just as AddSubnode does.
        /// </summary>
        public bool AddSubnodeCopy(NodeHost mHost, NodeHost newHost, string deviceName, int i)
        {
            newHost.Name = deviceName;

            NodeHost result = mHost.AddSubnodeCopy(newHost, i);
            if (result != null)
            {
                this.RefreshSubNodes(result.Parent);
                this.SelectPath(result.Path);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Puts a copy of the selected node on the clipboard under the CMTreeNode format, which
        /// PasteNode and OnAfterSelect look for. The copy is fetched from Config by path,
        /// initialised against the original's parent, and has its media file downloaded before it
        /// is stored. Errors are shown in a message box instead of propagating.
        /// </summary>
        public void CopyNode()
        {
            try
            {
                if (SelectedNode == null || SelectedNode.Tag is NodeHost == false)
                {
                    return;
                }
                
                NodeHost holder = (NodeHost)SelectedNode.Tag;
                System.Windows.Forms.DataObject dataObject = new System.Windows.Forms.DataObject();

                NodeHost copiedNode = Config.GetNodeCopy(holder.Path);

                copiedNode.InitConfig(holder.Parent);
                copiedNode.DownloadMediaFile(copiedNode.Path);

                dataObject.SetData("CMTreeNode", false, copiedNode);
                Clipboard.SetDataObject(dataObject);
            }
            catch (Exception ex)
            {
                ShowError("Error copying data from clipboard. Error message:" + Environment.NewLine + ex.Message);
            }
        }

        /// <summary>
        /// Reads a CMTreeNode entry from the clipboard, re-initialises it against Config and adds
        /// it below the selected node through ImportNodeAdd. Anything else on the clipboard is
        /// ignored, and errors are shown in a message box.
        /// </summary>
        public void PasteNode()
        {
            try
            {
                if (SelectedNode == null || SelectedNode.Tag is NodeHost == false)
                {
                    return;
                }
                NodeHost holder = (NodeHost)SelectedNode.Tag;

                IDataObject dataObject = Clipboard.GetDataObject();

                if (dataObject != null && dataObject.GetDataPresent("CMTreeNode"))
                {
                    NodeHost cmo = (NodeHost)dataObject.GetData("CMTreeNode");
                    cmo.Init(Config);
                    ImportNodeAdd(cmo, holder);
                }
            }
            catch (Exception ex)
            {
                ShowError("Error pasting data from clipboard." + Environment.NewLine + ex.Message);
            }
        }

        /// <summary>
        /// Appends a copy of source under target after a type compatibility check. The name is
        /// replaced with one from GetUniqueName for target, so a clash with an existing child does
        /// not block the add; source itself is renamed in the process. The position passed is -1,
        /// and afterwards the target's subtree is rebuilt and the result selected.
        /// </summary>
        public void ImportNodeAdd(
            NodeHost source,
            NodeHost target)
        {
            if (!NamespaceBrowser.CheckObjectCompatibility(source, target))
            {
                this.ShowError("Node '" + source.Path + "' cannot be added below '" + target.Path + "'.");
                return;
            }

            string name = ConfigurationValidators.GetUniqueName(target, source.Name);
            source.Name = name;

            NodeHost result = target.AddSubnodeCopy(source, -1);
            if (result != null)
            {
                this.RefreshSubNodes(result.Parent);
                this.SelectPath(result.Path);
            }
        }
        
        /// <summary>
        /// Deletes the selected node only if DeleteEnabled is set, the node is not a root, and both
        /// its Tag and its parent's Tag are NodeHost objects. A user node is kept when no other
        /// enabled administrator exists. When FindExternalUsages reports links, they are listed one
        /// per line in a warning, and deletion happens only on Yes. Despite their names,
        /// parentHolder and holder both refer to the selected node's host.
        /// </summary>
        public void DeleteNode()
        {
            if (!DeleteEnabled)
            {
                return;
            }
            if (this.SelectedNode?.Parent == null)
            {
                return;
            }
            if (!(this.SelectedNode.Tag is NodeHost))
            {
                return;
            }
            if (this.SelectedNode.Parent.Tag is NodeHost)
            {
                NodeHost parentHolder = (NodeHost)this.SelectedNode.Tag;
                NodeHost holder = parentHolder;
                if (holder.NodeObjectType == "NORSAVANGeneral.User, NORSAVANGeneral" && !AdministratorExistsEnabledValidator(this.mConfiguration.UsersHost, holder))
                {
                    ShowError("The only user with Administrator privileges can not be deleted.");
                    return;
                }
                List<UsageBaseInfo> usageList = this.Config.FindExternalUsages(holder.Path);
                if (usageList.Count > 0)
                {
                    string usages = string.Empty;
                    foreach (UsageBaseInfo usage in usageList)
                    {
                        usages = usages + usage?.ToString() + Environment.NewLine;
                    }
                    AdvancedMessageBox advancedMessageBox = new AdvancedMessageBox(
                        CMMsgBoxStyle.Warning,
                        "Are you sure you want to delete this object? This object is linked with other objects. If you delete it the following objects will be affected:",
                        "",
                        usages,
                        MessageBoxIcon.Exclamation);
                    if (advancedMessageBox.ShowDialog(this) == DialogResult.Yes)
                    {
                        this.DeleteNode(this.SelectedNode, parentHolder);
                    }
                    return;
                }

                this.DeleteNode(this.SelectedNode, parentHolder);
            }
        }

        /// <summary>
        /// Picks the node to select after deletion before removing anything, because afterwards the
        /// sibling positions are gone. With siblings A, B, C, deleting B selects C, deleting C
        /// selects B, and deleting an only child selects the parent. When holder.Remove returns
        /// false, the tree is left as it was.
        /// </summary>
        public void DeleteNode(TreeNode selectedNode, NodeHost holder)
        {
            string nextPath = "";
            TreeNode selNode = selectedNode;
            int num = selNode.Parent.Nodes.Count;
            int num2 = selNode.Parent.Nodes.IndexOf(selNode);
            if (num2 < num - 1) //select next
            {
                nextPath = ((NodeHost)selNode.Parent.Nodes[num2 + 1].Tag).Path;
            }
            else if (num2 > 0)  //select prev
            {
                nextPath = ((NodeHost)selNode.Parent.Nodes[num2 - 1].Tag).Path;
            }
            else //select parent
            {
                nextPath = holder.Parent.Path;
            }

            if (holder.Remove())
            {
                RefreshSubNodes(holder.Parent);
                SelectPath(nextPath);
            }
        }

        /// <summary>
        /// Starts in-place editing of the selected label when renaming is allowed, and
        /// OnAfterLabelEdit finishes it. LabelEdit must be on; ShowConfiguration sets it from
        /// EnableEdit.
        /// </summary>
        public void RenameNode()
        {
            if (this.EditEnabled)
            {
                this.SelectedNode.BeginEdit();
            }
        }

        /// <summary>
        /// Moves the node up one position within the same parent; at index 0 nothing happens.
        /// MoveEnabled is not checked here, because the menu items and their shortcuts are disabled
        /// instead. The subtree is rebuilt and the node reselected by path, since rebuilding
        /// replaces the TreeNode objects.
        /// </summary>
        public void MoveNodeUp()
        {
            if (!(this.SelectedNode.Tag is NodeHost))
            {
                return;
            }
            NodeHost holder = (NodeHost)this.SelectedNode.Tag;
            int index = holder.Parent.GetIndexOf(holder);
            if (index > 0 && holder.Move(holder.Parent.Path, index - 1))
            {
                this.RefreshSubNodes(holder.Parent);
                this.SelectPath(holder.Path);
            }
        }
        /// <summary>
        /// Moves the node down one position. With three children, the last one (index 2) fails the
        /// index &lt; count - 1 test and stays where it is.
        /// </summary>
        public void MoveNodeDown()
        {
            if (!(this.SelectedNode.Tag is NodeHost))
            {
                return;
            }
            NodeHost holder = (NodeHost)this.SelectedNode.Tag;
            int index = holder.Parent.GetIndexOf(holder);
            if (index < holder.Parent.GetNodeCount() - 1 && holder.Move(holder.Parent.Path, index + 1))
            {
                this.RefreshSubNodes(holder.Parent);
                this.SelectPath(holder.Path);
            }
        }

        /// <summary>
        /// Moves the node to index 0 of its parent, rebuilding and reselecting as the other move
        /// methods do.
        /// </summary>
        public void MoveNodeToTop()
        {
            if (!(this.SelectedNode.Tag is NodeHost))
            {
                return;
            }
            NodeHost holder = (NodeHost)this.SelectedNode.Tag;
            if (holder.Move(holder.Parent.Path, 0))
            {
                this.RefreshSubNodes(holder.Parent);
                this.SelectPath(holder.Path);
            }
        }

        /// <summary>
        /// Moves the node to the last index, GetNodeCount() - 1, of its parent.
        /// </summary>
        public void MoveNodeToBottom()
        {
            if (!(this.SelectedNode.Tag is NodeHost))
            {
                return;
            }
            NodeHost holder = (NodeHost)this.SelectedNode.Tag;
            if (holder.Move(holder.Parent.Path, holder.Parent.GetNodeCount() - 1))
            {
                this.RefreshSubNodes(holder.Parent);
                this.SelectPath(holder.Path);
            }
        }

        /// <summary>
        /// Returns null when nothing is selected or the Tag is not a NodeHost.
        /// </summary>
        public NodeHost GetSelectedObject()
        {
            return this.SelectedNode?.Tag as NodeHost;
        }

        /// <summary>
        /// Returns true when some user other than component is an enabled administrator and is not
        /// of the remote-support user type; DeleteNode refuses to delete a user when this is false.
        /// The settings are cast directly, so each user must hold a UserType under Privileges and a
        /// bool under Enabled.
        /// </summary>
        private static bool AdministratorExistsEnabledValidator(
                NodeHost users,
                NodeHost component)
        {
            foreach (NodeHost holder in users.GetNodes())
            {
                if (holder.NodeObjectType != "NORSAVANGeneral.UserRemoteSupport, NORSAVANGeneral" &&
                    holder != component &&
                    (UserType)holder.GetSetting("Privileges") == UserType.Administrator &&
                    (bool)holder.GetSetting("Enabled"))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Right clicks select the node under the pointer, so the context menu's actions, which all
        /// work on SelectedNode, apply to that node.
        /// </summary>
        private void treeViewDevices_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // get the clicked node
            if (e.Button == MouseButtons.Right)
            {
                SelectedNode = e.Node;
            }
        }

        /// <summary>
        /// While a label is being edited, returns false so keys such as Delete or Ctrl+C reach the
        /// edit box instead of triggering the menu. Otherwise an enabled item of the attached
        /// context menu whose ShortcutKeys equal keyData is clicked and the key is consumed.
        /// Disabled items never fire, so the flags set in OnAfterSelect govern the shortcuts as
        /// well.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (this.SelectedNode != null && this.SelectedNode.IsEditing)
            {
                return false;
            }
            else
            {
                // The menu's own shortcut keys: Mono registers an item's ShortcutKeys only when the item has a parent then.
                ToolStripMenuItem item = this.ContextMenuStrip?.Items.OfType<ToolStripMenuItem>().FirstOrDefault(i => i.Enabled && i.ShortcutKeys == keyData);
                if (item != null)
                {
                    item.PerformClick();
                    return true;
                }
                return base.ProcessCmdKey(ref msg, keyData);
            }
        }

        /// <summary>
        /// Recomputes the permission flags for the newly selected node and enables menu items from
        /// them. Add depends on the model's rules for the node, and Paste on type compatibility
        /// with the CMTreeNode clipboard entry. When clipboard access fails the error is ignored
        /// and Paste keeps its old value. Errors in the second block are written to the console and
        /// leave the remaining items unchanged.
        /// </summary>
        private void OnAfterSelect(object sender, TreeViewEventArgs e)
        {
            AddEnabled = NamespaceBrowser.CheckIfObjectCanBeAddedToTree((NodeHost)SelectedNode.Tag);
            try
            {
                IDataObject dataObject = Clipboard.GetDataObject();
                if (dataObject != null && dataObject.GetDataPresent("CMTreeNode"))
                {
                    PasteEnabled = NamespaceBrowser.CheckObjectCompatibility((NodeHost)dataObject.GetData("CMTreeNode"), (NodeHost)this.SelectedNode.Tag);
                }
            }
            catch (Exception)
            {
            }

            try
            {
                // Holds the negation of IsSystemNode, so it is true for ordinary nodes. Rename and
                // Delete also require that the type info does not forbid them.
                bool systemObject =
                    !this.IsSystemNode(
                        (NodeHost)this.SelectedNode.Tag);
                EditEnabled = !((NodeHost)this.SelectedNode.Tag).NodeTypeInfo.PreventRename && systemObject;
                DeleteEnabled = !((NodeHost)this.SelectedNode.Tag).NodeTypeInfo.PreventDelete && systemObject;
                // Only nodes with a parent can be moved, and media files below the images and
                // sounds folders never can.
                if (((NodeHost)this.SelectedNode.Tag).Parent != null)
                {
                    MoveEnabled = systemObject && !IsImageNode((NodeHost)this.SelectedNode.Tag);
                }
                else
                {
                    MoveEnabled = false;
                }

                this.toolStripMenuAdd.Enabled = this.AddEnabled;
                this.toolStripMenuPaste.Enabled = this.PasteEnabled;
                this.toolStripMenuDelete.Enabled = this.DeleteEnabled;
                this.toolStripMenuCopy.Enabled = this.DeleteEnabled;
                this.toolStripMenuCut.Enabled = this.DeleteEnabled;
                this.toolStripMenuRename.Enabled = this.EditEnabled;
                this.toolStripMenuMoveTop.Enabled = MoveEnabled;
                this.toolStripMenuMoveUp.Enabled = MoveEnabled;
                this.toolStripMenuMoveDown.Enabled = MoveEnabled;
                this.toolStripMenuMoveBottom.Enabled = MoveEnabled;
                this.toolStripMenuItemEditValues.Enabled = true;
                this.toolStripMenuItemEditSettings.Enabled = true;
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// A node counts as a system node when its type info says so or when its path exactly
        /// equals one of three fixed folders: the images folder, the sounds folder or Areas.
        /// </summary>
        private bool IsSystemNode(NodeHost nodeHost)
        {
            if (nodeHost.NodeTypeInfo?.SystemNode == true)
            {
                return true;
            }
            return (nodeHost.Path == "General\\Files\\Images" ||
                nodeHost.Path == "General\\Files\\Sounds" || 
                nodeHost.Path == "Areas");
        }

        /// <summary>
        /// Returns true for anything below the images or sounds folder. The trailing backslash
        /// excludes the folders themselves, so General\Files\Images\logo.png matches but
        /// General\Files\Images does not.
        /// </summary>
        private bool IsImageNode(NodeHost nodeHost)
        {
            return nodeHost.Path.StartsWith("General\\Files\\Images\\") || 
                nodeHost.Path.StartsWith("General\\Files\\Sounds\\");
        }

        /// <summary>
        /// Checks the selection before opening the dialog, since AddNode reads SelectedNode.Tag
        /// without checks.
        /// </summary>
        private void toolStripButtonAddDevice_Click(object sender, EventArgs e)
        {
            if (SelectedNode == null || SelectedNode.Tag is NodeHost == false)
            {
                return;
            }
            this.AddNode();
        }

        private void toolStripButtonCopyDevice_Click(object sender, EventArgs e)
        {
            this.CopyNode();
        }

        private void toolStripButtonRenameDevice_Click(object sender, EventArgs e)
        {
            this.RenameNode();
        }

        private void toolStripButtonPasteDevice_Click(object sender, EventArgs e)
        {
            this.PasteNode();
        }

        private void toolStripButtonDeleteDevice_Click(object sender, EventArgs e)
        {
            this.DeleteNode();
        }

        /// <summary>
        /// Cut is a copy followed by a normal delete. If the delete is disabled, blocked or
        /// declined, the node stays and the copy remains on the clipboard.
        /// </summary>
        private void toolStripButtonCutDevice_Click(object sender, EventArgs e)
        {
            this.CopyNode();
            this.DeleteNode();
        }

        private void toolStripMenuMoveUp_Click(object sender, EventArgs e)
        {
            this.MoveNodeUp();
        }

        private void toolStripMenuMoveDown_Click(object sender, EventArgs e)
        {
            this.MoveNodeDown();
        }

        private void toolStripMenuMoveTop_Click(object sender, EventArgs e)
        {
            this.MoveNodeToTop();
        }

        private void toolStripMenuMoveBottom_Click(object sender, EventArgs e)
        {
            this.MoveNodeToBottom();
        }

        /// <summary>
        /// The Values, Settings, Functions and Help handlers pass the selected host to Config and
        /// require a selection.
        /// </summary>
        private void toolStripButtonEditValues_Click(object sender, EventArgs e)
        {
            this.Config.ShowValueSettings((NodeHost)this.SelectedNode.Tag);
        }

        private void toolStripMenuItemEditSettings_Click(object sender, EventArgs e)
        {
            this.Config.ShowSettings((NodeHost)this.SelectedNode.Tag);
        }

        private void toolStripMenuItemFunctions_Click(object sender, EventArgs e)
        {
            this.Config.ShowFunctions((NodeHost)this.SelectedNode.Tag);
        }

        private void toolStripMenuItemImport_Click(object sender, EventArgs e)
        {
            this.Config.ImportNode();
        }

        private void toolStripMenuItemExport_Click(object sender, EventArgs e)
        {
            this.Config.ExportNode();
        }

        private void toolStripButtonUndo_Click(object sender, EventArgs e)
        {
            this.Config.Undo();
        }

        private void toolStripButtonRedo_Click(object sender, EventArgs e)
        {
            this.Config.Redo();
        }

        private void toolStripButtonHelp_Click(object sender, EventArgs e)
        {
            this.Config.ShowHelp(((NodeHost)this.SelectedNode.Tag).NodeObjectType);
        }

        /// <summary>
        /// Entering shows the Move effect, and OnDragOver then switches it to Copy for the rest of
        /// the hover. OnDragDrop moves the node whatever effect was shown.
        /// </summary>
        private void OnDragEnter(
            object sender,
            DragEventArgs e)
        {
            e.Effect = DragDropEffects.Move;
        }

        /// <summary>
        /// Records the dragged TreeNode in the shared NodeTreeViewHelper.DraggedObject and starts a
        /// drag carrying the node itself, which OnDragDrop reads back under the TreeNode type-name
        /// format.
        /// </summary>
        private void OnItemDrag(
            object sender,
            ItemDragEventArgs e)
        {
            NodeTreeViewHelper.DraggedObject = e.Item;
            this.DoDragDrop(e.Item, DragDropEffects.All);
        }

        /// <summary>
        /// Moves a dragged node under the node at the drop point. e.X and e.Y are screen
        /// coordinates and are converted to client ones to find the target. System nodes and media
        /// nodes are not moved, and neither is a node dropped on itself. The type must fit the
        /// target, and no child of the target may already have the same name. Errors are written to
        /// the console and the drop is ignored.
        /// </summary>
        private void OnDragDrop(object sender, DragEventArgs e)
        {
            try
            {
                if (e == null || e.Data == null)
                {
                    return;
                }
                if (e.Data.GetDataPresent("System.Windows.Forms.TreeNode", false))
                {
                    // Retrieve the client coordinates of the drop location.
                    System.Drawing.Point targetPoint =
                        ((TreeView)sender).PointToClient(new System.Drawing.Point(e.X, e.Y));

                    // Retrieve the node that the client clicked on.
                    TreeNode targetNode = ((TreeView)sender).GetNodeAt(targetPoint);

                    // Retrieve the drop location data.
                    TreeNode draggedNode =
                        (TreeNode)e.Data.GetData("System.Windows.Forms.TreeNode");

                    NodeHost parentNode;
                    NodeHost draggedObject;

                    parentNode = (NodeHost)targetNode.Tag;
                    draggedObject = (NodeHost)draggedNode.Tag;

                    if (IsSystemNode(draggedObject) == false && IsImageNode(draggedObject) == false && parentNode != draggedObject)
                    {
                        if (!NamespaceBrowser.CheckObjectCompatibility(draggedObject, parentNode))
                        {
                            ShowError("Node '" + draggedObject.Path + "' cannot be added below '" + parentNode.Path + "'.");
                            return;
                        }
                        if (ConfigurationValidators.CheckIfObjectAlreadyExists(parentNode, draggedObject.Name))
                        {
                            ShowError("Node with same name already exists.");
                            return;
                        }

                        // The old parent is read before Move changes it, so both the source and
                        // the destination subtrees can be rebuilt. The -1 is the same position
                        // that ImportNodeAdd passes.
                        var oldParent = draggedObject.Parent;
                        if (draggedObject.Move(parentNode.Path, -1))
                        {
                            this.RefreshSubNodes(oldParent);
                            this.RefreshSubNodes(draggedObject.Parent);
                            this.SelectPath(draggedObject.Path);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                System.Console.WriteLine(exception);
            }
        }

        /// <summary>
        /// Each DragOver event can scroll one step, so the tree keeps scrolling while a drag hovers
        /// near an edge.
        /// </summary>
        private void OnDragOver(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.Copy;
            DragScroll(sender, e);
        }

        /// <summary>
        /// Shows a modal warning box owned by this control, with an empty caption. The rename,
        /// delete, paste and drag code report refusals and errors through it.
        /// </summary>
        private void ShowError(string message)
        {
            MessageBox.Show(this, message, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }
    }
}
