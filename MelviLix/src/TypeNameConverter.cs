/*
 * Maps type names read from serialized data to types, and accepts only types that pass a data-type
 * check. BindToType first looks in a static cache shared by all instances. On a miss, ResolveType
 * cuts the PublicKeyToken parts from the assembly name and from a list's element name, then loads
 * the type. If loading fails or the type is rejected, it adds the name to ErrorReport and returns
 * object. Only successful resolutions are cached, so a rejected name is checked and reported again
 * each time.
 */
using System.Collections.Concurrent;
using MelviLix.Helpers;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Runtime.Serialization;

[Obsolete("Leftover from binary serialization.")]
public class TypeNameConverter : SerializationBinder
{
    public string ErrorReport { get; set; } = "";
    
    private static readonly ConcurrentDictionary<(string, string), Type> TypeCache = new();
    
    [Obsolete("Leftover from binary serialization.")]
    public override Type BindToType(string assemblyName, string typeName)
    {
        // The cache key is the exact (assemblyName, typeName) pair as received, before any
        // trimming.
        if (TypeCache.TryGetValue((assemblyName, typeName), out var cached))
            return cached;
        string previousReport = ErrorReport;
        Type type = ResolveType(assemblyName, typeName);
        // If the report is unchanged, ResolveType added nothing and so succeeded; TryAdd keeps the
        // first entry if another thread cached the same pair.
        if (ErrorReport == previousReport)
            TypeCache.TryAdd((assemblyName, typeName), type);
        return type;
    }

    private Type ResolveType(string assemblyName, string typeName)
    {
        if (assemblyName.Contains(", PublicKeyToken") && !assemblyName.StartsWith("System"))
        {
            
            int index = assemblyName.IndexOf(", PublicKeyToken", StringComparison.Ordinal);
            assemblyName = assemblyName.Substring(0, index);
            
            
            string typeCheck = typeName;
            
            if (typeCheck.StartsWith("System.Collections.Generic.List`1[["))
            {
                typeCheck = typeCheck.Substring("System.Collections.Generic.List`1[[".Length,typeCheck.Length - "System.Collections.Generic.List`1[[".Length - 2);
            }
            if (typeCheck.Contains(", PublicKeyToken"))
            {
                int typeCheckIndex = typeCheck.IndexOf(", PublicKeyToken", StringComparison.Ordinal);
                typeCheck = typeCheck.Substring(0, typeCheckIndex);
            }
            if(typeName.Contains("System.Collections.Generic.List`1[["+typeCheck))
            {
                typeName = "System.Collections.Generic.List`1[[" + typeCheck + "]]";
            }
        }
        
        Type type = null!;

        type = Type.GetType(ConfigurationConverterHelper.ConvertNodeType(typeName+", "+ assemblyName))!;
        
        // An unresolved name and a rejected type both end here, so callers get object instead of
        // an exception.
        if (type == null! || !IsDataType(type))
        {
            if (ErrorReport == "")
                ErrorReport = "Error deserializing types: \n";
            ErrorReport += typeName + "\n";
            Console.WriteLine("Error deserializing type: " + typeName);
            return typeof(object);
        }

        return type;
    }

    // A file may name the program's and the plugins' own types, but of the framework's only enums and plain
    // data: no delegate and no serialization holder, which load and run what the file names.
    private static readonly string[] FrameworkDataNamespaces = { "System", "System.Collections", "System.Collections.Generic", "System.Collections.ObjectModel", "System.Collections.Specialized", "System.Globalization", "System.Drawing", "System.Net", "System.Text" };

    private static bool IsDataType(Type type)
    {
        if (type.IsArray)
            return IsDataType(type.GetElementType());
        if (type.IsGenericType && !type.GetGenericArguments().All(IsDataType))
            return false;
        string assembly = type.Assembly.GetName().Name;
        // A type from an assembly outside these framework names is accepted with no further
        // checks.
        if (assembly != "mscorlib" && assembly != "System" && !assembly.StartsWith("System.") && !assembly.StartsWith("Microsoft.") && assembly != "WindowsBase" && !assembly.StartsWith("Presentation"))
            return true;
        // A framework type must be an enum, or it must sit directly in a listed namespace and be
        // neither a delegate nor named ...SerializationHolder. For example, System.Action is in
        // System but is a delegate, so List<Action> is rejected.
        return type.IsEnum || (Array.IndexOf(FrameworkDataNamespaces, type.Namespace) >= 0 && !typeof(Delegate).IsAssignableFrom(type) && !type.Name.EndsWith("SerializationHolder"));
    }
}
