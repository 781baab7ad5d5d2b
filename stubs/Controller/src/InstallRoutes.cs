// STAND-IN for the controller: the installers it hands out to the configurator and the client
// (WebClient.Install, and the files the installer URLs of api/urls/... name). They are the files of
// the folder "Install" in the controller's data folder.
using System.Linq;

namespace NORSAVANController;

public partial class ConfigService
{
    /// <summary>GET Install/{name} (no login: a program of another version cannot log in): an installer file of the data folder's "Install" folder; 404 for any other name.</summary>
    public Stream Install(string name)
    {
        string file = InstallerFiles(Controller).FirstOrDefault(x => Path.GetFileName(x) == name);
        return file == null ? null : Bytes(new MemoryStream(File.ReadAllBytes(file)));
    }

    /// <summary>The file name of the newest installer of the program <paramref name="appName"/>; null when there is none.</summary>
    public static string FindInstaller(ControllerServer controller, string appName)
        => InstallerFiles(controller)
            .Where(x => Path.GetFileName(x).StartsWith(appName, StringComparison.OrdinalIgnoreCase))
            .OrderByDescending(File.GetLastWriteTimeUtc)
            .Select(Path.GetFileName)
            .FirstOrDefault();

    private static IEnumerable<string> InstallerFiles(ControllerServer controller)
    {
        string folder = Path.Combine(Path.GetDirectoryName(controller.ConfigurationFile), "Install");
        return Directory.Exists(folder) ? Directory.GetFiles(folder) : Enumerable.Empty<string>();
    }
}
