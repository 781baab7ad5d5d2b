/*
 * Assembly-level marker carrying a plugin version string; the parameterless form stores "1.0",
 * otherwise the given value unchanged.
 */
using System;

namespace MelviLix.Attributes
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public class AssemblyPlugin : Attribute
    {
        public string PluginVersion;

        public AssemblyPlugin() : this("1.0")
        {
        }

        public AssemblyPlugin(string pluginVersion)
        {
            this.PluginVersion = pluginVersion;
        }
    }
}
