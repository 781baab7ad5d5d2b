/*
 * Records the node at ObjectPath changing index from OldIndex to NewIndex, reported as
 * AdminLogSourceType.Move.
 */
using MelviLix;
using MelviLix.Log.Data;
using MelviLix.Node;
using MelviLix.Node.Attributes;
using System;

namespace MelviLix.Log.Undo
{
    public class ActionMove : IAdminAction
    {
        public string ObjectPath;
        public int OldIndex;
        public int NewIndex;

        public override string ToString()
        {
            return "Move (" + ToShortString() + ").";
        }

        public string ToShortString()
        {
            // Shows only the new index; for NewIndex 3 the text ends ", Index: 3".
            return "Path: " + ObjectPath +
                ", Index: " + this.NewIndex.ToString();
        }

        public AdminLogSourceType LogType() { return AdminLogSourceType.Move; }
    }
}
