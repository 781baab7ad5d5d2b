using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MelviLix.Drivers;
using MelviLix.Drivers.Common;
using MelviLix.Drivers.Discovery;
using MelviLix.Drivers.Matter;
using LineParser = MelviLix.Drivers.Parsers.LineParser;
using JsonObjectParser = MelviLix.Drivers.Parsers.JsonObjectParser;
using SimpleParser = MelviLix.Drivers.Parsers.SimpleParser;
using HttpFraming = MelviLix.Drivers.Parsers.HttpRequest;
using HttpRequest = MelviLix.Services.Http.HttpRequest;
using MelviLix.Node.Common;
using MelviLix.Services.Http;
using MelviLix.Services.Http.Attributes;
using Newtonsoft.Json.Linq;
using Xunit;

namespace NORSAVAN.Tests;

/// <summary>A line-echo TCP server as a device plugin writes one on NORSAVANTcpServer.</summary>
public class EchoTcpServer : NORSAVANTcpServer
{
    public EchoTcpServer(NodeBase device, int port = 0) : base(device, port) { LocalAddress = IPAddress.Loopback; }

    public override void BeginReceive(NetworkStream stream, TcpClient client)
    {
        var reader = new StreamReader(stream, Encoding.ASCII);
        string line;
        while ((line = reader.ReadLine()) != null)
            Send(stream, Encoding.ASCII.GetBytes("echo " + line + "\n"));
    }
}

public class EchoParams
{
    public string Name { get; set; }
    public int Level { get; set; }
}

/// <summary>A web service as the controller hosts them: methods by name, parameters from path, query or JSON body.</summary>
public class TestService : ServiceBase
{
    public override string BasePath => "API/test";
    public string Hello(string name) => "Hello " + name;
    public int Sum(string a, string b) => int.Parse(a) + int.Parse(b);
    public EchoParams Echo(EchoParams p) => new EchoParams { Name = p.Name.ToUpperInvariant(), Level = p.Level + 1 };
    [Authorize] public string Secret() => "granted";
    [Cached] public string Logo() => "svg";
}

public class TestHttpServer : HttpServerBase
{
    private readonly ServiceBase[] _services = { new TestService() };

    public override void BeginWebReceive(HttpRequest request, Stream stream)
    {
        var service = _services.FirstOrDefault(s => s.BasePath == request.Url);
        if (service == null) request.SendNotFound(stream);
        else service.ProcessRequest(stream, request);
    }
}

/// <summary>SSDP discovery of a device type; answers carry the device description URL.</summary>
public class TestUpnpDiscovery : DiscoveryUPNP
{
    private readonly int _port;
    public readonly BlockingCollection<string> Locations = new();
    public TestUpnpDiscovery(int port) { _port = port; }
    public override string RemoteAddress => "127.0.0.1"; // the loopback peer stands for the SSDP group
    public override int RemotePort => _port;
    public override string SearchString => "M-SEARCH * HTTP/1.1\r\nHOST: 239.255.255.250:1900\r\nMAN: \"ssdp:discover\"\r\nMX: 1\r\nST: urn:test:device:Lamp:1\r\n\r\n";

    public override void OnReceive(string data, IPEndPoint senderEndpoint)
    {
        var location = data.Split(new[] { "\r\n" }, StringSplitOptions.None)
            .FirstOrDefault(l => l.StartsWith("LOCATION:", StringComparison.OrdinalIgnoreCase));
        if (location != null) Locations.Add(location.Substring(9).Trim());
    }
}

/// <summary>A parser driver double: collects the packets the parser hands over.</summary>
public class ParserDriver : DriverBaseParser
{
    public readonly List<string> Packets = new();
    public ParserDriver(ParserBase parser) : base(new TestDevice()) { Parser = parser; }
    public override Task OnReceiveAsync(byte[] data) { Packets.Add(Encoding.ASCII.GetString(data)); return Task.CompletedTask; }
    protected override Task WriteItemAsync(QueueItem data, CancellationToken ct) => Task.CompletedTask;
    public override Task StartAsync() => Task.CompletedTask;
    public override Task StopAsync() => Task.CompletedTask;
    public async Task FeedAsync(params string[] chunks)
    {
        foreach (var chunk in chunks)
        {
            var bytes = Encoding.ASCII.GetBytes(chunk);
            await Parser.ParseAsync(this, bytes, bytes.Length);
        }
    }
}

