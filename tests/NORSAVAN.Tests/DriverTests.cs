using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MelviLix.Drivers;
using MelviLix.Drivers.Common;
using MelviLix.Drivers.Parsers;
using MelviLix.Drivers.SendQueue;
using MelviLix.Helpers.Instance;
using MelviLix.Interfaces;
using MelviLix.Log.Common;
using MelviLix.Log.Data;
using MelviLix.Node.Common;
using Xunit;

namespace NORSAVAN.Tests;

/// <summary>Tests that set NORSAVANServerInstance.Server or DebugLog.DebugEnabled run here, one at a time.</summary>
[CollectionDefinition("ServerInstance", DisableParallelization = true)]
public class ServerInstanceCollection
{
}

/// <summary>
/// Test double of the controller (IServer) for the members the device paths call: the device log,
/// the debug log, the data folder and the configuration-loading flag; other members answer default.
/// </summary>
public sealed class ServerDouble : RealProxy, IDisposable
{
    public readonly ConcurrentQueue<(MessageType Type, string Path, string Text)> DeviceLog = new();
    public readonly ConcurrentQueue<DebugLog> DebugLogs = new();
    public readonly string AppDir = Path.Combine(Path.GetTempPath(), "norsavan-srv-" + Guid.NewGuid().ToString("N"));
    public bool ConfigurationLoading;
    public readonly IServer Server;
    private readonly IServer _previous;
    private readonly bool _previousDebug;

    public ServerDouble() : base(typeof(IServer))
    {
        Directory.CreateDirectory(AppDir);
        Server = (IServer)GetTransparentProxy();
        _previous = NORSAVANServerInstance.Server;
        _previousDebug = DebugLog.DebugEnabled;
        NORSAVANServerInstance.Server = Server;
        DebugLog.DebugEnabled = true;
    }

    public override IMessage Invoke(IMessage msg)
    {
        var call = (IMethodCallMessage)msg;
        var a = call.Args;
        object result = null;
        switch (call.MethodName)
        {
            case "LogDeviceMessage": DeviceLog.Enqueue(((MessageType)a[0], (string)a[2], (string)a[3])); break;
            case "LogMessage": if (a[0] is DebugLog d) DebugLogs.Enqueue(d); break;
            case "GetAppDataDir": case "get_AppDir": result = AppDir; break;
            case "get_ConfigurationLoading": result = ConfigurationLoading; break;
            default:
                var type = ((System.Reflection.MethodInfo)call.MethodBase).ReturnType;
                result = type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type)
                    : typeof(Task).IsAssignableFrom(type) ? Task.CompletedTask : null;
                break;
        }
        return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
    }

    /// <summary>Waits (bounded) until the device log holds a message containing <paramref name="text"/>.</summary>
    public void WaitDeviceLog(string text, int ms = 2000) =>
        Assert.True(SpinWait.SpinUntil(() => DeviceLog.Any(m => m.Text.Contains(text)), ms),
            $"device log lacks \"{text}\": " + string.Join(" | ", DeviceLog.Select(m => m.Text)));

    public void Dispose()
    {
        NORSAVANServerInstance.Server = _previous;
        DebugLog.DebugEnabled = _previousDebug;
        try { Directory.Delete(AppDir, true); } catch (IOException) { }
    }
}

/// <summary>A device node whose driver the test sets; it reports connect events.</summary>
public class TestDevice : NodeBaseDevice
{
    public IDriver TestDriver;
    public override IDriver Driver => TestDriver;
    public readonly SemaphoreSlim ConnectedSignal = new(0);

    public TestDevice()
    {
        ConnectEvent += () => ConnectedSignal.Release();
    }

    /// <summary>Places the device as node "Dev" below a root and initialises it.</summary>
    public TestDevice Hosted(string name = "Dev")
    {
        var root = new NodeHost();
        var host = new NodeHost { Name = name, Parent = root, NodeObject = this };
        root.Nodes.Add(host);
        Init(host);
        return this;
    }

    public async Task WaitConnectedAsync(int ms = 3000)
    {
        Assert.True(await ConnectedSignal.WaitAsync(ms), "device did not report a connection");
    }
}

/// <summary>Loopback TCP peer: accepts connections and reads lines.</summary>
public sealed class TcpPeer : IDisposable
{
    public readonly TcpListener Listener = new(IPAddress.Loopback, 0);
    public int Port => ((IPEndPoint)Listener.LocalEndpoint).Port;
    public TcpPeer() { Listener.Start(); }

    public async Task<(TcpClient Client, StreamReader Reader)> AcceptAsync(int ms = 3000)
    {
        var accept = Listener.AcceptTcpClientAsync();
        Assert.Same(accept, await Task.WhenAny(accept, Task.Delay(ms)));
        var client = accept.Result;
        return (client, new StreamReader(client.GetStream(), Encoding.ASCII));
    }

