// STAND-IN for the cloud directory: starts CloudServer with a registry file and runs until stopped.
//   mono NORSAVANCloud.exe [--port N] [--registry FILE] [--version V]
// Default port: the port of NORSAVANUrls.Url (setting NORSAVAN_CLOUD_URL, else 49876); default
// registry: registry.sample.json next to the program; --version: the version the SOAP service's
// GetNORSAVANUpdates offers (default: this build's).
using System.Threading;
using MelviLix.Helpers;

namespace NORSAVANCloud;

public static class Program
{
    public static int Main(string[] args)
    {
        var port = new Uri(NORSAVANUrls.Url).Port;
        var registryPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "registry.sample.json");
        string version = null;
        for (var i = 0; i < args.Length; i++)
        {
            if (args[i] == "--port" && i + 1 < args.Length && int.TryParse(args[i + 1], out var p))
            {
                port = p;
                i++;
            }
            else if (args[i] == "--registry" && i + 1 < args.Length)
            {
                registryPath = args[++i];
            }
            else if (args[i] == "--version" && i + 1 < args.Length && NuGet.Versioning.SemanticVersion.TryParse(args[i + 1], out _))
            {
                version = args[++i];
            }
            else
            {
                Console.Error.WriteLine("usage: NORSAVANCloud.exe [--port N] [--registry FILE] [--version V]");
                return 2;
            }
        }

        CloudRegistry registry;
        try
        {
            registry = CloudRegistry.Load(registryPath);
        }
        catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is System.Text.Json.JsonException)
        {
            Console.Error.WriteLine($"Cannot read the registry {registryPath}: {ex.Message}");
            return 1;
        }

        var server = new CloudServer(registry);
        server.Soap.Version = version;
        try
        {
            server.Start(port);
        }
        catch (Exception ex) when (ex is System.Net.HttpListenerException || ex is System.Net.Sockets.SocketException)
        {
            Console.Error.WriteLine($"Cannot listen on port {port}: {ex.Message}");
            return 1;
        }

        Console.WriteLine($"Cloud stand-in serving {server.Url} with {registry.Count} controller(s) from {Path.GetFullPath(registryPath)}");

        var stopped = new ManualResetEvent(false);
        Console.CancelKeyPress += (_, e) =>
        {
            e.Cancel = true;
            stopped.Set();
        };
        AppDomain.CurrentDomain.ProcessExit += (_, _) => stopped.Set();
        stopped.WaitOne();
        server.Stop();
        return 0;
    }
}
