/*
 * Stores the node object that replaced another at ObjectPath, keeping the previous one when there
 * was one, and reports AdminLogSourceType.Replace.
 */
using MelviLix;
using MelviLix.Log.Data;
using MelviLix.Node;
using MelviLix.Node.Attributes;
using MelviLix.Node.Common;
using System;

namespace MelviLix.Log.Undo
{
    public class ActionReplace : IAdminAction
    {
        public string ObjectPath { get; set; }
        /// <summary>
        /// Nullable, so a replace may have no previous object; only NewObject is required by
        /// ToShortString.
        /// </summary>
        public NodeHost? OldObject { get; set; }
        public NodeHost NewObject { get; set; }

        public override string ToString()
        {
            return "Replace (" + ToShortString() + ").";
        }

        public string ToShortString()
        {
            return "Path: " + ObjectPath +
                ", Type: " + NewObject.NodeObject.TypeString;
        }

        public AdminLogSourceType LogType() { return AdminLogSourceType.Replace; }
    }
}
