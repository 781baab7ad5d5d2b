// STAND-IN for the cloud directory: serves, on a loopback port, the REST routes the client calls.
//   GET api/NORSAVANClient/GetController?accessId=ID     → Controllers2 (JSSer, as ProfileSettings reads it)
//   GET api/bosclient/GetServerAddresses?accessId=ID     → ServerAddresses (NorsavanSerializer, as
//                                                           ConnectionProfile reads it)
// An access id the registry does not hold is answered 404 Not Found with no body.
// POST with a SOAPAction header → the SOAP 1.1 service (SoapService.cs).
using System.Net;
using System.Text;
using MelviLix.Helpers.Serialization;
using MelviLix.NORSAVANService;

namespace NORSAVANCloud;

public class CloudServer
{
    private readonly CloudRegistry _registry;
    private HttpListener _listener;
    public SoapService Soap => _soap ??= new SoapService(_registry); private SoapService _soap;

    public CloudServer(CloudRegistry registry)
    {
        _registry = registry ?? throw new ArgumentNullException(nameof(registry));
    }

    /// <summary>
    /// Base address while running, e.g. "http://localhost:49876/".
    /// </summary>
    public string Url { get; private set; }

    public bool IsRunning => _listener != null && _listener.IsListening;

    /// <summary>
    /// Starts listening on the loopback port, answering requests addressed to localhost or
    /// 127.0.0.1; throws HttpListenerException (SocketException under Mono) when the port is taken.
    /// </summary>
    public void Start(int port)
    {
        if (IsRunning) throw new InvalidOperationException("The cloud server is already running.");
        var url = $"http://localhost:{port}/";
        var listener = new HttpListener();
        listener.Prefixes.Add(url);
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        try
        {
            listener.Start();
        }
        catch (Exception)
        {
            listener.Close();
            throw;
        }

        _listener = listener;
        Url = url;
        Task.Run(() => AcceptLoopAsync(listener));
    }

    public void Stop()
    {
        var listener = _listener;
        _listener = null;
        if (listener == null) return;
        try
        {
            listener.Stop();
            listener.Close();
        }
        catch (ObjectDisposedException)
        {
        }
    }

    private async Task AcceptLoopAsync(HttpListener listener)
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await listener.GetContextAsync().ConfigureAwait(false);
            }
            catch (Exception) when (!listener.IsListening)
            {
                return;
            }
            catch (HttpListenerException)
            {
                continue;
            }

            _ = Task.Run(() => Handle(context));
        }
    }

    private void Handle(HttpListenerContext context)
    {
        var response = context.Response;
        try
        {
            var request = context.Request;
            var path = request.Url.AbsolutePath.TrimEnd('/');
            var accessId = request.QueryString["accessId"];
            if (SoapService.IsSoap(request)) { Soap.Serve(context); return; }
            if (request.HttpMethod != "GET")
            {
                Answer(response, HttpStatusCode.MethodNotAllowed, null);
                return;
            }

            if (path.Equals("/api/NORSAVANClient/GetController", StringComparison.OrdinalIgnoreCase))
            {
                var controller = _registry.Find(accessId);
                if (controller == null)
                {
                    Answer(response, HttpStatusCode.NotFound, null);
                    return;
                }

                var answer = new Controllers2
                {
                    ServerName = controller.ServerName,
                    AccessID = accessId,
                    LocalAddress = controller.LocalAddress,
                    PublicAddress = controller.PublicAddress,
                    GatewayAddress = controller.GatewayAddress,
                    PublicKey = controller.PublicKey,
                    LicenseStatus = License2Status.NotRegistered // the stand-in registers no licence (the enum's default would read Valid)
                };
                Answer(response, HttpStatusCode.OK, JSSer.Serialize(answer));
                return;
            }

            if (path.Equals("/api/bosclient/GetServerAddresses", StringComparison.OrdinalIgnoreCase))
            {
                var controller = _registry.Find(accessId);
                if (controller == null)
                {
                    Answer(response, HttpStatusCode.NotFound, null);
                    return;
                }

                var answer = new MelviLix.Data.ServerAddresses
                {
                    ServerAddress = controller.PublicAddress,
                    LocalAddress = controller.LocalAddress,
                    RemoteAccessAddress = controller.GatewayAddress,
                    PublicKey = controller.PublicKey
                };
                Answer(response, HttpStatusCode.OK, NorsavanSerializer.Serialize(answer));
                return;
            }

            Answer(response, HttpStatusCode.NotFound, null);
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Cloud: request failed. {ex}");
            try
            {
                Answer(response, HttpStatusCode.InternalServerError, null);
            }
            catch (Exception)
            {
            }
        }
    }

    private static void Answer(HttpListenerResponse response, HttpStatusCode status, string json)
    {
        response.StatusCode = (int)status;
        var body = json == null ? new byte[0] : Encoding.UTF8.GetBytes(json);
        if (json != null) response.ContentType = "application/json; charset=utf-8";
        response.ContentLength64 = body.Length;
        response.OutputStream.Write(body, 0, body.Length);
        response.Close();
    }
}
