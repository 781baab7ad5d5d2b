using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using MelviLix.Client.Common;
using MelviLix.Client.Data;
using MelviLix.Client.Helpers;
using MelviLix.Data;
using MelviLix.Helpers.Namespace;
using MelviLix.Helpers.Serialization;
using MelviLix.Node.Common;
using MelviLix.Services.Params;
using NORSAVANController;
using Xunit;

namespace NORSAVAN.Tests;

/// <summary>
/// The controller stand-in started in this process (on a free loopback port, data in a temp folder)
/// and reached through the first commit's client code: ConnectionProfile, WebClient,
/// ServerDiscoveryClient.
/// </summary>
[Collection("ServerInstance")]
public sealed class ControllerTests : IDisposable
{
    private readonly string _data = Path.Combine(Path.GetTempPath(), "norsavan-controller-" + Guid.NewGuid().ToString("N"));
    private ControllerHost _host;

    public ControllerTests() => LoadCatalogue();

    /// <summary>
    /// The test catalogue plus the NORSAVANGeneral plugin, loaded the way NamespaceBrowser loads a
    /// plugin (xunit's AppDomain has no entry assembly for LoadNamespacesConfig; see TestCatalogue).
    /// </summary>
    private static void LoadCatalogue()
    {
        TestCatalogue.Load();
        Assembly plugin = typeof(NORSAVANGeneral.Building).Assembly;
        if (NamespaceBrowser.LoadedAssemblies.TryAdd("NORSAVANGeneral", plugin))
            typeof(NamespaceBrowser).GetMethod("LoadPlugin", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { plugin, new PluginInfo(plugin), plugin.Location });
    }

    private ControllerHost Start(int udpPort = -1)
    {
        _host = new ControllerHost();
        _host.Start(0, udpPort, _data, "secret");
        return _host;
    }

    public void Dispose()
    {
        _host?.Stop();
        if (Directory.Exists(_data)) Directory.Delete(_data, true);
    }

    private static LoginParams Credentials(string password) => new() { UserName = "admin", Password = password, DeviceName = "test" };

    private static NodeHost ReadTree(Stream stream)
    {
        using (stream)
            return NorsavanSerializer.DeserializeStreamAsync<NodeHost>(stream).GetAwaiter().GetResult();
    }

    // The connect flow of the configurator: address, access id, login, configuration; a rename is kept over a restart.
    [Fact]
    public async Task ConfiguratorLogsInAndLoadsTheSeededTree_KeptOverARestart()
    {
        string url = Start().Url;
        var profile = new ConnectionProfile(true) { LocalAddress = url, UserName = "admin" };
        Assert.Equal(url, await profile.GetServerAddressAsync(CancellationToken.None));
        Assert.Equal("DEMO-0001", await WebClient.GetAccessIdAsync(url, CancellationToken.None));

        var client = new WebClient(profile);
        Assert.Null(await client.LoginConfigOldAsync(Credentials("wrong"), CancellationToken.None));
        Assert.Null(client.GetConfigData(new GetConfigDataParams())); // no session: 401

        var login = await client.LoginConfigOldAsync(Credentials("secret"), CancellationToken.None);
        Assert.Equal(UserType.Administrator, login.Privileges);
        NodeHost tree = ReadTree(client.GetConfigData(new GetConfigDataParams()));
        Assert.Equal("NORSAVANGeneral.Building, NORSAVANGeneral", tree.NodeObjectType);
        Assert.Equal(new[] { "General", "Devices", "Tasks", "Themes" }, tree.Nodes.Select(x => x.Name));
        Assert.Equal("admin", tree.UsersHost.Nodes.Single().Name);
        Assert.NotNull(tree.ImagesHost);

        Assert.True(client.RenameNode(new RenameNodeParams { Path = @"General\Users\admin", Name = "chief" }));
        _host.Stop();
        profile.LocalAddress = Start().Url;
        await profile.GetServerAddressAsync(CancellationToken.None);
        client = new WebClient(profile);
        Assert.Null(await client.LoginConfigOldAsync(Credentials("secret"), CancellationToken.None)); // "admin" is now "chief"
        Assert.NotNull(await client.LoginConfigOldAsync(new LoginParams { UserName = "chief", Password = "secret" }, CancellationToken.None));
        Assert.Equal("chief", ReadTree(client.GetConfigData(new GetConfigDataParams())).UsersHost.Nodes.Single().Name);
    }

    // Tree edits as NodeHost sends them (issue 4 wire contract) change the controller's tree; a refused one
    // changes nothing; Undo takes back the last edits.
    [Fact]
    public async Task TreeEditsChangeTheControllersTree_AndUndoTakesThemBack()
    {
        var profile = new ConnectionProfile(true) { LocalAddress = Start().Url };
        await profile.GetServerAddressAsync(CancellationToken.None);
        var client = new WebClient(profile);
        await client.LoginConfigOldAsync(Credentials("secret"), CancellationToken.None);
        string folder = NorsavanSerializer.Serialize(new NORSAVANGeneral.DevicesFolder());

        NodeHost added = ReadTree(client.AddSubnode(new AddSubnodeParams { Path = "Devices", Name = "Floor 1", Node = folder }));
        Assert.Equal(("Floor 1", "NORSAVANGeneral.DevicesFolder, NORSAVANGeneral"), (added.Name, added.NodeObjectType));
        Assert.True(added.Id > 1);
        Assert.Null(client.AddSubnode(new AddSubnodeParams { Path = "Devices", Name = "Floor 1", Node = folder })); // duplicate name
        Assert.False(client.RenameNode(new RenameNodeParams { Path = "General", Name = "Other" })); // PreventRename
        Assert.True(client.RenameNode(new RenameNodeParams { Path = @"Devices\Floor 1", Name = "Ground" }));
        var set = await client.SetSettingConfigAsync(new SetValueParams { objectName = "", valueName = "Region", value = "\"de-CH\"" }, CancellationToken.None);
        Assert.Equal((200, "de-CH"), (set.StatusCode, set.Value?.ToString()));

        NodeHost tree = ReadTree(client.GetConfigData(new GetConfigDataParams()));
        Assert.Equal("de-CH", tree.GetSetting("Region"));
        Assert.NotNull(tree.GetNode(@"Devices\Ground", true));

        client.Undo();
        client.Undo();
        tree = ReadTree(client.GetConfigData(new GetConfigDataParams()));
        Assert.Equal("", tree.GetSetting("Region"));
        Assert.Equal(new[] { "Floor 1" }, tree.GetNode("Devices").Nodes.Select(x => x.Name));
    }

    // Find (ServerFindForm's ServerDiscoveryClient): the broadcast request is answered with the controller's name.
    [Fact]
    public void DiscoveryAnswersWithTheBuildingName()
    {
        Start(DiscoveryResponder.RequestPort);
        var client = new ServerDiscoveryClient();
        using var found = new ManualResetEventSlim();
        string location = null, ip = null;
        client.ServerFound += (_, l, i) =>
        {
            location = l;
            ip = i;
            found.Set();
        };
        try
        {
            client.FindService();
            Assert.True(found.Wait(TimeSpan.FromSeconds(5)));
        }
        finally
        {
            client.Close();
        }

        Assert.Equal((SeedConfiguration.BuildingName, "127.0.0.1"), (location, ip));
    }
}
