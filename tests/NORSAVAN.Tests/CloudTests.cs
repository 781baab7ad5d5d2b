using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MelviLix.Client.Data;
using MelviLix.Helpers.Serialization;
using NORSAVANCloud;
using UICommon.Panels;
using Xunit;

namespace NORSAVAN.Tests;

/// <summary>Tests that set the cloud address (setting NORSAVAN_CLOUD_URL) run here, one at a time.</summary>
[CollectionDefinition("CloudUrl", DisableParallelization = true)]
public class CloudUrlCollection
{
}

/// <summary>
/// The profile editor and the address resolution against the cloud stand-in, started in
/// process on a free loopback port; a small listener plays the controller's GetAccessID.
/// </summary>
[Collection("CloudUrl")]
public sealed class CloudTests : IDisposable
{
    private const string AccessId = "TEST-4711";
    private const string PublicAddress = "https://controller.example.invalid/";
    private readonly CloudServer _cloud;
    private readonly HttpListener _controller;
    private readonly string _controllerUrl;
    private readonly string _oldCloudUrl = Environment.GetEnvironmentVariable("NORSAVAN_CLOUD_URL");
    private string _controllerAccessId = AccessId;

    public CloudTests()
    {
        (_controller, _controllerUrl) = StartOnFreePort(url =>
        {
            var l = new HttpListener();
            l.Prefixes.Add(url);
            l.Start();
            return l;
        });
        Task.Run(ServeGetAccessIdAsync);

        _cloud = new CloudServer(new CloudRegistry(new Dictionary<string, CloudController>
        {
            [AccessId] = new CloudController { ServerName = "Office", LocalAddress = _controllerUrl, PublicAddress = PublicAddress, GatewayAddress = "", PublicKey = "KEY" }
        }));
        StartOnFreePort(url =>
        {
            _cloud.Start(new Uri(url).Port);
            return _cloud;
        });
        Environment.SetEnvironmentVariable("NORSAVAN_CLOUD_URL", _cloud.Url);
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("NORSAVAN_CLOUD_URL", _oldCloudUrl);
        _cloud.Stop();
        _controller.Close();
    }

    [Fact]
    public async Task LocalControllerWithOtherAccessId_FallsBackToPublicAddress()
    {
        _controllerAccessId = "SOMEONE-ELSE";
        var profile = new ConnectionProfile { AccessID = AccessId };

        Assert.Equal(PublicAddress, await profile.GetServerAddressAsync(CancellationToken.None));
    }

    [Fact]
    public async Task UnknownAccessId_ResolvesToNoAddress()
    {
        var profile = new ConnectionProfile { AccessID = "NOT-REGISTERED", LocalAddress = "" };

        Assert.Null(await profile.GetServerAddressAsync(CancellationToken.None));
        Assert.Equal("", profile.LocalAddress);
    }

    [Fact]
    public void ProfileEditor_AddsProfileLookedUpByAccessId()
    {
        var list = new List<ConnectionProfile>();
        var profile = new ConnectionProfile { AccessID = AccessId };
        bool? completed = null;
        using var editor = new ProfileSettings();
        editor.ConnectionPropertiesComplete += ok => completed = ok;
        editor.ShowData(null, profile, list, true);

        typeof(ProfileSettings).GetMethod("buttonOK_Click", BindingFlags.Instance | BindingFlags.NonPublic)!
            .Invoke(editor, new object[] { editor, EventArgs.Empty });

        Assert.True(completed);
        Assert.Same(profile, Assert.Single(list));
        Assert.Equal("Office", profile.Name);
        Assert.Equal(_controllerUrl, profile.LocalAddress);
    }

    private async Task ServeGetAccessIdAsync()
    {
        while (_controller.IsListening)
        {
            HttpListenerContext ctx;
            try { ctx = await _controller.GetContextAsync(); }
            catch (Exception) { return; }
            var body = ctx.Request.Url.AbsolutePath == "/GetAccessID" ? Encoding.UTF8.GetBytes(NorsavanSerializer.Serialize(_controllerAccessId)) : new byte[0];
            ctx.Response.StatusCode = body.Length > 0 ? 200 : 404;
            ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
        }
    }

    /// <summary>Picks a free loopback port and starts on it, trying again when it was taken meanwhile.</summary>
    private static (T, string) StartOnFreePort<T>(Func<string, T> start)
    {
        for (var attempt = 0; ; attempt++)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var url = $"http://127.0.0.1:{port}/";
            try
            {
                return (start(url), url);
            }
            catch (Exception e) when ((e is HttpListenerException || e is SocketException) && attempt < 5)
            {
            }
        }
    }
}
