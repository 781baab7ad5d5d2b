/*
 * Describes one assembly of the product: whether it is a plugin (marked with [AssemblyPlugin]),
 * its simple name and version, and, once NamespaceBrowser has loaded it, its file name, full path
 * and last write time. The controller sends this list to clients, which compare CreationTime with
 * their local copy to decide whether to download the plugin again.
 */
using System.Reflection;
using MelviLix.Attributes;

namespace MelviLix.Helpers.Namespace;

[Serializable]
public class PluginInfo
{
    public PluginInfo()
    {
    }

    public PluginInfo(Assembly assembly)
    {
        Assembly = assembly.GetName().Name;
        var plugin = assembly.GetCustomAttributes(typeof(AssemblyPlugin), false).OfType<AssemblyPlugin>().FirstOrDefault();
        IsPlugin = plugin != null;
        PluginVersion = plugin?.PluginVersion;
    }

    /// <summary>
    /// Simple assembly name, e.g. "NORSAVANGeneral".
    /// </summary>
    public string Assembly { get; set; }
    public bool IsPlugin { get; set; }
    public string PluginVersion { get; set; }
    /// <summary>
    /// File name without folder, e.g. "NORSAVANGeneral.dll".
    /// </summary>
    public string FileName { get; set; }
    /// <summary>
    /// Full path of the file on the machine that loaded it.
    /// </summary>
    public string ServerPath { get; set; }
    /// <summary>
    /// Last write time of the file (UTC).
    /// </summary>
    public DateTime CreationTime { get; set; }

    public override string ToString()
    {
        return FileName ?? Assembly;
    }
}