    public static async Task<string> ReadLineAsync(StreamReader reader, int ms = 3000)
    {
        var line = reader.ReadLineAsync();
        Assert.Same(line, await Task.WhenAny(line, Task.Delay(ms)));
        return line.Result;
    }

    public static void Send(TcpClient client, string text)
    {
        var bytes = Encoding.ASCII.GetBytes(text);
        client.GetStream().Write(bytes, 0, bytes.Length);
    }

    public void Dispose() => Listener.Stop();
}

/// <summary>A line-based TCP device driver as a plugin writes one: an "ACK" line acknowledges the last item.</summary>
public class LineTcpDriver : NORSAVANTcpClient
{
    public readonly BlockingCollection<string> Received = new();
    public bool Cyclic;
    public QueueItem Poll;

    public LineTcpDriver(NodeBaseDevice device, int port) : base(device, "127.0.0.1", port)
    {
        Parser = new LineParser(new byte[] { (byte)'\n' });
    }

    public override bool CyclicalRead => Cyclic;
    public override int ReadDelay => Cyclic ? 20 : 0;
    public override System.Collections.Generic.List<QueueItem> GetReadItems() => [Poll];
    public override Task StartAsync() => Task.CompletedTask;
    public override Task StopAsync() => Task.CompletedTask;

    public override async Task OnReceiveAsync(byte[] data)
    {
        var line = Encoding.ASCII.GetString(data).TrimEnd('\n');
        if (line == "ACK" && await GetLastPacketAsync() is QueueItemAck ack)
            await ack.OnAckAsync();
        else
            Received.Add(line);
    }
}

/// <summary>An item that waits for the device's ACK before the queue sends the next one.</summary>
public class AckItem : QueueItemAck
{
    public AckItem(string text) { Name = text; Data = Encoding.ASCII.GetBytes(text + "\n"); }
    public override double AckTimeout => 2000;
}

public class CommandItem : QueueItem
{
    public CommandItem(string text) : base(text, Encoding.ASCII.GetBytes(text + "\n")) { }
}

public class TestUdpDriver : NORSAVANUdpClient
{
    public readonly BlockingCollection<(string Text, IPEndPoint From)> Received = new();
    public TestUdpDriver(NodeBaseDevice device, int remotePort, int localPort = 0) : base(device, "127.0.0.1", remotePort, localPort) { }
    public override Task StartAsync() => Task.CompletedTask;
    public override Task StopAsync() => Task.CompletedTask;
    public override Task OnReceiveAsync(byte[] data, int length, IPEndPoint senderAddress)
    {
        Received.Add((Encoding.ASCII.GetString(data, 0, length), senderAddress));
        return Task.CompletedTask;
    }
}

public class TestWebSocketDriver : NORSAVANWebSocketClient
{
    public readonly BlockingCollection<string> Received = new();
    public TestWebSocketDriver(NodeBaseDevice device, string uri) : base(device, uri) { }
    public override Task StartAsync() => Task.CompletedTask;
    public override Task StopAsync() => Task.CompletedTask;
    public override Task OnReceiveAsync(byte[] data)
    {
        Received.Add(Encoding.UTF8.GetString(data));
        return Task.CompletedTask;
    }
}

public class TestHttpJsonDriver : NORSAVANHttpClientJson
{
    private readonly string _baseUri;
    public TestHttpJsonDriver(NodeBaseDevice device, string baseUri) : base(device) { _baseUri = baseUri; }
    public override string BaseUri => _baseUri;
}

/// <summary>Loopback HTTP peer on a free port (HttpListener).</summary>
public sealed class HttpPeer : IDisposable
{
    public readonly HttpListener Listener = new();
    public readonly int Port;

    public HttpPeer()
    {
        for (var attempt = 0; ; attempt++)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Listener.Prefixes.Add($"http://127.0.0.1:{Port}/");
            try { Listener.Start(); return; }
            catch (HttpListenerException) when (attempt < 5) { Listener.Prefixes.Clear(); }
        }
    }

    public string Url => $"http://127.0.0.1:{Port}/";

    public async Task<HttpListenerContext> NextAsync(int ms = 3000)
    {
        var next = Listener.GetContextAsync();
        Assert.Same(next, await Task.WhenAny(next, Task.Delay(ms)));
        return next.Result;
    }

    public static void Answer(HttpListenerContext ctx, int status, string json)
    {
        ctx.Response.StatusCode = status;
        ctx.Response.ContentType = "application/json";
        var bytes = Encoding.UTF8.GetBytes(json ?? "");
        ctx.Response.ContentLength64 = bytes.Length;
        ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
        ctx.Response.Close();
    }

    public void Dispose() { try { Listener.Stop(); Listener.Close(); } catch (ObjectDisposedException) { } }
}

/// <summary>Loopback WebSocket peer (RFC 6455 server side over a TcpListener; Mono's HttpListener has no WebSocket upgrade).</summary>
public sealed class WsPeer : IDisposable
{
    private readonly TcpPeer _tcp = new();
    private Stream _stream;
    public int Port => _tcp.Port;

