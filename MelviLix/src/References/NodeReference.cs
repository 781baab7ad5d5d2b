/*
 * Refers to any node by path and adds no fields. The info string prefixes the owner's path, for
 * example a host "A\B" referring to "C" gives "A\B: C".
 */
using System;
using System.Runtime.Serialization;
using MelviLix.References.Common;
using MelviLix.Object.Attributes;
using MelviLix.Node.Object;

namespace MelviLix.References
{
    [Serializable]
    [Editor("General.TypeEditors.ObjectReferenceTypeEditor")]
    public class NodeReference : ReferenceBase
    {
        public NodeReference()
        {
            ObjectName = string.Empty;
        }

        public NodeReference(string path)
        {
            ObjectName = path;
        }

        public NodeReference(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt)
        {
        }

        public override string ToString()
        {
            if (Empty) return "[Empty]";

            if (!Error) return ObjectName;
            return "[Error]" + ObjectName;
        }

        public override string ToInfoString()
        {
            if (Host != null) return Host.Path + ": " + this.ToString();
            return "[Error]";
        }
    }
}
