/*
 * Holds what describes a deleted node for the undo buffer: its path, parent path, name, index and
 * NodeHost. It reports AdminLogSourceType.Delete.
 */
using MelviLix;
using MelviLix.Log.Data;
using MelviLix.Node;
using MelviLix.Node.Attributes;
using MelviLix.Node.Common;
using System;

namespace MelviLix.Log.Undo
{
    public class ActionDelete : IAdminAction
    {
        public string ObjectPath { get; set; }
        public string ParentPath { get; set; }
        public NodeHost Object { get; set; }
        public int Index;
        public string Name { get; set; }

        public override string ToString()
        {
            return "Delete (" + ToShortString() + ").";
        }

        /// <summary>
        /// Only ObjectPath appears in the text; the other members are not shown.
        /// </summary>
        public string ToShortString()
        {
            return "Path: " + ObjectPath;
        }

        public AdminLogSourceType LogType() { return AdminLogSourceType.Delete; }
    }
}
