using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Collections.Concurrent;
using System.IO;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MelviLix.Helpers.Instance;
using MelviLix.Helpers.Serialization;
using MelviLix.Client;
using MelviLix.Interfaces;
using MelviLix.Services.WebRTC;
using SIPSorcery.Net;
using UICommon.Controls;
using MelviLix.NORSAVANService;
using NORSAVANCloud;
using Xunit;

namespace NORSAVAN.Tests;

/// <summary>
/// NORSAVANServiceSoapClient (Binding, EndpointAddress) against the cloud stand-in's SOAP
/// service, started in process on a free loopback port.
/// </summary>
public sealed class CloudSoapTests : IDisposable
{
    private readonly CloudServer _cloud;
    private readonly NORSAVANServiceSoapClient _client;

    public CloudSoapTests()
    {
        _cloud = new CloudServer(new CloudRegistry(new Dictionary<string, CloudController>
        {
            ["A-1"] = new CloudController { ServerName = "Office", LocalAddress = "http://127.0.0.1:8090/", PublicAddress = "https://office.invalid/", GatewayAddress = "", PublicKey = "K1", UserAccount = "anna", Password = "pw" },
            ["B-2"] = new CloudController { ServerName = "Home", LocalAddress = "http://127.0.0.1:8091/", PublicAddress = "https://home.invalid/", GatewayAddress = "", PublicKey = "K2", UserAccount = "anna", Password = "pw" },
            ["C-3"] = new CloudController { ServerName = "Other", LocalAddress = "", PublicAddress = "", GatewayAddress = "", PublicKey = "", UserAccount = "bert", Password = "x" }
        }));
        for (var attempt = 0; ; attempt++)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            try
            {
                _cloud.Start(port);
                break;
            }
            catch (Exception e) when ((e is HttpListenerException || e is SocketException) && attempt < 5)
            {
            }
        }

        _client = new NORSAVANServiceSoapClient(new BasicHttpBinding(), new EndpointAddress(_cloud.Url));
    }

    public void Dispose()
    {
        try { _client.Close(); } catch (CommunicationException) { _client.Abort(); }
        _cloud.Stop();
    }

    [Fact]
    public void Controllers_And_Addresses_FromTheRegistry()
    {
        var office = _client.GetController("A-1");
        Assert.Equal("Office", office.ServerName);
        Assert.Equal("K1", office.PublicKey);
        Assert.Equal(License2Status.NotRegistered, office.LicenseStatus);
        Assert.Equal("https://home.invalid/", _client.GetPublicAddress("B-2"));
        Assert.Equal("http://127.0.0.1:8091/", _client.GetServerAddresses("B-2").LocalAddress);
        Assert.Equal(new[] { "A-1", "B-2" }, _client.GetControllers("anna", "pw").Select(c => c.AccessID).OrderBy(x => x));
        // harmless mistakes: an unknown access id, a wrong password
        Assert.Null(_client.GetController("a-1"));
        Assert.Empty(_client.GetControllers("anna", "wrong") ?? new Controllers2[0]);
    }

    [Fact]
    public void Updates_EMail_And_Notifications()
    {
        var update = _client.GetNORSAVANUpdates(true);
        Assert.False(string.IsNullOrEmpty(update.Version));
        _client.SendEmail(7, "HW1", "a@b.invalid", "Alarm", "Door open");
        _client.SendNotificationAndroid(7, "HW1", "tok-a", "Door open");
        _client.SendNotificationiOS(8, "HW2", "tok-i", "Window open");
        var sent = _cloud.Soap.Outbox.ToArray();
        Assert.Equal(new[] { "E-mail", "Android", "iOS" }, sent.Select(m => m.Kind));
        Assert.Equal("Alarm", sent[0].Subject);
        Assert.Equal("tok-i", sent[2].To);
        Assert.Equal(8, sent[2].ControllerID);
    }
}

/// <summary>
/// Node sessions — WebRTCNodeSessionBase offers, WebRTCNodeClient answers, in one process
/// on the SIPSorcery stand-in; candidates that come before the remote description are queued.
/// </summary>
public sealed class WebRTCNodeTests
{
    private sealed class NodeSession : WebRTCNodeSessionBase
    {
        public readonly BlockingCollection<IceCandidateData> Candidates = new();
        public readonly BlockingCollection<string> Received = new();
        public override void SendIceCandidate(IceCandidateData data) => Candidates.Add(data);
        public override void RTCDataChannelMessage(RTCDataChannel dc, DataChannelPayloadProtocols protocol, byte[] dataBytes)
            => Received.Add(Encoding.UTF8.GetString(dataBytes));
    }

