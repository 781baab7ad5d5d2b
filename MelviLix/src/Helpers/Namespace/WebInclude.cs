/*
 * A script that the web UI includes: the assembly that carries it and its path, either as named by
 * an AssemblyWebScript attribute or as an embedded ".js" resource name.
 */
using System.Reflection;

namespace MelviLix.Helpers.Namespace;

public class WebInclude
{
    public WebInclude(Assembly assembly, string path)
    {
        Assembly = assembly;
        Path = path;
    }

    public Assembly Assembly { get; }
    public string Path { get; }

    public override string ToString()
    {
        return Path;
    }
}
