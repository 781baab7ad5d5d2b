/*
 * Marks a type with the editor type used to edit it. The editor is given directly or as a name
 * resolved once per name inside the NORSAVANConfig.Editors namespace of the NORSAVANConfig assembly.
 */
using System;
using System.Collections.Concurrent;

namespace MelviLix.Object.Attributes
{
    public class EditorAttribute : Attribute
    {
        public Type Type { get; set; }
        public EditorAttribute(Type type)
        {
            Type = type;
        }

        private static readonly ConcurrentDictionary<string, Type> EditorTypeCache = new ConcurrentDictionary<string, Type>();
        public EditorAttribute(string editor)
        {
            // A name that does not resolve is cached as null, so Type stays null for that name.
            Type = EditorTypeCache.GetOrAdd(editor, (key) => System.Type.GetType($"NORSAVANConfig.Editors.{key}, NORSAVANConfig, Version=2.0.0.0, Culture=neutral, PublicKeyToken=null"));
        }
    }
}