    public async Task AcceptAsync()
    {
        var (client, reader) = await _tcp.AcceptAsync();
        string line, key = null;
        while (!string.IsNullOrEmpty(line = await TcpPeer.ReadLineAsync(reader)))
            if (line.StartsWith("Sec-WebSocket-Key:", StringComparison.OrdinalIgnoreCase)) key = line.Substring(18).Trim();
        var accept = Convert.ToBase64String(System.Security.Cryptography.SHA1.Create()
            .ComputeHash(Encoding.ASCII.GetBytes(key + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
        _stream = client.GetStream();
        Write(Encoding.ASCII.GetBytes("HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n\r\n"));
    }

    /// <summary>Reads one (masked, unfragmented) client frame's payload.</summary>
    public async Task<string> ReceiveAsync(int ms = 3000)
    {
        var read = Task.Run(() =>
        {
            var head = ReadExactly(2);
            long len = head[1] & 0x7F;
            if (len == 126) { var l = ReadExactly(2); len = (l[0] << 8) | l[1]; }
            var mask = ReadExactly(4);
            var payload = ReadExactly((int)len);
            for (var i = 0; i < payload.Length; i++) payload[i] ^= mask[i % 4];
            return Encoding.UTF8.GetString(payload);
        });
        Assert.Same(read, await Task.WhenAny(read, Task.Delay(ms)));
        return read.Result;
    }

    public void SendText(string text)
    {
        var payload = Encoding.UTF8.GetBytes(text);
        Write(new byte[] { 0x81, (byte)payload.Length }.Concat(payload).ToArray());
    }

    /// <summary>Sends a close frame (1000) and ends the connection.</summary>
    public void Close()
    {
        Write(new byte[] { 0x88, 0x02, 0x03, 0xE8 });
        _stream.Close();
    }

    private void Write(byte[] bytes) => _stream.Write(bytes, 0, bytes.Length);

    private byte[] ReadExactly(int count)
    {
        var buffer = new byte[count];
        for (var read = 0; read < count;)
        {
            var n = _stream.Read(buffer, read, count - read);
            if (n <= 0) throw new EndOfStreamException();
            read += n;
        }
        return buffer;
    }

    public void Dispose() { _stream?.Dispose(); _tcp.Dispose(); }
}

/// <summary>Driver double that counts connects and disconnects.</summary>
public class CountingDriver : IDriver
{
    public int Connects, Disconnects;
    public Task ConnectAsync() { Interlocked.Increment(ref Connects); return Task.CompletedTask; }
    public Task DisconnectAsync() { Interlocked.Increment(ref Disconnects); return Task.CompletedTask; }
}

/// <summary>A device's UDP discovery: each answer names a device address.</summary>
public class TestDiscovery : MelviLix.Drivers.Discovery.DiscoveryUDP
{
    private readonly int _port;
    public TestDiscovery(int port) { _port = port; }
    public override string RemoteAddress => "127.0.0.1";
    public override int RemotePort => _port;
    public override byte[] SearchPacket => Encoding.ASCII.GetBytes("WHO");
    public override int WaitTime => 300;
    public override void OnResponse(byte[] data, IPEndPoint senderEndpoint) =>
        Driver.OnDiscovery(new MelviLix.Drivers.Discovery.DiscoveryData { Address = Encoding.ASCII.GetString(data) });
}

public class TestSMBusDriver : BOSSMBusClient
{
    public TestSMBusDriver(NodeBaseDevice device, string bus, int address) : base(device, bus, address) { }
    public override Task StartAsync() => Task.CompletedTask;
    public override Task StopAsync() => Task.CompletedTask;
}

/// <summary>The SMBus bus device stand-in (stubs/SMBusDevice): a FUSE file i2c-1 in a temporary folder.</summary>
public sealed class SMBusDeviceStandIn : IDisposable
{
    public readonly string Folder = Path.Combine(Path.GetTempPath(), "norsavan-i2c-" + Guid.NewGuid().ToString("N"));
    public string Bus => Path.Combine(Folder, "i2c-1");
    private readonly System.Diagnostics.Process _process;

    public SMBusDeviceStandIn(int address, [System.Runtime.CompilerServices.CallerFilePath] string here = "")
    {
        Directory.CreateDirectory(Folder);
        var script = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(here), "..", "..", "stubs", "SMBusDevice", "smbus_device.py"));
        _process = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("/usr/bin/python3", $"\"{script}\" \"{Folder}\" --address {address}")
        { UseShellExecute = false, RedirectStandardError = true });
        Assert.True(SpinWait.SpinUntil(() => File.Exists(Bus) || _process.HasExited, 5000) && File.Exists(Bus),
            "SMBus stand-in did not mount: " + (_process.HasExited ? _process.StandardError.ReadToEnd() : ""));
    }

