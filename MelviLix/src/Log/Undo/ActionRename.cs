/*
 * Keeps both the old and new path and the old and new name of a renamed node, reported as
 * AdminLogSourceType.Rename.
 */
using MelviLix;
using MelviLix.Log.Data;
using MelviLix.Node;
using MelviLix.Node.Attributes;

namespace MelviLix.Log.Undo
{
    public class ActionRename : IAdminAction
    {
        public string OldPath;
        public string NewPath;
        public string OldName { get; set; }
        public string NewName { get; set; }

        public override string ToString()
        {
            return "Rename (" + ToShortString() + ").";
        }

        public string ToShortString()
        {
            // The new name is labelled Data; the old name and the new path are not shown.
            return "Path: " + OldPath +
                ", Data: " + NewName;
        }

        public AdminLogSourceType LogType() { return AdminLogSourceType.Rename; }
    }
}
