using System.Collections.Concurrent;
using MelviLix.Helpers;
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;

[Obsolete("Leftover from binary serialization.")]
public class TypeNameConverter : SerializationBinder
{
    public string ErrorReport { get; set; } = "";
    
    private static readonly ConcurrentDictionary<(string, string), Type> TypeCache = new();
    
    [Obsolete("Leftover from binary serialization.")]
    public override Type BindToType(string assemblyName, string typeName)
    {
        if (TypeCache.TryGetValue((assemblyName, typeName), out var cached))
            return cached;
        string previousReport = ErrorReport;
        Type type = ResolveType(assemblyName, typeName);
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
        
        if (type == null!)
        {
            if (ErrorReport == "")
                ErrorReport = "Error deserializing types: \n";
            ErrorReport += typeName + "\n";
            Console.WriteLine("Error deserializing type: " + typeName);
            return typeof(object);
        }

        return type;
    }
}