    public void Dispose()
    {
        using (var umount = System.Diagnostics.Process.Start("umount", $"\"{Folder}\"")) umount.WaitForExit();
        if (!_process.WaitForExit(3000)) _process.Kill();
        try { Directory.Delete(Folder); } catch (IOException) { }
    }
}

public class TestSerialDriver : NORSAVANSerialClient
{
    public readonly BlockingCollection<string> Received = new();
    public TestSerialDriver(NodeBaseDevice device, string port)
        : base(device, port, 9600, 8, System.IO.Ports.Parity.None, System.IO.Ports.StopBits.One, System.IO.Ports.Handshake.None)
    {
        Parser = new LineParser(new[] { (byte)'\n' });
    }
    public override Task StartAsync() => Task.CompletedTask;
    public override Task StopAsync() => Task.CompletedTask;
    public override Task OnReceiveAsync(byte[] data) { Received.Add(Encoding.ASCII.GetString(data).TrimEnd('\n')); return Task.CompletedTask; }
}

/// <summary>
/// The serial driver's run, played in a child process that has the modem-line stand-in
/// (stubs/SerialModemLines) preloaded, against the pty whose master the test holds.
/// </summary>
public static class SerialScenario
{
    public static void Run(string port) => RunAsync(port).GetAwaiter().GetResult();

    private static async Task RunAsync(string port)
    {
        using var server = new ServerDouble();
        var device = new TestDevice { Enabled = true }.Hosted();
        var driver = new TestSerialDriver(device, port);
        device.TestDriver = driver;
        await device.ConnectAsync();
        await device.WaitConnectedAsync();
        Console.WriteLine("CONNECTED");
        driver.Enqueue(new RawQueueItem("one", Encoding.ASCII.GetBytes("one\n")));
        driver.Enqueue(new CommandItem("two"));
        Console.WriteLine(driver.Received.TryTake(out var line, 8000) ? "RECEIVED " + line : "NOTHING RECEIVED");
        await device.DisconnectAsync();
        Console.WriteLine("CONNECTED AFTER DISCONNECT " + device.Connected);

        var missing = new TestDevice { Enabled = true }.Hosted("Missing");
        missing.TestDriver = new TestSerialDriver(missing, "/dev/ttyNOPE0");
        await missing.ConnectAsync();
        server.WaitDeviceLog("[ErrorConnecting] Open: Port /dev/ttyNOPE0 is not available.");
        Console.WriteLine("MISSING PORT REPORTED");
        await missing.DisconnectAsync();
    }
}

[Collection("ServerInstance")]
public class DriverTests
{
    private static byte[] Line(string s) => Encoding.ASCII.GetBytes(s + "\n");

    [Fact]
    public async Task Tcp_QueueSendsItemsInOrder_ParserSplitsLines_RefusedPortLogsError()
    {
        using var server = new ServerDouble();
        using var peer = new TcpPeer();
        var device = new TestDevice { Enabled = true }.Hosted();
        var driver = new LineTcpDriver(device, peer.Port);
        device.TestDriver = driver;

        await device.ConnectAsync();
        var (client, reader) = await peer.AcceptAsync();
        await device.WaitConnectedAsync();
        Assert.True(device.Connected);

        driver.Enqueue(new RawQueueItem("one", Line("one")));
        await driver.WriteAsync("two", Line("two"));
        Assert.Equal("one", await TcpPeer.ReadLineAsync(reader));
        Assert.Equal("two", await TcpPeer.ReadLineAsync(reader));

        TcpPeer.Send(client, "a\nb");
        TcpPeer.Send(client, "c\n");
        Assert.True(driver.Received.TryTake(out var first, 2000));
        Assert.True(driver.Received.TryTake(out var second, 2000));
        Assert.Equal(new[] { "a", "bc" }, new[] { first, second });
        Assert.Contains(server.DebugLogs, d => d.SourceType == DebugLogSourceType.Write && d.Name == "one" && d.Path == "Dev");

        await device.DisconnectAsync();
        Assert.False(device.Connected);
        client.Close();

        // a refused port: no connection, the reason reaches the device log
        var refused = new TestDevice { Enabled = true }.Hosted("Refused");
        var closedPort = new TcpPeer(); var port = closedPort.Port; closedPort.Dispose();
        refused.TestDriver = new LineTcpDriver(refused, port);
        await refused.ConnectAsync();
        server.WaitDeviceLog("[ErrorConnecting] Open:");
        Assert.False(refused.Connected);
        await refused.DisconnectAsync();
    }

