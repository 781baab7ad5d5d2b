using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BrideRia.Data;
using MelviLix.Client.Common;
using MelviLix.Client.Data;
using MelviLix.Client.Helpers;
using MelviLix.Data;
using MelviLix.Services.Params;
using WebClient = MelviLix.Client.Common.WebClient;
using UICommon.Common;
using UICommon.Helpers;
using MelviLix.Common;
using MelviLix.Dtos;
using MelviLix.Helpers.Namespace;
using MelviLix.Helpers.Serialization;
using MelviLix.Node.Common;
using NORSAVANController;
using Xunit;

namespace NORSAVAN.Tests;

/// <summary>
/// The remote clients (AspHttpClient, WebClient, PluginDownloader) against the controller stand-in
/// started in this process on a free loopback port with its data in a temp folder.
/// </summary>
[Collection("ServerInstance")]
public sealed class RemoteClientTests : IDisposable
{
    private readonly string _data = Path.Combine(Path.GetTempPath(), "remote-" + Guid.NewGuid().ToString("N"));
    private readonly string _files = Path.Combine(Path.GetTempPath(), "remote-files-" + Guid.NewGuid().ToString("N"));
    private readonly ControllerHost _host = new();

    public RemoteClientTests()
    {
        TestCatalogue.Load();
        Assembly plugin = typeof(NORSAVANGeneral.Building).Assembly;
        if (NamespaceBrowser.LoadedAssemblies.TryAdd("NORSAVANGeneral", plugin))
            typeof(NamespaceBrowser).GetMethod("LoadPlugin", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { plugin, new PluginInfo(plugin), plugin.Location });
        Directory.CreateDirectory(_files);
        _host.Start(0, -1, _data, "secret");
    }

    public void Dispose()
    {
        _host.Stop();
        foreach (string folder in new[] { _data, _files })
            for (int attempt = 0; Directory.Exists(folder); attempt++)
            {
                // the log may still write its last queued row just after Stop
                try { Directory.Delete(folder, true); }
                catch (IOException) when (attempt < 20) { Thread.Sleep(100); }
            }
    }

    private async Task<AspHttpClient> LoginAsync()
    {
        var client = new AspHttpClient(new Uri(_host.Url)) { OperationPollInterval = TimeSpan.FromMilliseconds(20) };
        await client.LoginAsync(new LoginDto { UserName = "admin", Password = "secret" }, CancellationToken.None);
        return client;
    }

    private NodeHost Node(string path)
    {
        lock (_host.Server.TreeLock)
            return _host.Server.Configuration.GetNode(path, true);
    }

    private sealed class Recorder : IProgress<int>
    {
        public readonly List<int> Values = new();
        public void Report(int value) { lock (Values) Values.Add(value); }
    }

    // Login: 401 for a wrong password, 503 with the server's message while it loads, then the configuration stream.
    [Fact]
    public async Task AspLogin_RefusesWrongPassword_ReportsLoading_ThenStreamsTheConfiguration()
    {
        var client = new AspHttpClient(new Uri(_host.Url));
        await Assert.ThrowsAsync<UnauthorizedAccessException>(() => client.LoginAsync(new LoginDto { UserName = "admin", Password = "nope" }, CancellationToken.None));

        _host.Server.ConfigurationLoading = true;
        var loading = await Assert.ThrowsAsync<MelviLix.Client.Exceptions.ConfigurationLoadingException>(() => client.LoginAsync(new LoginDto { UserName = "admin", Password = "secret" }, CancellationToken.None));
        Assert.Contains("loading", loading.Message);
        _host.Server.ConfigurationLoading = false;

        await client.LoginAsync(new LoginDto { UserName = "admin", Password = "secret" }, CancellationToken.None);
        using Stream stream = await client.GetConfigurationAsync(CancellationToken.None);
        NodeHost root = await NorsavanSerializer.DeserializeStreamAsync<NodeHost>(stream);
        Assert.Equal("Stand-in controller", root.Name);
        Assert.NotNull(root.GetNode("General\\Users\\admin", true));
    }