public class StartBytesParser : ParserBase
{
    public override bool CheckStartBytes => true;
    public override byte[] StartBytes => new[] { (byte)'@', (byte)'>' };
    public override bool IsCommandComplete(byte[] buffer, int length) => EndsWith(buffer, new[] { (byte)';' }, length);
}

[Collection("ServerInstance")]
public class ServerDiscoveryTests
{
    private static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    private static async Task<string> RawRequestAsync(Stream stream, string request)
    {
        var bytes = Encoding.ASCII.GetBytes(request);
        stream.Write(bytes, 0, bytes.Length);
        var read = Task.Run(() => new StreamReader(stream, Encoding.UTF8).ReadToEnd());
        Assert.Same(read, await Task.WhenAny(read, Task.Delay(3000)));
        return read.Result;
    }

    private static async Task<string> HttpAsync(int port, string request)
    {
        using var client = new TcpClient();
        await client.ConnectAsync(IPAddress.Loopback, port);
        return await RawRequestAsync(client.GetStream(), request);
    }

    private static string Get(string path, string extra = "") => $"GET {path} HTTP/1.1\r\nHost: 127.0.0.1\r\n{extra}\r\n";

    [Fact]
    public async Task TcpServer_EchoesToTwoClients_SecondServerOnSamePortLogsError_StopRefuses()
    {
        using var srv = new ServerDouble();
        var device = new TestDevice().Hosted();
        var server = new EchoTcpServer(device);
        server.StartServer();
        Assert.NotEqual(0, server.Port);

        foreach (var name in new[] { "a", "b" })
        {
            using var client = new TcpClient();
            await client.ConnectAsync(IPAddress.Loopback, server.Port);
            var reader = new StreamReader(client.GetStream());
            var bytes = Encoding.ASCII.GetBytes(name + "\n");
            client.GetStream().Write(bytes, 0, bytes.Length);
            var line = reader.ReadLineAsync();
            Assert.Same(line, await Task.WhenAny(line, Task.Delay(3000)));
            Assert.Equal("echo " + name, await line);
        }
        Assert.Contains(srv.DebugLogs, d => d.Name == "Send" && d.Value == BitConverter.ToString(Encoding.ASCII.GetBytes("echo a\n")));

        var second = new EchoTcpServer(device, server.Port);
        second.StartServer();
        Assert.Contains(srv.DebugLogs, d => d.SourceType == MelviLix.Log.Data.DebugLogSourceType.Exception && d.Value.Contains("SocketException"));

        server.StopServer();
        second.StopServer();
        await Assert.ThrowsAnyAsync<SocketException>(() => new TcpClient().ConnectAsync(IPAddress.Loopback, server.Port));
    }

