/*
 * Records an added node for the undo buffer: its path, parent path, name and the NodeHost itself.
 * LogType reports it as AdminLogSourceType.Add.
 */
using MelviLix;
using MelviLix.Log.Data;
using MelviLix.Node;
using MelviLix.Node.Attributes;
using MelviLix.Node.Common;
using System;

namespace MelviLix.Log.Undo
{
    public class ActionAdd : IAdminAction
    {
        public string ParentPath;
        public string Path { get; set; }
        public NodeHost Object { get; set; }
        public string Name { get; set; }

        public override string ToString()
        {
            return "Add (" + ToShortString() + ").";
        }

        /// <summary>
        /// Reads Object.NodeObject, so Object must be set before ToString or ToShortString is
        /// called.
        /// </summary>
        public string ToShortString()
        {
            return "Path: " + Path +
                ", Name: " + this.Name +
                ", Data: " + this.Object.NodeObject.TypeString;
        }

        public AdminLogSourceType LogType() { return AdminLogSourceType.Add; }
    }
}