    // Backup/restore: a backup operation reports progress and downloads the file; a restore
    // uploads it in chunks and brings the tree back; a file that is no backup fails the operation.
    [Fact]
    public async Task BackupIsDownloaded_RestoreBringsTheTreeBack_NonBackupFails()
    {
        AspHttpClient client = await LoginAsync();
        string backup = Path.Combine(_files, "first.bak");
        var progress = new Recorder();
        var download = new Recorder();
        await client.DownloadServerBackupAsync(backup, "before rename", CancellationToken.None, progress, download);
        Assert.Equal(100, progress.Values.Last());
        Assert.Equal(100, download.Values.Last());
        Assert.Empty(_host.Api.Operations); // the file was fetched: the operation is gone

        lock (_host.Server.TreeLock)
            Assert.True(_host.Server.Configuration.GetNode("General\\Sun", true).Rename("Sun2"));
        string second = Path.Combine(_files, "second.bak");
        await client.DownloadServerBackupAsync(second, null, CancellationToken.None);

        var restore = new Recorder();
        await client.RestoreServerFromBackupAsync(backup, CancellationToken.None, null, true, restore);
        Assert.Equal(100, restore.Values.Last());
        Assert.NotNull(Node("General\\Sun"));
        Assert.Single(Directory.GetFiles(Path.Combine(_data, "Backups")));
        await client.RestoreServerFromBackupAsync(second, CancellationToken.None);
        Assert.NotNull(Node("General\\Sun2"));

        string notes = Path.Combine(_files, "notes.txt");
        File.WriteAllText(notes, "not a backup");
        var failed = await Assert.ThrowsAsync<InvalidOperationException>(() => client.RestoreServerFromBackupAsync(notes, CancellationToken.None));
        Assert.Contains("not a backup", failed.Message);
        Assert.NotNull(Node("General\\Sun2"));
        Assert.DoesNotContain(_host.Api.Operations.Values, x => x.State == "Running");
    }

    // Operation rule: one operation at a time; a second start is refused with OperationInProgressException.
    [Fact]
    public async Task SecondOperationWhileOneRuns_IsRefused()
    {
        AspHttpClient client = await LoginAsync();
        var held = new ManualResetEventSlim();
        var release = new ManualResetEventSlim();
        var holder = new Thread(() => { lock (_host.Server.TreeLock) { held.Set(); release.Wait(); } });
        holder.Start();
        held.Wait();
        Task first = client.DownloadServerBackupAsync(Path.Combine(_files, "a.bak"), null, CancellationToken.None);
        try
        {
            SpinWait.SpinUntil(() => _host.Api.Operations.Values.Any(x => x.State == "Running"), 5000);
            await Assert.ThrowsAsync<OperationInProgressException>(() => client.DownloadExportFileAsync(1, null, true, Path.Combine(_files, "b.exp"), CancellationToken.None));
        }
        finally
        {
            release.Set();
            holder.Join();
        }

        await first;
        Assert.True(File.Exists(Path.Combine(_files, "a.bak")));
    }

    // Export/import: a node exported to a file and imported (chunked upload) below another node; an unknown node id fails.
    [Fact]
    public async Task ExportedNodeIsImportedBelowAnotherNode_UnknownIdFails()
    {
        AspHttpClient client = await LoginAsync();
        NodeHost users = Node("General\\Users");
        NodeHost devices = Node("Devices");
        string file = Path.Combine(_files, "users.exp");
        await client.DownloadExportFileAsync(users.Id.Value, "users", true, file, CancellationToken.None);

        await client.ImportExportFileAsync(file, ImportActionEnum.Add, users.Id, devices, null);
        await client.ImportExportFileAsync(file, ImportActionEnum.Add, users.Id, devices, "Users2");
        Assert.NotNull(Node("Devices\\Users\\admin"));
        Assert.NotNull(Node("Devices\\Users2\\admin"));
        Assert.NotEqual(users.Id, Node("Devices\\Users").Id);

        await Assert.ThrowsAsync<InvalidOperationException>(() => client.DownloadExportFileAsync(999999, null, true, Path.Combine(_files, "none.exp"), CancellationToken.None));
        Assert.False(File.Exists(Path.Combine(_files, "none.exp")));
    }

