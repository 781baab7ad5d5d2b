/*
 * Describes what to install: the server version to fetch and the application name.
 */
using NuGet.Versioning;

namespace UICommon.Common
{
    public interface IInstall
    {
        SemanticVersion ServerVersion { get; set; }
        string AppName { get; }
    }
}