    /// <summary>Drops the a=candidate lines, as a peer that only trickles its candidates sends it.</summary>
    private static string WithoutCandidates(string sdp)
        => string.Join("\r\n", sdp.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None).Where(l => !l.StartsWith("a=candidate")));

    private static (WebRTCNodeClient Client, BlockingCollection<IceCandidateData> Candidates, BlockingCollection<string> Received, ManualResetEventSlim Connected)
        NewClient(WebRTCOfferBase offer)
    {
        var client = new WebRTCNodeClient(offer, null);
        var candidates = new BlockingCollection<IceCandidateData>();
        var received = new BlockingCollection<string>();
        var connected = new ManualResetEventSlim();
        client.OnSendIceCandidate += candidates.Add;
        client.OnRequestChannelMessage += (dc, p, b) => received.Add(Encoding.UTF8.GetString(b));
        client.OnConnected += _ => connected.Set();
        client.OnError += (_, e) => received.Add("error: " + e);
        return (client, candidates, received, connected);
    }

    [Fact]
    public async Task NodeSession_Offers_NodeClient_Answers_AndBothTalk()
    {
        var node = new NodeSession();
        var offers = new[] { await node.GetOfferAsync("Devices\\A", null), await node.GetOfferAsync("Devices\\B", null) };
        var clients = offers.Select(NewClient).ToArray();
        for (var i = 0; i < 2; i++)
        {
            await clients[i].Client.InitAsync();
            Assert.False(string.IsNullOrEmpty(offers[i].SDPAnswer));
            await node.SetAnswerAsync((WebRTCOffer)offers[i]);
            Assert.True(clients[i].Connected.Wait(5000));
        }

        Assert.True(SpinWait.SpinUntil(() => clients.All(c => c.Client.Channel != null), 5000));
        clients[1].Client.SendStr("from B");
        Assert.True(node.Received.TryTake(out var got, 5000));
        Assert.Equal("from B", got);
        node.SendStr("to all");
        foreach (var c in clients)
        {
            Assert.True(c.Received.TryTake(out var msg, 5000));
            Assert.Equal("to all", msg);
        }

        // harmless mistake: an answer and a candidate for an unknown session are ignored
        await node.SetAnswerAsync(new WebRTCOffer { Id = "unknown", SDPAnswer = offers[0].SDPAnswer });
        node.OnIceCandidate(new IceCandidateData { SessionId = "unknown", Candidate = "candidate:x" });
        node.CloseSession((WebRTCOffer)offers[0]);
        Assert.Single(node.Sessions);
        foreach (var c in clients) c.Client.Disconnect();
        node.CloseSession((WebRTCOffer)offers[1]);
    }

    [Fact]
    public async Task Client_QueuesCandidates_UntilTheOfferIsSet()
    {
        var node = new NodeSession();
        var offer = await node.GetOfferAsync("Devices\\A", null);
        offer.SDPOffer = WithoutCandidates(offer.SDPOffer);
        Assert.True(node.Candidates.TryTake(out var nodeCandidate, 5000));
        var c = NewClient(offer);
        c.Client.OnIceCandidate(nodeCandidate); // before InitAsync: no remote description yet
        await c.Client.InitAsync();
        offer.SDPAnswer = WithoutCandidates(offer.SDPAnswer);
        await node.SetAnswerAsync((WebRTCOffer)offer); // the client's own candidate is never given
        Assert.True(c.Connected.Wait(5000), "the queued candidate was not applied");
        c.Client.Disconnect();
        node.CloseSession((WebRTCOffer)offer);
    }

    [Fact]
    public async Task NodeSession_QueuesCandidates_UntilTheAnswerIsSet()
    {
        var node = new NodeSession();
        var offer = await node.GetOfferAsync("Devices\\A", null);
        offer.SDPOffer = WithoutCandidates(offer.SDPOffer);
        var c = NewClient(offer);
        await c.Client.InitAsync();
        Assert.True(c.Candidates.TryTake(out var clientCandidate, 5000));
        node.OnIceCandidate(clientCandidate); // before SetAnswerAsync: queued by the session
        offer.SDPAnswer = WithoutCandidates(offer.SDPAnswer);
        await node.SetAnswerAsync((WebRTCOffer)offer);
        Assert.True(c.Connected.Wait(5000), "the queued candidate was not applied");
        c.Client.Disconnect();
        node.CloseSession((WebRTCOffer)offer);
    }
}