    // Chunking rule: a file above one 50 MB chunk goes up in two chunks and arrives whole, in order.
    [Fact]
    public async Task UploadAboveOneChunk_GoesInTwoChunksAndArrivesWhole()
    {
        AspHttpClient client = await LoginAsync();
        var data = new byte[50 * 1024 * 1024 + 3];
        new Random(7).NextBytes(data);
        string file = Path.Combine(_files, "big.bin");
        File.WriteAllBytes(file, data);
        var progress = new Progress<int>();
        var reported = new List<int>();
        progress.ProgressChanged += (_, v) => { lock (reported) reported.Add(v); };

        await client.UploadDataFileAsync(file, "General\\Sun", "big.bin", CancellationToken.None, progress);

        string stored = Path.Combine(_data, "NodeData", Node("General\\Sun").Guid.ToString(), "big.bin");
        using (var sha = System.Security.Cryptography.SHA256.Create())
            Assert.Equal(Convert.ToBase64String(sha.ComputeHash(data)), Convert.ToBase64String(sha.ComputeHash(File.ReadAllBytes(stored))));
        Assert.True(SpinWait.SpinUntil(() => { lock (reported) return reported.Count == 2; }, 2000)); // one report per chunk
        Assert.Equal(new[] { 50, 100 }, reported.OrderBy(x => x));

        string small = Path.Combine(_files, "small.bin");
        File.WriteAllBytes(small, new byte[] { 1 });
        await Assert.ThrowsAsync<System.Web.HttpException>(() => client.UploadDataFileAsync(small, "General\\NoSuchNode", "x.bin"));
    }
    // Media: a node's media file set and read back; an unknown node id fails.
    [Fact]
    public async Task MediaFileIsSetAndReadBack_UnknownNodeFails()
    {
        AspHttpClient client = await LoginAsync();
        long images = Node("General\\Files\\Images").Id.Value;
        long sun = Node("General\\Sun").Id.Value;
        await client.SetMediaFileAsync(images, new MemoryStream(new byte[] { 1, 2, 3 }));
        await client.SetMediaFileAsync(sun, new MemoryStream(new byte[] { 9, 8 }));
        using (var stream = (MemoryStream)await client.GetMediaFileAsync(images))
            Assert.Equal(new byte[] { 1, 2, 3 }, stream.ToArray());
        using (var stream = (MemoryStream)await client.GetMediaFileAsync(sun))
            Assert.Equal(new byte[] { 9, 8 }, stream.ToArray());
        await Assert.ThrowsAsync<HttpRequestException>(() => client.GetMediaFileAsync(999999));
    }

    // Blocklist, messaging switch and updates on the controller's own state.
    [Fact]
    public async Task Blocklist_Messaging_Updates()
    {
        AspHttpClient client = await LoginAsync();
        await client.PostToDatabaseBlocklistAsync(IPAddress.Parse("10.0.0.1"), CancellationToken.None);
        await client.PostToDatabaseBlocklistAsync(IPAddress.Parse("10.0.0.2"), CancellationToken.None);
        List<BlocklistDto> all = await client.GetDatabaseBlocklistAsync(CancellationToken.None);
        Assert.Equal(new[] { "10.0.0.1", "10.0.0.2" }, all.Select(x => x.Address.ToString()));
        await client.MarkBlocklistSeenAsync(all[0].Id, CancellationToken.None);
        Assert.Equal("10.0.0.2", (await client.GetUnseenBlocklistAsync(CancellationToken.None)).Single().Address.ToString());
        await client.DeleteDatabaseBlocklistAsync(new[] { all[0].Id }, CancellationToken.None);
        Assert.Equal(all[1].Id, (await client.GetDatabaseBlocklistAsync(CancellationToken.None)).Single().Id);

        Assert.False(await client.ToggleMessagingAsync());
        Assert.True(await client.ToggleMessagingAsync());

        Assert.Null(await client.GetRevertVersionAsync(CancellationToken.None));
        _host.Api.PreviousVersions.AddRange(new[] { "4.11.0", "4.12.0" });
        _host.Api.PullRequestBuilds.Add(new UpdateData { Name = "PR 17", Version = "4.13.0-pr17", Url = _host.Url + "pr17.zip" });
        Assert.Equal("4.13.0-pr17", (await client.GetPullRequestBuildsAsync(CancellationToken.None)).Single().Version);
        Assert.Equal("4.12.0", await client.GetRevertVersionAsync(CancellationToken.None));
        await client.RevertToPreviousVersionAsync("4.12.0", CancellationToken.None);
        Assert.Equal("4.11.0", await client.GetRevertVersionAsync(CancellationToken.None));
        await Assert.ThrowsAsync<HttpRequestException>(() => client.RevertToPreviousVersionAsync("9.9.9", CancellationToken.None));
    }

    // KNX matching: the objects go to the controller and the client reads its suggestions back.
    [Fact]
    public async Task KnxMatchReadsTheSuggestionsBack()
    {
        AspHttpClient client = await LoginAsync();
        var request = new KnxImportMappingRequest
        {
            Objects = new List<KnxImportDto>
            {
                new() { Address = "1/1/1", Name = "Kitchen light", Dpt = "1.001" },
                new() { Address = "1/1/2", Name = "Kitchen light status", Dpt = "1.001" },
            }
        };
        KnxImportMappingResponse answer = await client.MatchKnxStatusAddressesAsync(request, CancellationToken.None);
        Assert.Equal(new[] { "1/1/1", "1/1/2" }, answer.Controls.Select(x => x.Address));
    }

