/*
 * Holds the item being dragged out of a NodeTreeView (the TreeNode of ItemDragEventArgs.Item), so
 * that drop targets outside the tree can tell what is dropped on them.
 */
namespace MelviLix.Config.Controls
{
    public static class NodeTreeViewHelper
    {
        public static object DraggedObject { get; set; }
    }
}