/// <summary>
/// WebRTCSession answers a peer's offer and dispatches the peer's channel messages to a
/// WebRTCServiceBase subclass; results longer than one 64 KiB chunk go on only after "Resume".
/// </summary>
[Collection("ServerInstance")]
public sealed class WebRTCSessionTests : IDisposable
{
    private const int Chunk = 64 * 1024;

    public sealed class FileService : WebRTCServiceBase
    {
        public readonly Dictionary<string, byte[]> Files = new();
        public string Add(string a, string b) => (int.Parse(a) + int.Parse(b)).ToString();
        public Stream GetFile(string name) => new MemoryStream(Files[name]);
        public long Save(string name, Stream data)
        {
            var ms = new MemoryStream();
            data.CopyTo(ms);
            Files[name] = ms.ToArray();
            return ms.Length;
        }
    }

    /// <summary>IServer double: plays the signalling hub (ClientStart, SendIceCandidate).</summary>
    private sealed class Signalling : RealProxy
    {
        public readonly BlockingCollection<ServerConnect> Started = new();
        public readonly BlockingCollection<IceCandidateData> Candidates = new();
        public Signalling() : base(typeof(IServer)) { }
        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            if (call.MethodName == "ClientStart") Started.Add((ServerConnect)call.Args[0]);
            if (call.MethodName == "SendIceCandidate") Candidates.Add((IceCandidateData)call.Args[0]);
            var type = ((System.Reflection.MethodInfo)call.MethodBase).ReturnType;
            var result = type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
            return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
        }
    }

    /// <summary>The browser side: one channel per label; binary chunks and strings kept in order.</summary>
    private sealed class Peer
    {
        public readonly RTCPeerConnection Connection = new(new RTCConfiguration());
        public readonly Dictionary<string, RTCDataChannel> Channels = new();
        public readonly Dictionary<string, BlockingCollection<(bool Text, byte[] Data)>> Inbox = new();

        public async Task<string> OfferAsync()
        {
            foreach (var label in new[] { "Request", "Download", "Upload", "Status", "Push" })
            {
                var channel = await Connection.createDataChannel(label);
                var inbox = new BlockingCollection<(bool, byte[])>();
                channel.onmessage += (dc, p, b) => inbox.Add((p == DataChannelPayloadProtocols.WebRTC_String, b));
                Channels[label] = channel;
                Inbox[label] = inbox;
            }
            var offer = Connection.createOffer(new RTCOfferOptions());
            await Connection.setLocalDescription(offer);
            return offer.sdp;
        }

        public void Send(string label, WebRTCRequest request) => Channels[label].send(JSSer.Serialize(request));

        public (bool Text, byte[] Data) Take(string label, int timeout = 5000)
            => Inbox[label].TryTake(out var item, timeout) ? item : throw new TimeoutException("nothing on " + label);

        /// <summary>Reads a result: the header, then chunks, answering each full chunk with Resume.</summary>
        public (WebRTCResponse Header, byte[] Data) Result(string label)
        {
            var header = JSSer.Deserialize<WebRTCResponse>(Encoding.UTF8.GetString(Take(label).Data));
            var data = new MemoryStream();
            while (data.Length < header.DataLength)
            {
                var chunk = Take(label);
                Assert.False(chunk.Text);
                data.Write(chunk.Data, 0, chunk.Data.Length);
                if (chunk.Data.Length == Chunk) Send(label, new WebRTCRequest { Name = "Resume" });
            }
            return (header, data.ToArray());
        }
    }

    private readonly IServer _previous = NORSAVANServerInstance.Server;
    private readonly Signalling _signalling = new();
    private readonly FileService _service = new();
    private readonly WebRTCSession _session;
    private readonly Peer _peer = new();

    public WebRTCSessionTests()
    {
        NORSAVANServerInstance.Server = (IServer)_signalling.GetTransparentProxy();
        _session = new WebRTCSession(_service);
        _session.ClientConnect(new ServerConnect { SessionId = "S1", ClientConnectionId = "C1", Subject = "Config", SDPOffer = _peer.OfferAsync().Result });
        Assert.True(_signalling.Started.TryTake(out var started, 5000));
        _peer.Connection.SetRemoteDescription(SIPSorcery.SIP.App.SdpType.answer, SDP.ParseSDPDescription(started.SDPAnswer));
        var connected = new ManualResetEventSlim();
        _peer.Connection.onconnectionstatechange += s => { if (s == RTCPeerConnectionState.connected) connected.Set(); };
        _peer.Connection.Start();
        _session.Start();
        Assert.True(connected.Wait(5000));
        Assert.True(_session.Config);
    }

    public void Dispose()
    {
        _session.Stop();
        _peer.Connection.close();
        NORSAVANServerInstance.Server = _previous;
    }

    private static byte[] Bytes(int n, int seed) => Enumerable.Range(0, n).Select(i => (byte)(i * 7 + seed)).ToArray();

    [Fact]
    public void Request_Download_Upload_Status_Push()
    {
        Assert.True(_signalling.Candidates.TryTake(out var candidate, 5000)); // trickled to the hub for the peer's connection
        Assert.Equal(("S1", "C1"), (candidate.SessionId, candidate.ConnectionId));
        Assert.StartsWith("candidate:", candidate.Candidate);
        _peer.Send("Request", new WebRTCRequest { Name = "Add/2/40" });
        Assert.Equal("42", Encoding.UTF8.GetString(_peer.Result("Request").Data));
        _peer.Send("Request", new WebRTCRequest { Name = "Add?a=5&b=6&_=123" });
        Assert.Equal("11", Encoding.UTF8.GetString(_peer.Result("Request").Data));

        var big = Bytes(2 * Chunk + 1000, 1);
        var small = Bytes(10, 2);
        foreach (var (name, file) in new[] { ("big", big), ("small", small) })
        {
            var upload = new WebRTCRequest { Name = "Save/" + name, DataLength = file.Length };
            _peer.Send("Upload", upload);
            for (var at = 0; at < file.Length; at += Chunk)
                _peer.Channels["Upload"].send(file, at, Math.Min(Chunk, file.Length - at));
            Assert.Equal(file.Length.ToString(), Encoding.UTF8.GetString(_peer.Result("Upload").Data));
            Assert.Equal(file, _service.Files[name]);

            _peer.Send("Download", new WebRTCRequest { Name = "GetFile/" + name });
            var (header, data) = _peer.Result("Download");
            Assert.Equal(file.Length, header.DataLength);
            Assert.Equal(file, data);
        }

        _session.SendStatus("{\"Busy\":true}");
        Assert.Equal("{\"Busy\":true}", Encoding.UTF8.GetString(_peer.Take("Status").Data));

        var image = Bytes(Chunk + 5, 3);
        _session.SendImage(new PushData { Name = "cam", HostPath = "Devices\\Cam", DataLength = image.Length }, image);
        var push = JSSer.Deserialize<PushData>(Encoding.UTF8.GetString(_peer.Take("Push").Data));
        Assert.Equal("Devices\\Cam", push.HostPath);
        var pushed = new MemoryStream();
        while (pushed.Length < push.DataLength)
        {
            var chunk = _peer.Take("Push").Data;
            pushed.Write(chunk, 0, chunk.Length);
            _peer.Send("Push", new WebRTCRequest { Name = "Resume" });
        }
        Assert.Equal(image, pushed.ToArray());

        // harmless mistake: an unknown method gets no answer, and the session goes on serving
        _peer.Send("Request", new WebRTCRequest { Name = "NoSuchMethod/1" });
        _peer.Send("Request", new WebRTCRequest { Name = "Add/1/1" });
        Assert.Equal("2", Encoding.UTF8.GetString(_peer.Result("Request").Data));
    }

    [Fact]
    public void Download_WaitsForResume_AfterEachFullChunk()
    {
        _service.Files["f"] = Bytes(Chunk + 100, 4);
        _peer.Send("Download", new WebRTCRequest { Name = "GetFile/f" });
        Assert.True(_peer.Take("Download").Text);
        Assert.Equal(Chunk, _peer.Take("Download").Data.Length);
        Assert.False(_peer.Inbox["Download"].TryTake(out _, 1000), "the next chunk came without Resume");
        _peer.Send("Download", new WebRTCRequest { Name = "Resume" });
        Assert.Equal(100, _peer.Take("Download").Data.Length);
    }
}

