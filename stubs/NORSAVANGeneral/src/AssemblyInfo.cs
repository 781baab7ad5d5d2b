// STAND-IN for the NORSAVANGeneral plugin: marks the assembly as a plugin, the way PluginInfo and
// NamespaceBrowser detect one ([AssemblyPlugin]).
using System.Reflection;
using MelviLix.Attributes;

[assembly: AssemblyTitle("NORSAVANGeneral")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
[assembly: AssemblyPlugin("1.0")]