    [Fact]
    public async Task Queue_AckItemHoldsLaterItems_EnqueueReadAndCyclicReadsReachPeer()
    {
        using var server = new ServerDouble();
        using var peer = new TcpPeer();
        var device = new TestDevice { Enabled = true }.Hosted();
        var driver = new LineTcpDriver(device, peer.Port) { Cyclic = true, Poll = new CommandItem("poll") };
        device.TestDriver = driver;
        await device.ConnectAsync();
        var (client, reader) = await peer.AcceptAsync();
        await device.WaitConnectedAsync();

        // cyclic reads start once connected
        Assert.Equal("poll", await TcpPeer.ReadLineAsync(reader));
        Assert.Equal("poll", await TcpPeer.ReadLineAsync(reader));
        await device.DisconnectAsync();
        client.Close();

        // cyclic reads end with their connection: none on the next one, where the queue rules are seen
        driver.Cyclic = false;
        await device.ConnectAsync();
        (client, reader) = await peer.AcceptAsync();
        await device.WaitConnectedAsync();
        driver.Enqueue(new AckItem("first"));
        driver.Enqueue(new CommandItem("second"));
        driver.EnqueueRead(new CommandItem("third"));
        Assert.Equal("first", await TcpPeer.ReadLineAsync(reader));
        var next = TcpPeer.ReadLineAsync(reader, 2500);
        await Task.Delay(300);
        Assert.False(next.IsCompleted, "the queue sent on before the device acknowledged");
        TcpPeer.Send(client, "ACK\n");
        Assert.Equal("second", await next);
        Assert.Equal("third", await TcpPeer.ReadLineAsync(reader));
        await device.DisconnectAsync();
        client.Close();
    }

    [Fact]
    public async Task Tcp_PeerDropsConnection_DriverReportsDropAndReconnects()
    {
        using var server = new ServerDouble();
        using var peer = new TcpPeer();
        var device = new TestDevice { Enabled = true }.Hosted();
        var driver = new LineTcpDriver(device, peer.Port);
        device.TestDriver = driver;
        await device.ConnectAsync();
        var (client, _) = await peer.AcceptAsync();
        await device.WaitConnectedAsync();

        client.Close();
        Assert.True(SpinWait.SpinUntil(() => !device.Connected, 2000), "drop not noticed");
        var (again, reader) = await peer.AcceptAsync(5000);
        await device.WaitConnectedAsync();
        driver.Enqueue(new RawQueueItem("after", Line("after")));
        Assert.Equal("after", await TcpPeer.ReadLineAsync(reader));
        await device.DisconnectAsync();
        again.Close();
    }

    [Fact]
    public async Task Udp_SendsDatagramsInOrder_ReceivesReplies_PortInUseLogsError()
    {
        using var server = new ServerDouble();
        using var peer = new UdpClient();
        peer.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, false);
        peer.Client.Bind(new IPEndPoint(IPAddress.Loopback, 0));
        var peerPort = ((IPEndPoint)peer.Client.LocalEndPoint).Port;
        var device = new TestDevice { Enabled = true }.Hosted();
        var driver = new TestUdpDriver(device, peerPort);
        device.TestDriver = driver;
        await device.ConnectAsync();
        await device.WaitConnectedAsync();

        driver.Enqueue(new RawQueueItem("one", Encoding.ASCII.GetBytes("one")));
        driver.Enqueue(new CommandItem("two"));
        var first = await peer.ReceiveAsync();
        var second = await peer.ReceiveAsync();
        Assert.Equal("one", Encoding.ASCII.GetString(first.Buffer));
        Assert.Equal("two\n", Encoding.ASCII.GetString(second.Buffer));

        var reply = Encoding.ASCII.GetBytes("status=1");
        await peer.SendAsync(reply, reply.Length, new IPEndPoint(IPAddress.Loopback, first.RemoteEndPoint.Port));
        Assert.True(driver.Received.TryTake(out var got, 2000));
        Assert.Equal("status=1", got.Text);
        Assert.Equal(peerPort, got.From.Port);
        await device.DisconnectAsync();
        Assert.False(device.Connected);

