/*
 * Reads a catalogued type's icon from the embedded resources of the assembly that declares it
 * (or, failing that, from the shared NORSAVANImages assembly, where icons sit under
 * "NORSAVANImages.Main.") and returns it as a data URI, so generated help HTML can show it
 * without a server route. Results are cached per assembly and icon.
 */
using System.Collections.Concurrent;
using System.Reflection;
using MelviLix.Helpers.Namespace;

namespace MelviLix.NameSpace;

internal static class IconResource
{
    private static readonly ConcurrentDictionary<string, string> Cache = new ConcurrentDictionary<string, string>();

    public static string GetDataUri(string assemblyName, string icon)
    {
        if (string.IsNullOrEmpty(icon)) return string.Empty;
        return Cache.GetOrAdd(assemblyName + "|" + icon, _ =>
            ReadDataUri(FindAssembly(assemblyName), icon, null) ??
            ReadDataUri(FindAssembly("NORSAVANImages"), icon, "NORSAVANImages.Main.") ??
            string.Empty);
    }

    private static Assembly FindAssembly(string name)
    {
        if (string.IsNullOrEmpty(name)) return null;
        if (NamespaceBrowser.LoadedAssemblies.TryGetValue(name, out var asm)) return asm;
        return AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name);
    }

    private static string ReadDataUri(Assembly asm, string icon, string prefix)
    {
        if (asm == null) return null;
        try
        {
            var names = asm.GetManifestResourceNames();
            var resource = prefix != null
                ? names.FirstOrDefault(n => n == prefix + icon)
                : names.FirstOrDefault(n => n == icon) ?? names.FirstOrDefault(n => n.EndsWith("." + icon, StringComparison.OrdinalIgnoreCase));
            if (resource == null) return null;
            using var stream = asm.GetManifestResourceStream(resource);
            if (stream == null) return null;
            using var ms = new MemoryStream();
            stream.CopyTo(ms);
            return "data:" + GetMimeType(resource) + ";base64," + Convert.ToBase64String(ms.ToArray());
        }
        catch (Exception)
        {
            // Dynamic or unloadable assemblies have no readable resources.
            return null;
        }
    }

    private static string GetMimeType(string resource)
    {
        switch (Path.GetExtension(resource).ToLowerInvariant())
        {
            case ".svg": return "image/svg+xml";
            case ".gif": return "image/gif";
            case ".jpg":
            case ".jpeg": return "image/jpeg";
            case ".ico": return "image/x-icon";
            default: return "image/png";
        }
    }
}
