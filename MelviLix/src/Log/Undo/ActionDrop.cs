/*
 * Captures a node dropped from OldPath onto NewPath, together with OldIndex, and reports
 * AdminLogSourceType.Drop.
 */
using MelviLix;
using MelviLix.Log.Data;
using MelviLix.Node;
using MelviLix.Node.Attributes;

namespace MelviLix.Log.Undo
{
    public class ActionDrop : IAdminAction
    {
        public string OldPath;
        public string NewPath;
        public int OldIndex;

        public override string ToString()
        {
            // The text says Drag even though LogType reports Drop.
            return "Drag (" + ToShortString() + ").";
        }

        public string ToShortString()
        {
            return "Path: " + OldPath +
                ", Target: " + NewPath;
        }

        public AdminLogSourceType LogType() { return AdminLogSourceType.Drop; }
    }
}
