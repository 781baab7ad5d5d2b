// STAND-IN for the controller: starts ControllerHost and runs until stopped (Ctrl+C or kill).
//   mono NORSAVANController.exe [port] [dataFolder] [--password P] [--access-id ID] [--udp N] [--version V]
// Defaults: port 8090, data folder ./ControllerData, password "admin" (for the user "admin" of a
// new configuration), access id DEMO-0001, discovery on UDP 11314 (-1 = none), version: its own assembly's
// (the one GetServerSemanticVersion tells the configurator; a newer one offers the configurator's update).
using System.Net.Sockets;
using System.Threading;

namespace NORSAVANController;

public static class Program
{
    private const string Usage = "usage: NORSAVANController.exe [port] [dataFolder] [--password P] [--access-id ID] [--udp N] [--version V]";

    public static int Main(string[] args)
    {
        int port = ControllerHost.DefaultHttpPort;
        int udpPort = DiscoveryResponder.RequestPort;
        string dataFolder = "ControllerData";
        string password = "admin";
        string accessId = ControllerHost.DefaultAccessId;
        string version = null;
        int positional = 0;

        for (int i = 0; i < args.Length; i++)
        {
            string arg = args[i];
            bool hasValue = i + 1 < args.Length;
            if (arg == "--password" && hasValue)
                password = args[++i];
            else if (arg == "--access-id" && hasValue)
                accessId = args[++i];
            else if (arg == "--version" && hasValue)
                version = args[++i];
            else if (arg == "--udp" && hasValue && int.TryParse(args[i + 1], out int udp))
            {
                udpPort = udp;
                i++;
            }
            else if (!arg.StartsWith("--") && positional == 0 && int.TryParse(arg, out int p) && p >= 0 && p <= 65535)
            {
                port = p;
                positional++;
            }
            else if (!arg.StartsWith("--") && positional == 1)
            {
                dataFolder = arg;
                positional++;
            }
            else
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }
        }

        var host = new ControllerHost();
        try
        {
            host.Start(port, udpPort, dataFolder, password, accessId, version);
        }
        catch (SocketException ex)
        {
            Console.Error.WriteLine($"Cannot listen on port {port} (HTTP) or {udpPort} (UDP): {ex.Message}");
            return 1;
        }

        Console.WriteLine($"Controller stand-in serving {host.Url} (access id {accessId}, version {host.Version}, data {Path.GetFullPath(dataFolder)}"
            + (host.UdpPort > 0 ? $", discovery on UDP {host.UdpPort})" : ")"));

        var stopped = new ManualResetEvent(false);
        Console.CancelKeyPress += (_, e) =>
        {
            e.Cancel = true;
            stopped.Set();
        };
        AppDomain.CurrentDomain.ProcessExit += (_, _) => stopped.Set();
        stopped.WaitOne();
        host.Stop();
        return 0;
    }
}