    [Fact]
    public async Task HttpServer_DispatchesByPathQueryAndJsonBody_Gives404And401_ServesHttps()
    {
        using var srv = new ServerDouble();
        var folder = Path.Combine(Path.GetTempPath(), "norsavan-cert-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        var previousAuthorizer = AuthorizeAttribute.Authorizer;
        var server = new TestHttpServer();
        try
        {
            var certificate = MakeCertificate(folder);
            var (httpPort, httpsPort) = (FreePort(), FreePort());
            server.StartServer(httpPort, httpsPort, certificate);
            Assert.True(server.HttpRunning && server.HttpsRunning);

            var hello = await HttpAsync(httpPort, Get("/API/test/Hello/World"));
            Assert.StartsWith("HTTP/1.1 200 OK", hello);
            Assert.Contains("Content-Type: application/json", hello);
            Assert.EndsWith("\r\n\r\n\"Hello World\"", hello);
            Assert.EndsWith("\r\n\r\n\"Hello a b\"", await HttpAsync(httpPort, Get("/API/test/Hello/a%20b")));
            Assert.EndsWith("\r\n\r\n\"svg\"", await HttpAsync(httpPort, "POST /API/test/Logo HTTP/1.1\r\nHost: x\r\nContent-Length: 2\r\n\r\n{}"));

            Assert.EndsWith("\r\n\r\n5", await HttpAsync(httpPort, Get("/API/test/Sum?a=2&b=3&_=123")));

            const string body = "{\"Name\":\"lamp\",\"Level\":3}";
            var echo = await HttpAsync(httpPort, $"POST /API/test/Echo HTTP/1.1\r\nHost: x\r\nContent-Type: application/json\r\nContent-Length: {body.Length}\r\n\r\n{body}");
            var json = JObject.Parse(echo.Substring(echo.IndexOf("\r\n\r\n", StringComparison.Ordinal) + 4));
            Assert.Equal(("LAMP", 4), ((string)json["Name"], (int)json["Level"]));

            Assert.Contains("Cache-Control: max-age=2592000, public", await HttpAsync(httpPort, Get("/API/test/Logo")));

            // harmless mistakes: unknown method, unknown service, missing parameter, no session
            Assert.StartsWith("HTTP/1.1 404 Not Found", await HttpAsync(httpPort, Get("/API/test/Missing")));
            Assert.StartsWith("HTTP/1.1 404 Not Found", await HttpAsync(httpPort, Get("/API/other/Hello/x")));
            Assert.StartsWith("HTTP/1.1 404 Not Found", await HttpAsync(httpPort, Get("/API/test/Sum?a=2")));
            AuthorizeAttribute.Authorizer = context => context.Authorization == "Bearer good";
            Assert.StartsWith("HTTP/1.1 401 Unauthorized", await HttpAsync(httpPort, Get("/API/test/Secret")));
            Assert.EndsWith("\"granted\"", await HttpAsync(httpPort, Get("/API/test/Secret", "Authorization: Bearer good\r\n")));

            // keep-alive: a second request on the same connection after the first response
            using (var client = new TcpClient())
            {
                await client.ConnectAsync(IPAddress.Loopback, httpPort);
                var stream = client.GetStream();
                var first = Encoding.ASCII.GetBytes(Get("/API/test/Hello/a", "Connection: keep-alive\r\n"));
                stream.Write(first, 0, first.Length);
                var head = new StringBuilder();
                while (!head.ToString().EndsWith("\r\n\r\n")) head.Append((char)stream.ReadByte());
                var length = int.Parse(head.ToString().Split('\n').First(l => l.StartsWith("Content-Length:")).Substring(15).Trim());
                var content = new byte[length];
                for (var got = 0; got < length;) got += stream.Read(content, got, length - got);
                Assert.Equal("\"Hello a\"", Encoding.UTF8.GetString(content));
                Assert.EndsWith("\"Hello b\"", await RawRequestAsync(stream, Get("/API/test/Hello/b")));
            }

            // HTTPS with the local certificate
            using (var client = new TcpClient())
            {
                await client.ConnectAsync(IPAddress.Loopback, httpsPort);
                using var tls = new SslStream(client.GetStream(), false, (_, cert, _, _) => cert?.GetCertHashString() == certificate.GetCertHashString());
                await tls.AuthenticateAsClientAsync("localhost");
                Assert.EndsWith("\"Hello tls\"", await RawRequestAsync(tls, Get("/API/test/Hello/tls")));
            }
        }
        finally
        {
            AuthorizeAttribute.Authorizer = previousAuthorizer;
            server.StopServer();
            Directory.Delete(folder, true);
        }
    }

    /// <summary>A self-signed certificate for localhost, made with openssl in <paramref name="folder"/>.</summary>
    private static X509Certificate2 MakeCertificate(string folder)
    {
        void Run(string args)
        {
            using var p = Process.Start(new ProcessStartInfo("openssl", args) { WorkingDirectory = folder, UseShellExecute = false, RedirectStandardError = true });
            var err = p.StandardError.ReadToEnd();
            p.WaitForExit();
            Assert.True(p.ExitCode == 0, err);
        }
        Run("req -x509 -newkey rsa:2048 -nodes -keyout key.pem -out cert.pem -subj /CN=localhost -days 1");
        Run("pkcs12 -export -in cert.pem -inkey key.pem -out cert.pfx -passout pass:test -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1");
        return new X509Certificate2(Path.Combine(folder, "cert.pfx"), "test", X509KeyStorageFlags.Exportable);
    }

    [Fact]
    public async Task Upnp_SearchReachesPeer_AnswersParsed_StartAfterStopSearchesAgain()
    {
        using var srv = new ServerDouble();
        using var peer = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        var device = new TestDevice().Hosted();
        var discovery = new TestUpnpDiscovery(((IPEndPoint)peer.Client.LocalEndPoint).Port);
        device.InitDiscovery(discovery);

        for (var run = 0; run < 2; run++)
        {
            discovery.Start();
            Assert.True(discovery.Working);
            var receive = peer.ReceiveAsync();
            Assert.Same(receive, await Task.WhenAny(receive, Task.Delay(3000)));
            var received = await receive;
            var search = Encoding.ASCII.GetString(received.Buffer);
            Assert.StartsWith("M-SEARCH * HTTP/1.1\r\n", search);
            Assert.Contains("ST: urn:test:device:Lamp:1", search);
            foreach (var answer in new[]
            {
                $"HTTP/1.1 200 OK\r\nST: urn:test:device:Lamp:1\r\nLOCATION: http://10.0.0.{run + 7}/desc.xml\r\n\r\n",
                "HTTP/1.1 200 OK\r\nST: urn:test:device:Lamp:1\r\n\r\n", // no location: ignored
                $"HTTP/1.1 200 OK\r\nLocation: http://10.0.0.{run + 8}/desc.xml\r\n\r\n",
            })
            {
                var bytes = Encoding.ASCII.GetBytes(answer);
                await peer.SendAsync(bytes, bytes.Length, received.RemoteEndPoint);
            }
            Assert.True(discovery.Locations.TryTake(out var first, 2000));
            Assert.True(discovery.Locations.TryTake(out var second, 2000));
            Assert.Equal(new[] { $"http://10.0.0.{run + 7}/desc.xml", $"http://10.0.0.{run + 8}/desc.xml" }, new[] { first, second });
            discovery.Stop();
            Assert.False(discovery.Working);
            while (peer.Available > 0) { IPEndPoint any = null; peer.Receive(ref any); }
        }
    }

    [Fact]
    public void WakeOnLan_SendsMagicPacketToBroadcastPort7_BadOrMissingMacGivesTheCodesMessage()
    {
        using var srv = new ServerDouble();
        var device = new TestDevice().Hosted();
        var packets = new List<byte[]>();
        PrivateMounts.RunInOwnNetwork(() =>
        {
            using var receiver = new UdpClient(new IPEndPoint(IPAddress.Any, 7));
            receiver.Client.ReceiveTimeout = 3000;
            foreach (var mac in new[] { "01:23:45:67:89:AB", "01-23-45-67-89-ab" })
            {
                MelviLix.Drivers.Helpers.WakeUpOnLan.WakeUp(device.Host, mac);
                IPEndPoint from = null;
                packets.Add(receiver.Receive(ref from));
            }
        });
        var expected = Enumerable.Repeat((byte)0xFF, 6).Concat(Enumerable.Repeat(new byte[] { 0x01, 0x23, 0x45, 0x67, 0x89, 0xAB }, 16).SelectMany(b => b)).ToArray();
        Assert.All(packets, p => Assert.Equal(expected, p));
        Assert.Equal(2, packets.Count);

        MelviLix.Drivers.Helpers.WakeUpOnLan.WakeUp(device.Host, "00:11:22:33:44");
        MelviLix.Drivers.Helpers.WakeUpOnLan.WakeUp(device.Host, "");
        Assert.Equal(new[] { "MAC Address must contain 6 bytes separated by colon.", "MAC Address must be specified" },
            srv.DeviceLog.Where(m => m.Type == MelviLix.Log.Common.MessageType.Error).Select(m => m.Text));
    }

    [Fact]
    public void Matter_CommandJson_RequestMapping_Arguments()
    {
        var mapper = new RequestResponseMapper();
        var id1 = mapper.GenerateRequestId();
        var id2 = mapper.GenerateRequestId();
        Assert.Equal(("1", "2"), (id1, id2));
        var setConfig = new CommandMessage(id1, "set_wifi_credentials", new Dictionary<string, object> { ["ssid"] = "home", ["payload"] = null });
        var ping = new CommandMessage(id2, "server_info");
        mapper.AddRequest(id1, setConfig);
        mapper.AddRequest(id2, ping);
        Assert.Same(setConfig, mapper.GetRequestFromResponse("1"));
        Assert.Null(mapper.GetRequestFromResponse("99"));

        var json = JObject.Parse(MatterJsonHelper.AssembleJsonPackage(setConfig));
        Assert.Equal(("1", "set_wifi_credentials", "home"), ((string)json["message_id"], (string)json["command"], (string)json["args"]["ssid"]));
        Assert.Equal(JTokenType.Object, json["args"]["payload"].Type);
        Assert.False(JObject.Parse(MatterJsonHelper.AssembleJsonPackage(ping)).ContainsKey("args"));

        Assert.Equal("home", setConfig.GetArgument<string>("ssid"));
        Assert.Contains("Argument 'node_id' is missing for command 'set_wifi_credentials'", Assert.Throws<CommandMessageArgumentReadException>(() => setConfig.GetArgument<int>("node_id")).Message);
        Assert.Contains("as 'Int32'", Assert.Throws<CommandMessageArgumentReadException>(() => setConfig.GetArgument<int>("ssid")).Message);

        Assert.Equal(new Dictionary<string, object> { ["name"] = "lamp", ["level"] = 3 }, MatterJsonHelper.ObjectToDictionary(new EchoParams { Name = "lamp", Level = 3 }));
        Assert.Equal(5, JToken.Parse("5").To<int>());
        Assert.Equal(0, JValue.CreateNull().To<int>());
        Assert.Throws<MatterObjectSerializationException>(() => JToken.Parse("\"x\"").To<int>());

        // the mapper keeps the last 1000 requests
        for (var n = 0; n < 999; n++) mapper.AddRequest(mapper.GenerateRequestId(), ping);
        Assert.Null(mapper.GetRequestFromResponse("1"));
        Assert.Same(ping, mapper.GetRequestFromResponse("2"));
    }

    [Theory]
    [InlineData(255, 0, 0, 0.6400, 0.3300)]
    [InlineData(0, 255, 0, 0.3000, 0.6000)]
    [InlineData(0, 0, 255, 0.1500, 0.0600)]
    [InlineData(255, 255, 255, 0.3127, 0.3290)]
    public void Cie1931_SrgbPrimariesAndWhiteGiveTheirChromaticity(double r, double g, double b, double x, double y)
    {
        var xy = CIE1931Converter.RGBToCIE1931XY(r, g, b);
        Assert.Equal(x, xy.x, 3);
        Assert.Equal(y, xy.y, 3);
    }

    [Fact]
    public async Task Parsers_FramePackets()
    {
        var line = new ParserDriver(new LineParser(new[] { (byte)'\r', (byte)'\n' }));
        await line.FeedAsync("ON\r", "\nOFF\r\nLEV", "EL 5\r\n");
        Assert.Equal(new[] { "ON\r\n", "OFF\r\n", "LEVEL 5\r\n" }, line.Packets);

        var json = new ParserDriver(new JsonObjectParser());
        await json.FeedAsync("{\"a\":{\"b\":1}", ",\"c\":2}", "{\"d\":3}", "{\"t\":\"}\"}");
        Assert.Equal(new[] { "{\"a\":{\"b\":1},\"c\":2}", "{\"d\":3}", "{\"t\":\"}\"}" }, json.Packets);

        var simple = new ParserDriver(new SimpleParser());
        await simple.FeedAsync("abc", "de");
        Assert.Equal(new[] { "abc", "de" }, simple.Packets);

        var http = new ParserDriver(new HttpFraming());
        await http.FeedAsync("HTTP/1.1 200 OK\r\nContent-Length: 5\r\n\r\nhel", "lo", "HTTP/1.1 204 No Content\r\n\r\n", "HTTP/1.1 200 OK\r\nContent-Length:2\r\n\r\nhi");
        Assert.Equal(new[] { "HTTP/1.1 200 OK\r\nContent-Length: 5\r\n\r\nhello", "HTTP/1.1 204 No Content\r\n\r\n", "HTTP/1.1 200 OK\r\nContent-Length:2\r\n\r\nhi" }, http.Packets);

        var start = new ParserDriver(new StartBytesParser());
        await start.FeedAsync("xx@>A;", "@x@>B;", "x@>C;");
        Assert.Equal(new[] { "@>A;", "@>B;", "@>C;" }, start.Packets);
    }
}