/// <summary>
/// NORSAVANWebView on the WebView2 stand-in: pages, cookies, scripts, and page messages
/// handed to IWebViewCaller as InvokeData. Sets XDG_CONFIG_HOME (process-wide) for the view's
/// cache folder, so it runs in a non-parallel collection.
/// </summary>
[Collection("ServerInstance")]
public sealed class WebViewTests : IDisposable
{
    private sealed class Caller : IWebViewCaller
    {
        public readonly List<string> Loaded = new();
        public readonly List<InvokeData> Messages = new();
        public Task OnLoadedAsync(string url)
        {
            Loaded.Add(url);
            return Task.CompletedTask;
        }

        public bool OnMessageReceived(InvokeData invokeData)
        {
            Messages.Add(invokeData);
            return invokeData.Function?.StartsWith("Open") == true; // the host handles "Open..." itself
        }
    }

    private readonly string _config = Path.Combine(Path.GetTempPath(), "norsavan-webview-" + Guid.NewGuid().ToString("N"));
    private readonly string _oldConfig = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

    public WebViewTests() => Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _config); // the view's cache folder goes here

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _oldConfig);
        if (Directory.Exists(_config)) Directory.Delete(_config, true);
    }

    private static Microsoft.Web.WebView2.Core.CoreWebView2 Core(NORSAVANWebView view)
        => ((Microsoft.Web.WebView2.WinForms.WebView2)typeof(NORSAVANWebView).GetField("mWebView", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(view)).CoreWebView2;

    [Fact]
    public async Task Load_Cookie_String_Script_Messages()
    {
        var caller = new Caller();
        using var view = new NORSAVANWebView(caller);
        view.InitAsync();

        view.LoadUrl("http://127.0.0.1:8090/");
        view.LoadUrl("http://127.0.0.1:8090/Open/Panel1");  // the caller takes it: cancelled
        view.LoadUrl("http://127.0.0.1:8090/help.html");
        Assert.Equal(new[] { "http://127.0.0.1:8090/", "http://127.0.0.1:8090/help.html" }, caller.Loaded);
        Assert.Equal(new[] { "Open/Panel1", "help.html" }, caller.Messages.Select(m => m.Function));

        await view.AddCookieAsync("http://127.0.0.1:8090/", "NORSAVANSession=abc; Path=/; HttpOnly");
        await view.AddCookieAsync("http://127.0.0.1:8090/", "Lang=de; path=/help; secure");
        await view.AddCookieAsync("http://127.0.0.1:8090/", "garbage");   // harmless mistake: no name=value
        var cookies = await Core(view).CookieManager.GetCookiesAsync("https://127.0.0.1:8090/help/x");
        Assert.Equal(new[] { "NORSAVANSession=abc", "Lang=de" }, cookies.Select(c => c.Name + "=" + c.Value));
        Assert.Equal(new[] { true, false }, cookies.Select(c => c.IsHttpOnly)); // as the cookie strings say
        Assert.Single(await Core(view).CookieManager.GetCookiesAsync("http://127.0.0.1:8090/"));

        view.NavigateToStringAsync("<html><body>Hello</body></html>");
        Assert.Equal("about:blank", caller.Loaded.Last());

        caller.Messages.Clear();
        Assert.Equal(string.Empty, await view.CallFunction("window.chrome.webview.postMessage", new object[] { new InvokeData { Function = "Save", Data = "{\"a\":1}" } }));
        await view.CallFunction("window.chrome.webview.postMessage", new object[] { "Refresh" });
        Assert.Equal(new[] { "Save", "Refresh" }, caller.Messages.Select(m => m.Function));
        Assert.Equal("{\"a\":1}", caller.Messages[0].Data);
        Assert.Null(await view.CallFunction("alert", new object[] { "no page script runs here" }));

        await view.CancelRequest("http://127.0.0.1:8090/index.html");
        Assert.Equal("http://127.0.0.1:8090/index.html", caller.Loaded.Last());
    }
}
