// STAND-IN for the controller: starts and stops the whole stand-in in this process. It loads the
// node-type catalogue, makes ControllerServer the process's server (NORSAVANServerInstance), and
// serves HTTP on a loopback port through the library's HttpServerBase (its per-connection request
// loop BeginRec, HttpRequest parsing, CurrentContext) and ServiceBase dispatch, plus the UDP
// discovery answer.
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using MelviLix.Helpers.Instance;
using MelviLix.Helpers.Namespace;
using MelviLix.Services.Http;
using MelviLix.Services.Http.Attributes;

namespace NORSAVANController;

public class ControllerHost : HttpServerBase
{
    public const int DefaultHttpPort = 8090;
    public const string DefaultAccessId = "DEMO-0001";

    private TcpListener _listener;
    private readonly ConcurrentDictionary<TcpClient, bool> _clients = new();
    private DiscoveryResponder _discovery;
    private ConfigService _configService;
    private ApiService _apiService;

    public ControllerServer Server { get; private set; }

    /// <summary>The "api/..." service (its state: operations, blocklist, update versions).</summary>
    public ApiService Api => _apiService;

    public Sessions Sessions { get; } = new();

    public string AccessId { get; private set; }

    /// <summary>The version GetServerSemanticVersion answers (given at the start; default: this assembly's version).</summary>
    public string Version { get; private set; }

    /// <summary>The HTTP port listened on (the free port chosen when started with 0).</summary>
    public int HttpPort { get; private set; }

    /// <summary>The UDP port discovery requests are read on; 0 when discovery is off.</summary>
    public int UdpPort => _discovery?.Port ?? 0;

    public string Url => $"http://127.0.0.1:{HttpPort}/";

    /// <summary>
    /// Starts the controller on <paramref name="dataFolder"/> (a new tree is seeded there when it
    /// holds none, with the user "admin" / <paramref name="adminPassword"/>). HTTP listens on
    /// 127.0.0.1:<paramref name="httpPort"/> (0 = a free port); discovery requests are answered on
    /// UDP <paramref name="udpPort"/> (-1 = no discovery). <paramref name="version"/> is the version it
    /// tells the configurator (null = this assembly's version).
    /// </summary>
    public void Start(int httpPort, int udpPort, string dataFolder, string adminPassword = "admin", string accessId = DefaultAccessId, string version = null)
    {
        if (Server != null)
            throw new InvalidOperationException("The controller is already running.");

        AccessId = accessId;
        Version = version ?? typeof(ControllerHost).Assembly.GetName().Version.ToString(3);
        // The catalogue is loaded once per process; one already loaded (tests load it themselves) stays.
        if (NamespaceBrowser.Languages == null)
            NamespaceBrowser.LoadNamespacesConfig();

        var server = new ControllerServer(dataFolder, Sessions);
        NORSAVANServerInstance.Server = server;
        AuthorizeAttribute.Authorizer = context => Sessions.Find(context) != null;
        try
        {
            server.Start(adminPassword);
            _configService = new ConfigService(this);
            _apiService = new ApiService(this);

            _listener = new TcpListener(IPAddress.Loopback, httpPort);
            _listener.Start();
            HttpPort = ((IPEndPoint)_listener.LocalEndpoint).Port;
            AbortSource = new CancellationTokenSource();
            HttpRunning = true;
            Task.Run(() => AcceptLoopAsync(_listener, AbortSource.Token));

            if (udpPort >= 0)
                _discovery = new DiscoveryResponder(udpPort, () => server.Configuration?.Name ?? string.Empty, () => server.License?.Username ?? string.Empty);
            Server = server;
        }
        catch
        {
            StopParts(server);
            throw;
        }
    }

    public void Stop()
    {
        ControllerServer server = Server;
        Server = null;
        if (server != null)
            StopParts(server);
    }

    private void StopParts(ControllerServer server)
    {
        AbortSource?.Cancel();
        _listener?.Stop();
        _listener = null;
        foreach (TcpClient client in _clients.Keys.ToList())
            client.Close();
        HttpRunning = false;
        _discovery?.Dispose();
        _discovery = null;
        server.StopAsync().GetAwaiter().GetResult();
        Sessions.Clear();
        if (NORSAVANServerInstance.Server == server)
            NORSAVANServerInstance.Server = null;
        AuthorizeAttribute.Authorizer = null;
    }

    private async Task AcceptLoopAsync(TcpListener listener, CancellationToken token)
    {
        while (!token.IsCancellationRequested)
        {
            TcpClient client;
            try
            {
                client = await listener.AcceptTcpClientAsync().ConfigureAwait(false);
            }
            catch (Exception) when (token.IsCancellationRequested)
            {
                return;
            }
            catch (SocketException)
            {
                continue;
            }

            client.SendBufferSize = HttpCommandBase.BufferSize;
            client.ReceiveBufferSize = HttpCommandBase.BufferSize;
            client.NoDelay = true;
            IPAddress ip = ((IPEndPoint)client.Client.RemoteEndPoint).Address;
            _clients[client] = true;
            _ = Task.Run(() =>
            {
                try
                {
                    using (Stream stream = client.GetStream())
                        BeginRec(stream, ip);
                }
                catch (Exception)
                {
                    // The client went away.
                }
                finally
                {
                    _clients.TryRemove(client, out _);
                    client.Close();
                }
            });
        }
    }

    /// <summary>
    /// One request of a connection (HttpServerBase.BeginRec calls it with CurrentContext set):
    /// the logins answer 401 themselves, "api/..." goes to ApiService, the rest to ConfigService.
    /// Only methods the service declares itself are callable. A changed tree is stored when the
    /// request is done.
    /// </summary>
    public override void BeginWebReceive(HttpRequest request, Stream stream)
    {
        ControllerServer server = Server;
        if (server == null)
        {
            request.SendUnavailable(stream);
            return;
        }

        try
        {
            if (string.Equals(request.Name, "api", StringComparison.OrdinalIgnoreCase))
            {
                if (_apiService.AnswerAsp(request, stream))
                    return;
                ApiService.Route(request);
                if (request.Name == nameof(ApiService.AccountLogin))
                    _apiService.AccountLogin(request, stream);
                else
                    Dispatch(_apiService, request, stream);
            }
            else if (request.Name == nameof(ConfigService.Login) || request.Name == ConfigService.LoginConfigRoute)
            {
                _configService.Login(request, stream, request.Name == ConfigService.LoginConfigRoute);
            }
            else
            {
                Dispatch(_configService, request, stream);
            }
        }
        finally
        {
            server.SaveIfChanged();
        }
    }

    private static void Dispatch(ServiceBase service, HttpRequest request, Stream stream)
    {
        bool declared = service.GetType()
            .GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
            .Any(x => x.Name == request.Name && !x.IsSpecialName);
        if (!declared)
        {
            request.SendNotFound(stream);
            return;
        }

        service.ProcessRequest(stream, request);
    }
}
