/*
 * A serialization binder that resolves stored type names to types, redirecting System.Drawing
 * Color, Size and Point, and List`1 of them, to the MelviLix types with the same names. Names it
 * cannot resolve are added to ErrorReport, which keeps growing across calls on one instance, so
 * callers read it after deserializing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace MelviLix.Helpers
{
    public class DrawingTypeConverter : SerializationBinder
    {
        public DrawingTypeConverter()
        {
            ErrorReport = "";
        }

        public string ErrorReport { get; set; }

        public override Type BindToType(string assemblyName, string typeName)
        {
            // Only the simple assembly name before the first comma is kept, so "Lib,
            // Culture=neutral, PublicKeyToken=null" becomes "Lib".
            if (assemblyName.Contains(", PublicKeyToken=null"))
                assemblyName = assemblyName.Substring(0, assemblyName.IndexOf(","));

            Type typeToDeserialize = Type.GetType(String.Format("{0}, {1}", typeName, assemblyName));

            // A name can contain a filter without matching it exactly or as a list element, as
            // "System.Drawing.SizeF" does with "System.Drawing.Size". ChangeNameSpace then returns
            // null and the first lookup stands.
            if(typeName.Contains("System.Drawing.Color"))
                typeToDeserialize = ChangeNameSpace("System.Drawing.Color", typeName, "MelviLix.Drawing.Color", "MelviLix") ?? typeToDeserialize;

            if (typeName.Contains("System.Drawing.Size"))
                typeToDeserialize = ChangeNameSpace("System.Drawing.Size", typeName, "MelviLix.Drawing.Size", "MelviLix") ?? typeToDeserialize;

            if (typeName.Contains("System.Drawing.Point"))
                typeToDeserialize = ChangeNameSpace("System.Drawing.Point", typeName, "MelviLix.Drawing.Point", "MelviLix") ?? typeToDeserialize;

            if (typeToDeserialize == null)
            {
                // The header is written only once, before the first unresolved name.
                if (ErrorReport == "")
                    ErrorReport = "Error deserializing types: \n";

                ErrorReport = ErrorReport + typeName + "\n";
                Console.WriteLine("Error deserializing type: " + typeName);
            }

            return typeToDeserialize;
        }

        /// <summary>
        /// A List`1 whose element type is the filter becomes List`1 of newTypeName in
        /// newAssemblyName. An exact match resolves newTypeName there, and any other name yields
        /// null.
        /// </summary>
        private Type ChangeNameSpace(string filter, string oldTypeName, string newTypeName, string newAssemblyName)
        {
            // For deserialization og List<Color> etc.
            if (oldTypeName.Contains("System.Collections.Generic.List`1[["+filter+","))
                return Type.GetType(string.Format("{0}", "System.Collections.Generic.List`1[["+newTypeName+ ", " + newAssemblyName + "]]"));

            else if (oldTypeName == filter)
                return Type.GetType(String.Format("{0}, {1}", newTypeName, newAssemblyName));
            else
                return null;
        }
    }
}