        // a local port already taken: the open fails with the reason in the device log
        var busy = new TestDevice { Enabled = true }.Hosted("Busy");
        busy.TestDriver = new TestUdpDriver(busy, peerPort, localPort: peerPort);
        await busy.ConnectAsync();
        server.WaitDeviceLog("[ErrorConnecting] OpenAsync:");
        Assert.False(busy.Connected);
        await busy.DisconnectAsync();
    }

    [Fact]
    public async Task WebSocket_SendsAndReceivesMessages_NoticesDroppedServer_RefusedPortLogsError()
    {
        using var server = new ServerDouble();
        using var peer = new WsPeer();
        var device = new TestDevice { Enabled = true }.Hosted();
        var driver = new TestWebSocketDriver(device, $"ws://127.0.0.1:{peer.Port}/ws");
        device.TestDriver = driver;
        await device.ConnectAsync();
        await peer.AcceptAsync();
        await device.WaitConnectedAsync();

        driver.Enqueue(new RawQueueItem("on", Encoding.UTF8.GetBytes("{\"on\":true}")));
        driver.Enqueue(new RawQueueItem("off", Encoding.UTF8.GetBytes("{\"on\":false}")));
        Assert.Equal("{\"on\":true}", await peer.ReceiveAsync());
        Assert.Equal("{\"on\":false}", await peer.ReceiveAsync());
        peer.SendText("{\"level\":7}");
        Assert.True(driver.Received.TryTake(out var got, 2000));
        Assert.Equal("{\"level\":7}", got);

        // the server goes away: the driver reports the drop
        peer.Close();
        Assert.True(SpinWait.SpinUntil(() => !device.Connected, 3000), "dropped server not noticed");
        await device.DisconnectAsync();

        var refused = new TestDevice { Enabled = true }.Hosted("Refused");
        var closed = new TcpPeer(); var port = closed.Port; closed.Dispose();
        refused.TestDriver = new TestWebSocketDriver(refused, $"ws://127.0.0.1:{port}/ws");
        await refused.ConnectAsync();
        server.WaitDeviceLog("[ErrorConnecting]", 6000);
        Assert.False(refused.Connected);
        await refused.DisconnectAsync();
    }

    [Fact]
    public async Task HttpJson_GetAndPostReachPeer_404AndRefusedGiveNullAndDrop()
    {
        using var server = new ServerDouble();
        using var peer = new HttpPeer();
        var device = new TestDevice { Enabled = true }.Hosted();
        var driver = new TestHttpJsonDriver(device, peer.Url);
        device.TestDriver = driver;
        await device.ConnectAsync();

        var get = driver.GetJsonAsync("state", new System.Collections.Specialized.NameValueCollection { ["zone"] = "2" });
        var ctx = await peer.NextAsync();
        Assert.Equal("/state?zone=2", ctx.Request.RawUrl);
        Assert.Contains("application/json", ctx.Request.Headers["Accept"]);
        HttpPeer.Answer(ctx, 200, "{\"power\":true}");
        Assert.Equal("{\"power\":true}", await get);
        Assert.True(device.Connected);

        var post = driver.PostJsonAsync("set", "{\"level\":5}");
        ctx = await peer.NextAsync();
        Assert.Equal("POST", ctx.Request.HttpMethod);
        Assert.Equal("{\"level\":5}", new StreamReader(ctx.Request.InputStream).ReadToEnd());
        HttpPeer.Answer(ctx, 200, "{\"ok\":1}");
        Assert.Equal("{\"ok\":1}", await post);

        var missing = driver.GetJsonAsync("missing");
        HttpPeer.Answer(await peer.NextAsync(), 404, "");
        Assert.Null(await missing);
        Assert.False(device.Connected);
        server.WaitDeviceLog("NotFound (404) GET: missing");
        await device.DisconnectAsync();

        var refused = new TestDevice { Enabled = true }.Hosted("Refused");
        var closed = new TcpPeer(); var port = closed.Port; closed.Dispose();
        var refusedDriver = new TestHttpJsonDriver(refused, $"http://127.0.0.1:{port}/");
        refused.TestDriver = refusedDriver;
        await refused.ConnectAsync();
        Assert.Null(await refusedDriver.GetJsonAsync("state"));
        Assert.False(refused.Connected);
    }

    [Fact]
    public async Task Device_ConnectsOnStart_ReportsConnectionAndDrop_DemoAndDisabledDoNotConnect()
    {
        using var server = new ServerDouble();
        using var peer = new TcpPeer();
        var device = new TestDevice { Enabled = true }.Hosted();
        device.TestDriver = new LineTcpDriver(device, peer.Port);
        await device.HostStartAsync();
        var (client, _) = await peer.AcceptAsync();
        await device.WaitConnectedAsync();
        Assert.True(device.Connected);
        server.WaitDeviceLog("[DeviceConnected]");
        await device.HostStopAsync();
        Assert.False(device.Connected);
        client.Close();

        var demo = new TestDevice { Enabled = true, DemoMode = true }.Hosted("Demo");
        var disabled = new TestDevice { Enabled = false }.Hosted("Off");
        var demoDriver = new CountingDriver(); var offDriver = new CountingDriver();
        demo.TestDriver = demoDriver; disabled.TestDriver = offDriver;
        await demo.HostStartAsync();
        await disabled.HostStartAsync();
        Assert.Contains(server.DeviceLog, m => m.Path == "Demo" && m.Text == "Demo mode");
        Assert.Contains(server.DeviceLog, m => m.Path == "Off" && m.Text == "[DeviceDisabled]");
        Assert.Equal(0, demoDriver.Connects + offDriver.Connects);
        await demo.HostStopAsync();
        Assert.Equal(1, demoDriver.Disconnects);
    }

    [Fact]
    public async Task Device_DiscoveryKeepsEachAddressOnce_AndCanRunAgain()
    {
        using var server = new ServerDouble();
        using var peer = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        var device = new TestDevice().Hosted();
        var discovery = new TestDiscovery(((IPEndPoint)peer.Client.LocalEndPoint).Port);
        device.InitDiscovery(discovery);
        Assert.True(device.DiscoverySupported);

        async Task AnswerAsync()
        {
            var receive = peer.ReceiveAsync();
            Assert.Same(receive, await Task.WhenAny(receive, Task.Delay(3000)));
            Assert.Equal("WHO", Encoding.ASCII.GetString(receive.Result.Buffer));
            foreach (var address in new[] { "10.0.0.5", "10.0.0.6", "10.0.0.5" })
            {
                var answer = Encoding.ASCII.GetBytes(address);
                await peer.SendAsync(answer, answer.Length, receive.Result.RemoteEndPoint);
            }
        }

        for (var run = 0; run < 2; run++)
        {
            device.StartDiscovery();
            var ended = new TaskCompletionSource<bool>();
            System.ComponentModel.PropertyChangedEventHandler onEnd = (_, e) => { if (e.PropertyName == nameof(device.DiscoveryList)) ended.TrySetResult(true); };
            device.PropertyChanged += onEnd;
            await AnswerAsync();
            Assert.Same(ended.Task, await Task.WhenAny(ended.Task, Task.Delay(3000)));
            device.PropertyChanged -= onEnd;
            Assert.False(discovery.Working);
            Assert.Equal(new[] { "10.0.0.5", "10.0.0.6" }, device.DiscoveryList.Select(d => d.Address).OrderBy(a => a));
            while (peer.Available > 0) peer.Receive(ref Unused); // the search goes out once per local interface
        }
    }

    private static IPEndPoint Unused;

    [Fact]
    public void Device_WriteDebugReachesDebugLog_OnlyWhenEnabled()
    {
        using var server = new ServerDouble();
        var device = new TestDevice().Hosted();
        device.WriteDebug(DebugLogSourceType.Write, "Send", new byte[] { 0x01, 0xAB }, DebugType.Bytes);
        device.WriteDebug(DebugLogSourceType.Read, "Reply", "OK");
        var logs = server.DebugLogs.ToList();
        Assert.Equal(2, logs.Count);
        Assert.Equal(("Dev", "Send", "01-AB", DebugLogSourceType.Write), (logs[0].Path, logs[0].Name, logs[0].Value, logs[0].SourceType));
        Assert.Equal(("Reply", "OK"), (logs[1].Name, logs[1].Value));

        DebugLog.DebugEnabled = false;
        device.WriteDebug(DebugLogSourceType.Info, "quiet");
        Assert.Equal(2, server.DebugLogs.Count);
    }

    [Fact]
    public void Device_NodeFilesUploadAndList_NamesOutsideTheFolderRefused()
    {
        using var server = new ServerDouble();
        var device = new TestDevice().Hosted();
        device.UploadNodeFiles(new()
        {
            new MelviLix.Data.NodeFile("plan.png", new byte[] { 1, 2 }),
            new MelviLix.Data.NodeFile("notes.txt", new byte[] { 3 }),
            new MelviLix.Data.NodeFile("../../escape.png", new byte[] { 4 }),
        });
        var dataPath = device.Host.DataPath;
        Assert.StartsWith(server.AppDir, dataPath);
        Assert.Equal(new[] { "notes.txt", "plan.png" }, Directory.GetFiles(dataPath).Select(Path.GetFileName).OrderBy(n => n));
        Assert.Empty(Directory.GetFiles(server.AppDir, "escape.png", SearchOption.AllDirectories));

        var listed = device.GetNodeFiles();
        Assert.Equal("plan.png", Assert.Single(listed).Name);
        Assert.Equal(new byte[] { 1, 2 }, listed[0].Data);
        Assert.Null(Assert.Single(device.GetNodeFiles(server: true)).Data);
    }

    [Fact]
    public async Task SMBus_WritesRegisterAndReadsItBack_WrongAddressAndMissingBusAreReported()
    {
        using var server = new ServerDouble();
        using var bus = new SMBusDeviceStandIn(0x20);
        var device = new TestDevice { Enabled = true }.Hosted();
        var driver = new TestSMBusDriver(device, bus.Bus, 0x20);
        device.TestDriver = driver;
        await device.ConnectAsync();
        await device.WaitConnectedAsync();

        var set = new SMBusQueueItem("set", new byte[] { 5, 42 }, 0x20, false);
        var get = new SMBusQueueItem("get", new byte[] { 5 }, 0x20, true);
        driver.Enqueue(set);
        driver.Enqueue(get);
        await driver.WaitQueueEmptyAsync(new CancellationTokenSource(3000).Token);
        Assert.Equal(42, get.Response);
        Assert.Contains(server.DebugLogs, d => d.Name == "Read from bus (get)" && d.Value == "2A");
        await device.DisconnectAsync();

        // no device answers at 0x21
        var absent = new TestDevice { Enabled = true }.Hosted("Absent");
        var absentDriver = new TestSMBusDriver(absent, bus.Bus, 0x21);
        absent.TestDriver = absentDriver;
        await absent.ConnectAsync();
        absentDriver.Enqueue(new SMBusQueueItem("set", new byte[] { 1, 2 }, 0x21, false));
        server.WaitDeviceLog("Write failed with code -6");
        await absent.DisconnectAsync();

        // a bus device file that does not exist
        var missing = new TestDevice { Enabled = true }.Hosted("Missing");
        missing.TestDriver = new TestSMBusDriver(missing, Path.Combine(bus.Folder, "i2c-9"), 0x20);
        await missing.ConnectAsync();
        server.WaitDeviceLog("[ErrorConnecting] Open: Cannot open");
        Assert.False(missing.Connected);
        await missing.DisconnectAsync();
    }

    [System.Runtime.InteropServices.DllImport("libc", SetLastError = true)] private static extern int posix_openpt(int flags);
    [System.Runtime.InteropServices.DllImport("libc")] private static extern int grantpt(int fd);
    [System.Runtime.InteropServices.DllImport("libc")] private static extern int unlockpt(int fd);
    [System.Runtime.InteropServices.DllImport("libc")] private static extern int ptsname_r(int fd, byte[] buffer, UIntPtr size);
    [System.Runtime.InteropServices.DllImport("libc")] private static extern IntPtr read(int fd, byte[] buffer, UIntPtr count);
    [System.Runtime.InteropServices.DllImport("libc")] private static extern IntPtr write(int fd, byte[] buffer, UIntPtr count);
    [System.Runtime.InteropServices.DllImport("libc")] private static extern int close(int fd);

    [Fact]
    public async Task Serial_QueueWritesLinesToThePort_RepliesParsed_MissingPortReported()
    {
        using var temp = new TempFolder();
        var here = Path.GetDirectoryName(new Uri(typeof(DriverTests).Assembly.CodeBase).LocalPath);
        var shim = Path.Combine(temp.Path, "modemlines.so");
        var source = Path.Combine(Path.GetDirectoryName(Source()), "..", "..", "stubs", "SerialModemLines", "modemlines.c");
        using (var gcc = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("gcc", $"-shared -fPIC -o \"{shim}\" \"{source}\" -ldl") { UseShellExecute = false }))
        {
            gcc.WaitForExit();
            Assert.Equal(0, gcc.ExitCode);
        }

        // the device end of the line: a pty master
        var fd = posix_openpt(0x2 | 0x100); // O_RDWR | O_NOCTTY
        Assert.True(fd >= 0 && grantpt(fd) == 0 && unlockpt(fd) == 0);
        var name = new byte[128];
        Assert.Equal(0, ptsname_r(fd, name, (UIntPtr)name.Length));
        var port = Encoding.ASCII.GetString(name).TrimEnd('\0');
        try
        {

        var script = Path.Combine(temp.Path, "serial.csx");
        File.WriteAllText(script, $"NORSAVAN.Tests.SerialScenario.Run(\"{port}\");\n");
        var start = new System.Diagnostics.ProcessStartInfo("csharp", $"-r:\"{here}/MelviLix.dll\" -r:\"{here}/NORSAVAN.Tests.dll\" \"{script}\"")
        { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
        start.EnvironmentVariables["LD_PRELOAD"] = shim;
        start.EnvironmentVariables["MONO_PATH"] = here;
        using var child = System.Diagnostics.Process.Start(start);
        var output = child.StandardOutput.ReadToEndAsync();
        var errors = child.StandardError.ReadToEndAsync();

        var seen = new StringBuilder();
        var reading = Task.Run(() =>
        {
            var buffer = new byte[64];
            while (!seen.ToString().Contains("two\n"))
            {
                var n = (int)read(fd, buffer, (UIntPtr)buffer.Length);
                if (n <= 0) break;
                seen.Append(Encoding.ASCII.GetString(buffer, 0, n));
            }
        });
        Assert.True(reading == await Task.WhenAny(reading, Task.Delay(10000)), "nothing came down the line: " + seen + (child.HasExited ? await errors : ""));
        Assert.Equal("one\ntwo\n", seen.ToString());
        var reply = Encoding.ASCII.GetBytes("ready\n");
        Assert.Equal(reply.Length, (int)write(fd, reply, (UIntPtr)reply.Length));

        Assert.True(child.WaitForExit(15000), "serial scenario hung");
        Assert.Equal(new[] { "CONNECTED", "RECEIVED ready", "CONNECTED AFTER DISCONNECT False", "MISSING PORT REPORTED" },
            (await output).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(l => l.Trim()).Where(l => l.Length > 0).ToArray());
        Assert.True(child.ExitCode == 0, await errors);
        }
        finally { close(fd); }
    }

    private static string Source([System.Runtime.CompilerServices.CallerFilePath] string path = "") => path;
}