    // Export file upload: the file goes up in chunks and the controller keeps it whole under its name.
    [Fact]
    public async Task ExportFileUpload_ArrivesWhole()
    {
        AspHttpClient client = await LoginAsync();
        string file = Path.Combine(_files, "users.exp");
        File.WriteAllBytes(file, new byte[] { 1, 2, 3 });
        await client.UploadExportFileAsync(file, CancellationToken.None);
        Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(_data, "Exports", "users.exp")));
    }

    // Find (ServerFindForm's ServerDiscoveryClient): the broadcast request is answered with the controller's name.
    [Fact]
    public void DiscoveryAnswersWithTheBuildingName()
    {
        _host.Stop();
        _host.Start(0, DiscoveryResponder.RequestPort, _data, "secret");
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

    [Fact]
    public void DiscoveryKeepsListeningAfterADatagramThatIsNoAnswer()
    {
        var client = new ServerDiscoveryClient();
        using var found = new ManualResetEventSlim();
        string location = null;
        client.ServerFound += (_, l, _) => { location = l; found.Set(); };
        client.ResponseSocket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Dgram, System.Net.Sockets.ProtocolType.Udp);
        client.ResponseSocket.Bind(new IPEndPoint(IPAddress.Loopback, 0));
        client.ListenForResponses();
        var target = (IPEndPoint)client.ResponseSocket.LocalEndPoint;
        try
        {
            using var sender = new System.Net.Sockets.UdpClient();
            sender.Send(new byte[] { 1, 2, 3, 4 }, 4, target);
            Thread.Sleep(200);
            byte[] text = ServerDiscoveryCommon.ObjectToByteArray("user\tHall");
            var answer = new byte[4 + text.Length];
            ServerDiscoveryCommon.WriteIntToByteArray(answer, 0, ServerDiscoveryCommon.RESPONSEIDENTIFIER);
            Array.Copy(text, 0, answer, 4, text.Length);
            sender.Send(answer, answer.Length, target);
            Assert.True(found.Wait(TimeSpan.FromSeconds(5)));
            Assert.Equal("Hall", location);
        }
        finally
        {
            client.Close();
        }
    }

    private async Task<WebClient> WebLoginAsync()
    {
        var profile = new ConnectionProfile(true) { LocalAddress = _host.Url, UserName = "admin" };
        await profile.GetServerAddressAsync(CancellationToken.None);
        var client = new WebClient(profile);
        Assert.NotNull(await client.LoginConfigOldAsync(new LoginParams { UserName = "admin", Password = "secret", DeviceName = "test" }, CancellationToken.None));
        return client;
    }

    private sealed class StatusRecorder : IConnection
    {
        public readonly List<string> Messages = new();
        public event ConnectionStatusDelegate SetConnectionStatus;
        public event ConnectedDelegate Connected;
        public void Connect(ConnectionProfile profile) => throw new NotSupportedException();
        public Task DisconnectAsync() => Task.CompletedTask;
        public void WriteConnectionStatus(ConnectionStatusFormState state, string message) { lock (Messages) Messages.Add(state + ": " + message); }
    }

    // Plugin sync: the controller lists its plugins and sends each file whole; plugins the program
    // folder holds at the same time are not downloaded again; a path outside the list gives nothing.
    [Fact]
    public async Task PluginListAndFiles_UpToDatePluginsStay_UnlistedPathGivesNothing()
    {
        WebClient client = await WebLoginAsync();
        List<PluginInfo> plugins = client.GetPluginList();
        Assert.Contains(plugins, x => x.FileName == "NORSAVANGeneral.dll");
        foreach (PluginInfo plugin in plugins.Take(2))
            using (Stream stream = client.GetPlugin(plugin.ServerPath))
            using (var copy = new MemoryStream())
            {
                PluginDownloader.CopyStream(stream, copy);
                Assert.Equal(File.ReadAllBytes(plugin.ServerPath), copy.ToArray());
            }

        // In this process the controller's plugin files are the program folder's own files: nothing is newer.
        var status = new StatusRecorder();
        Assert.False(PluginDownloader.DownloadPlugins(client, status));
        Assert.Empty(status.Messages);

        Assert.Null(client.GetPlugin(typeof(RemoteClientTests).Assembly.Location + ".missing"));
    }

    // Install: the installer URLs the controller names (before any login) and the installer download of both paths
    // (bundle URL for 4.12+, WebClient.Install before); no installer → no URL (Install reports InstallerNotAvailable).
    [Fact]
    public async Task InstallerUrlsAndDownloads_NoInstallerGivesNoUrl()
    {
        var profile = new ConnectionProfile(true) { LocalAddress = _host.Url };
        await profile.GetServerAddressAsync(CancellationToken.None);
        var client = new WebClient(profile);
        Assert.Null(await client.GetConfigInstallerUrlAsync(CancellationToken.None));

        string install = Path.Combine(_data, "Install");
        Directory.CreateDirectory(install);
        File.WriteAllBytes(Path.Combine(install, "NORSAVANConfig-4.12.3.exe"), new byte[] { 1, 2, 3 });
        File.WriteAllBytes(Path.Combine(install, "NORSAVANClientSetup.msi"), new byte[] { 4, 5 });
        Uri config = await client.GetConfigInstallerUrlAsync(CancellationToken.None);
        Uri clientUrl = await client.GetClientInstallerUrlAsync(CancellationToken.None);
        Assert.Equal("NORSAVANConfig-4.12.3.exe", config.Segments.Last());
        using (var http = new HttpClient())
            Assert.Equal(new byte[] { 1, 2, 3 }, await http.GetByteArrayAsync(config));
        using (var stream = new MemoryStream())
        {
            client.Install("NORSAVANClientSetup.msi").CopyTo(stream);
            Assert.Equal(new byte[] { 4, 5 }, stream.ToArray());
        }

        Assert.EndsWith("NORSAVANClientSetup.msi", clientUrl.ToString());
        Assert.Null(client.Install("../Configuration.cfg"));
    }
    // WebClient routes beyond the configurator's start: versions, node notes (kept over a restart of
    // the configuration), node object, server folders, logout; a missing value / node gives nothing.
    [Fact]
    public async Task WebClientRoutes_NotesKeptOverRestart_MissingNodeGivesNothing()
    {
        WebClient client = await WebLoginAsync();
        Assert.Equal(_host.Server.Version, await client.GetServerVersionAsync(CancellationToken.None));
        Assert.NotNull(await client.GetServerSemanticVersionAsync(CancellationToken.None));

        Assert.True(client.SetNodeNotes(new SetNodeNotesParams { Path = "General\\Sun", Notes = "roof sensor" }));
        Assert.True(client.SetNodeNotes(new SetNodeNotesParams { Path = "Devices", Notes = "all devices" }));
        Assert.False(client.SetNodeNotes(new SetNodeNotesParams { Path = "General\\Nothing", Notes = "x" }));
        await client.RestartConfigurationAsync(CancellationToken.None);
        Assert.Equal("roof sensor", Node("General\\Sun").Notes);
        Assert.Equal("all devices", Node("Devices").Notes);

        using (Stream user = client.GetNodeObject(new NodePathParams { Path = "General\\Users\\admin" }))
        using (var reader = new StreamReader(user))
            Assert.Contains("secret", reader.ReadToEnd());
        Assert.Null(client.GetNodeObject(new NodePathParams { Path = "General\\Nothing" }));
        Assert.Null(client.GetValueConfig(new GetValueParams { objectName = "General\\Sun", valueName = "NoSuchValue" }));
        Assert.Equal(Path.GetFullPath(_data).TrimEnd('/'), client.GetAppDataDir(CancellationToken.None).TrimEnd('/'));
        Assert.True(Directory.Exists(client.GetServerDir(CancellationToken.None)));

        using (Stream node = client.GetNode(new NodePathParams { Path = "General\\Users" }))
            Assert.Equal("admin", (await NorsavanSerializer.DeserializeStreamAsync<NodeHost>(node)).Nodes.Single().Name);
        Assert.NotNull(client.GetSubnodeValueWithIdList(new NodeIdParams { Id = Node("General").Id.Value }));
        Assert.Null(client.GetSubnodeValueWithIdList(new NodeIdParams { Id = 999999 }));
        string dataFolder = Path.Combine(_data, "NodeData", Node("Devices").Guid.ToString());
        Directory.CreateDirectory(dataFolder);
        File.WriteAllText(Path.Combine(dataFolder, "a.txt"), "data");
        using (var reader = new StreamReader(client.DataFiles("Devices", "a.txt", "")))
            Assert.Equal("data", reader.ReadToEnd());
        Assert.Null(client.DataFiles("Devices", "missing.txt", ""));

        Assert.NotNull(await client.LogoutOldAsync(CancellationToken.None));
        Assert.Null(client.GetConfigData(new GetConfigDataParams()));
    }

    // Further WebClient routes: users still on the default password, node files up and down on two
    // nodes, a node restart, a fresh configuration; files for a missing node give nothing / fail.
    [Fact]
    public async Task NodeFilesDefaultPasswordUsers_NewConfiguration_MissingNodeGivesNothing()
    {
        WebClient client = await WebLoginAsync();
        lock (_host.Server.TreeLock)
            Node("General\\Users").AddSubnode("guest", new NORSAVANGeneral.User { Password = ConfigService.DefaultPassword });
        Assert.Equal(new[] { "guest" }, await client.GetDefaultPassUsersAsync(CancellationToken.None));

        foreach (string path in new[] { "Devices", "General\\Sun" })
            client.UploadNodeFiles(new UploadNodeFilesParams { Path = path, Files = new List<NodeFile> { new(path.Length + ".png", new byte[] { 1, 2, (byte)path.Length }) } });
        NodeFile file = client.DownloadNodeFiles(new NodePathParams { Path = "General\\Sun" }).Single();
        Assert.Equal("11.png", file.Name);
        Assert.Equal(new byte[] { 1, 2, 11 }, file.Data);
        Assert.Equal("7.png", client.DownloadNodeFiles(new NodePathParams { Path = "Devices" }).Single().Name);
        Assert.Null(client.DownloadNodeFiles(new NodePathParams { Path = "General\\Nothing" }));
        Assert.ThrowsAny<Exception>(() => client.UploadNodeFiles(new UploadNodeFilesParams { Path = "General\\Nothing", Files = new List<NodeFile>() }));
        client.RestartPanelNode(new NodePathParams { Path = "Devices" });

        await client.NewConfigurationAsync(CancellationToken.None);
        Assert.Null(Node("General\\Users\\guest"));
        Assert.Equal(new[] { "admin" }, await client.GetDefaultPassUsersAsync(CancellationToken.None));
    }
    // Configuration uploads: the tree GetConfigData gives comes back through ImportConfiguration; a
    // backup file uploaded in parts restores its tree; an upload that is no configuration fails to its caller;
    // a part out of order and a file that is no backup are refused.
    [Fact]
    public async Task ImportConfiguration_AndABackupUploadedInParts_ReplaceTheTree_APartOutOfOrderIsRefused()
    {
        WebClient client = await WebLoginAsync();
        string tree;
        using (var reader = new StreamReader(client.GetConfigData(new GetConfigDataParams())))
            tree = reader.ReadToEnd();
        string backup = Path.Combine(_files, "parts.bak");
        await (await LoginAsync()).DownloadServerBackupAsync(backup, null, CancellationToken.None);
        lock (_host.Server.TreeLock)
            Assert.True(Node("General\\Sun").Rename("Sun2"));

        await client.ImportConfigurationAsync(new MemoryStream(Encoding.UTF8.GetBytes(tree)));
        Assert.NotNull(Node("General\\Sun"));
        await Assert.ThrowsAsync<System.Net.Http.HttpRequestException>(() => client.ImportConfigurationAsync(new MemoryStream(Encoding.UTF8.GetBytes("no configuration"))));
        lock (_host.Server.TreeLock)
            Assert.True(Node("General\\Sun").Rename("Sun3"));

        byte[] file = File.ReadAllBytes(backup);
        int half = file.Length / 2;
        Assert.Equal(200, client.UploadBackupBytes(new UploadDataParams { length = file.Length, offset = 0, bytes = file.Take(half).ToArray() }).StatusCode);
        Assert.Equal(400, client.UploadBackupBytes(new UploadDataParams { length = file.Length, offset = half + 1, bytes = file.Skip(half + 1).ToArray() }).StatusCode);
        Assert.NotNull(Node("General\\Sun3"));
        Assert.Equal(200, client.UploadBackupBytes(new UploadDataParams { length = file.Length, offset = half, bytes = file.Skip(half).ToArray() }).StatusCode);
        Assert.NotNull(Node("General\\Sun"));

        byte[] notes = Encoding.UTF8.GetBytes("not a backup");
        Assert.Equal(400, client.UploadBackupBytes(new UploadDataParams { length = notes.Length, offset = 0, bytes = notes }).StatusCode);
        Assert.NotNull(Node("General\\Sun"));
    }
}
