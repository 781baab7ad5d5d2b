// STAND-IN for the controller: the IServer the library's node model talks to
// (NORSAVANServerInstance.Server). It holds the configuration tree, stores it in the data folder
// (ReliableSerialization, encrypted JSON) after every change, keeps the logs in SQLiteServerLog and
// records the tree edits for undo/redo and the admin log. What needs hardware or the cloud (speed
// test, updates, Docker, messages, WebRTC signalling) is not part of this stand-in: those members
// say so (NotSupportedException, or a failed SendMessageResult without a cloud).
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using BrideRia.Data;
using MelviLix.Common;
using MelviLix.Docker;
using MelviLix.Helpers.Hardware;
using MelviLix.Helpers.Instance;
using MelviLix.Helpers.Serialization;
using MelviLix.Interfaces;
using MelviLix.Log;
using MelviLix.Log.Common;
using MelviLix.Log.Data;
using MelviLix.Log.Filters;
using MelviLix.Log.Undo;
using MelviLix.Node;
using MelviLix.Node.Common;
using MelviLix.Services.Network;
using MelviLix.Services.WebRTC;

namespace NORSAVANController;

public class ControllerServer : IServer
{
    public const string ConfigurationFileName = "Configuration.cfg";
    public const string KeyFileName = "Configuration.key";
    public const string LogFolderName = "Log";
    public const string LogDatabaseName = "ServerLog";

    private readonly string _dataFolder;
    private readonly SQLiteServerLog _log = new();
    private readonly TaskCompletionSource<bool> _started = new();
    private NodeHost _configuration;
    private string _key;
    private long _lastId;
    private volatile bool _dirty;
    private bool _autoSpeedTest;

    public ControllerServer(string dataFolder, Sessions sessions)
    {
        _dataFolder = Path.GetFullPath(dataFolder);
        Sessions = sessions;
    }

    /// <summary>Held while a request reads or changes the tree.</summary>
    public object TreeLock { get; } = new();

    public Sessions Sessions { get; }

    public UndoRedo UndoRedo { get; private set; }

    public string ConfigurationFile => Path.Combine(_dataFolder, ConfigurationFileName);

    #region Start, load, save

    /// <summary>
    /// Opens the log, loads the stored tree (or seeds a new one when the folder holds none) and
    /// starts its node objects. NORSAVANServerInstance.Server must already be this server.
    /// </summary>
    public void Start(string adminPassword)
    {
        Directory.CreateDirectory(_dataFolder);
        _log.CreateLogDatabase(_dataFolder, Path.Combine(_dataFolder, LogFolderName), LogDatabaseName, this);
        _key = LoadOrCreateKey();
        LastStartTime = DateTime.Now;

        StartConfigurationAsync().GetAwaiter().GetResult();
        if (_configuration == null)
        {
            _configuration = SeedConfiguration.Create(this, adminPassword);
            UndoRedo = new UndoRedo(_configuration);
            _dirty = true;
            SaveIfChanged();
            LogConfigMessage(AdminLogSourceType.Info, "", "New configuration created.");
        }

        Started = true;
        _started.TrySetResult(true);
    }

    private string LoadOrCreateKey()
    {
        string path = Path.Combine(_dataFolder, KeyFileName);
        if (File.Exists(path))
            return File.ReadAllText(path).Trim();

        var bytes = new byte[32];
        using (var rng = RandomNumberGenerator.Create())
            rng.GetBytes(bytes);
        string key = Convert.ToBase64String(bytes);
        File.WriteAllText(path, key);
        return key;
    }

    /// <summary>Writes the tree to the data folder when it changed since the last write.</summary>
    public void SaveIfChanged()
    {
        lock (TreeLock)
        {
            if (!_dirty || _configuration == null)
                return;
            _dirty = false;
            if (!ReliableSerialization.Save(this, _configuration, ConfigurationFile, _key))
                _dirty = true;
        }
    }

    /// <summary>Marks the tree as changed; the request that changed it saves it when it ends.</summary>
    public void MarkChanged() => _dirty = true;

    /// <summary>A tree edit done: stored when the request ends, undoable, and in the admin log.</summary>
    public void RecordAction(IAdminAction action, string user)
    {
        MarkChanged();
        UndoRedo?.ConfigurationChanged(action);
        LogConfigMessage(action.LogType(), user, action.ToShortString());
    }

    #endregion

    #region Configuration

    public NodeHost Configuration => _configuration;

    public bool ConfigurationLoading { get; set; }

    public bool Started { get; set; }

    public Task StartedTask => _started.Task;

    public DateTime LastStartTime { get; set; }

    public async Task StartConfigurationAsync()
    {
        ConfigurationLoading = true;
        try
        {
            NodeHost loaded = await ReliableSerialization.LoadJsonAsync<NodeHost>(this, ConfigurationFile, _key);
            if (loaded == null)
                return;
            lock (TreeLock)
            {
                _configuration = loaded;
                _lastId = loaded.Max(x => x.Id ?? 0);
                foreach (NodeHost node in loaded.Where(x => !x.Id.HasValue))
                {
                    node.Id = ++_lastId;
                    _dirty = true;
                }

                loaded.Init(null);
                foreach (NodeHost node in loaded.ToList())
                    node.NodeObject?.HostStartAsync().GetAwaiter().GetResult();
                UndoRedo = new UndoRedo(loaded);
            }
        }
        finally
        {
            ConfigurationLoading = false;
        }
    }

    public Task StopConfigurationAsync()
    {
        lock (TreeLock)
        {
            SaveIfChanged();
            if (_configuration == null)
                return Task.CompletedTask;
            foreach (NodeHost node in _configuration.ToList())
            {
                try
                {
                    node.NodeObject?.HostStopAsync().GetAwaiter().GetResult();
                }
                catch (Exception ex)
                {
                    node.Exception("Error stopping node.", ex);
                }
            }

            _configuration = null;
            UndoRedo = null;
        }

        return Task.CompletedTask;
    }

    public async Task RestartConfigurationAsync()
    {
        await StopConfigurationAsync();
        await StartConfigurationAsync();
    }

    public async Task UploadConfigurationAsync(NodeHost configuration, CancellationToken token)
    {
        await StopConfigurationAsync();
        lock (TreeLock)
        {
            _lastId = 0;
            foreach (NodeHost node in configuration)
                node.Id = ++_lastId;
            _configuration = configuration;
            configuration.Init(null);
            foreach (NodeHost node in configuration.ToList())
                node.NodeObject?.HostStartAsync().GetAwaiter().GetResult();
            UndoRedo = new UndoRedo(configuration);
            _dirty = true;
            SaveIfChanged();
        }
    }

    public Task ClearConfigurationDirectoryAsync(CancellationToken token)
    {
        foreach (string file in new[] { ConfigurationFile, ConfigurationFile + ".tmp" })
            if (File.Exists(file))
                File.Delete(file);
        return Task.CompletedTask;
    }

    public async Task CleanUpServerDirectoryForRestoreAsync(CancellationToken token)
    {
        await ClearConfigurationDirectoryAsync(token);
        string nodeData = Path.Combine(_dataFolder, "NodeData");
        if (Directory.Exists(nodeData))
            Directory.Delete(nodeData, true);
    }

    #endregion

    #region Node storage (the tree is written as a whole when a request ends)

    public Task<long> AddNewNodeAsync(NodeHost hostToSave, CancellationToken token, bool isInserted = false)
    {
        MarkChanged();
        return Task.FromResult(Interlocked.Increment(ref _lastId));
    }

    public Task RenameNodeAsync(long hostId, string newName)
    {
        MarkChanged();
        return Task.CompletedTask;
    }

    public Task UpdateNotesAsync(long id, string text)
    {
        MarkChanged();
        return Task.CompletedTask;
    }

    public Task UpdateMediaPathAsync(long id, string path)
    {
        MarkChanged();
        return Task.CompletedTask;
    }

    public void UpdateNode(long hostId, NodeBase newNodeBase) => MarkChanged();

    public Task RemoveNodeAsync(long nodeId)
    {
        MarkChanged();
        return Task.CompletedTask;
    }

    public void SaveValue(NodeHost host, string valueName) => MarkChanged();

    public Task MoveNodeAsync(long nodeId, long parentId, uint index)
    {
        MarkChanged();
        return Task.CompletedTask;
    }

    /// <summary>A new tree: its root (numbered by the seed) is the configuration while the seed adds the rest.</summary>
    internal void BeginSeed(NodeHost root)
    {
        _configuration = root;
        _lastId = root.Id ?? 0;
    }

    #endregion

    #region Logs

    public void LogMessage(LogDataCommon logData) => _log.LogMessage(logData);

    public List<DevicesLog> GetDeviceLogMessages(LogFilter filter) => GetMessages<DevicesLog>(DevicesLog.TableName, filter);

    public List<AdminLog> GetAdminLogMessages(LogFilter filter) => GetMessages<AdminLog>(AdminLog.TableName, filter);

    public List<UsersLog> GetUsersLogMessages(LogFilter filter) => GetMessages<UsersLog>(UsersLog.TableName, filter);

    public List<MonitorLog> GetMonitorLogMessages(LogFilter filter) => GetMessages<MonitorLog>(MonitorLog.TableName, filter);

    public List<DebugLog> GetDebugLogMessages(LogFilter filter) => GetMessages<DebugLog>(DebugLog.TableName, filter);

    /// <summary>The messages of one log table (Devices, Users, Admin, Monitor, Debug); null for another name.</summary>
    public List<LogDataCommon> GetLogMessages(string table, LogFilter filter) => _log.GetLogMessages(table, filter ?? new LogFilter());

    private List<T> GetMessages<T>(string table, LogFilter filter) where T : LogDataCommon
        => GetLogMessages(table, filter)?.OfType<T>().ToList() ?? new List<T>();

    public Task ClearMessageLogAsync(string table, CancellationToken cancellationToken)
    {
        _log.ClearMessageLog(table);
        return Task.CompletedTask;
    }

    public void LogDeviceMessage(MessageType type, string assembly, string device, string message, Exception ex)
    {
        LogMessage(new DevicesLog(type, assembly, device, ex == null ? message : message + " " + ex.Message));
    }

    public void LogDebugMessage(DebugLog debugLog) => LogMessage(debugLog);

    public void LogUserMessage(UserLogSourceType type, string user, string message) => LogMessage(new UsersLog(type, user, message));

    public void LogConfigMessage(AdminLogSourceType type, string user, string message) => LogMessage(new AdminLog(type, user, message));

    public void LogSystemMessage(string errorCheckingLicense, Exception exception)
        => LogDeviceMessage(MessageType.Error, "NORSAVANController", "System", errorCheckingLicense, exception);

    public void LogSystemUpdateMessage(string message)
        => LogDeviceMessage(MessageType.Event, "NORSAVANController", "System update", message, null);

    public void UpdateSystemUpdateProgress(int progress) => System.Console.WriteLine("System update: " + progress + "%");

    public void Debug(string text) => System.Console.WriteLine(text);

    public void Console(string text) => System.Console.WriteLine(text);

    public void Exception(Exception ex, string text) => LogDeviceMessage(MessageType.Error, "NORSAVANController", "Server", text, ex);

    /// <summary>A clock set back makes the log readers treat every table as written now.</summary>
    public void CheckDateTime()
    {
        DateTime now = DateTime.Now;
        if (now < LastStartTime)
        {
            _log.ClockSentBackInTime(now);
            LastStartTime = now;
        }
    }

    #endregion

    #region Sessions

    /// <summary>A deleted or disabled user loses its sessions.</summary>
    public void CloseSession(NodeBase node)
    {
        if (node?.Host?.Name != null)
            Sessions.CloseUser(node.Host.Name);
    }

    /// <summary>The device name the caller of the current request gave at login.</summary>
    public string GetCurrentDeviceName() => Sessions.Find(MelviLix.Services.Http.HttpServerBase.CurrentContext)?.DeviceName;

    #endregion

    #region Machine

    public string Version => GlobalVariables.GetNorsavanBuildVersionString();

    public string AppDir => _dataFolder;

    public string GetAppDataDir() => _dataFolder;

    public string GetServerDir() => AppDomain.CurrentDomain.BaseDirectory;

    public IOS OS { get; set; }

    public IDockerManager DockerManager => null;

    public INetworkHelper NetworkHelper { get; set; }

    public NetworkSettings NetworkSettings { get; set; }

    public HardwareInfo HardwareInfo { get; set; }

    /// <summary>The stand-in serves plain HTTP only.</summary>
    public X509Certificate2 ServerCertificate => null;

    public CertificateData ServerCertificateData => null;

    /// <summary>The stand-in serves no web client, so it bundles no scripts.</summary>
    public string ScriptBundle => null;

    /// <summary>No cloud client runs in the stand-in unless one is set.</summary>
    public BrideRia.Interfaces.ICloud Cloud { get; set; }

    /// <summary>The stand-in has no registered licence; nothing makes one.</summary>
    public License2 License { get; private set; }

    public License2 GetLicense() => License;

    public async Task<License2> RefreshLicenseAsync()
    {
        if (Cloud != null && License != null)
            License = await Cloud.RegisterControllerAsync(License);
        return License;
    }

    /// <summary>The stand-in has no remote-access gateway.</summary>
    public bool GetRemoteAccessConnected() => false;

    public bool IsAutoSpeedTestEnabled
    {
        get => _autoSpeedTest;
        set
        {
            if (_autoSpeedTest == value)
                return;
            _autoSpeedTest = value;
            OnAutoSpeedTestChanged?.Invoke(value);
        }
    }

    public event Action<bool> OnAutoSpeedTestChanged;

    public Task SpeedTestAsync() => throw new NotSupportedException("The controller stand-in has no internet speed test.");

    public Task<UpdateData> GetUpdatesAsync(string type)
        => Cloud != null ? Cloud.GetUpdatesSemanticVersion(Version) : throw new NotSupportedException("The controller stand-in has no cloud connection for updates.");

    public Task InstallUpdate(string url, string updateVersion) => throw new NotSupportedException("The controller stand-in installs no updates.");

    public Task RevertToVersionAsync(string targetVersion, CancellationToken ct) => throw new NotSupportedException("The controller stand-in installs no other versions.");

    public Task<SendMessageResult> SendEmailAsync(string address, string subject, string message)
        => Cloud?.SendEmail(new SendEmailParams { To = address, Subject = subject, Message = message }) ?? NoCloud();

    public Task<SendMessageResult> SendNotificationAndroidAsync(string address, string message, string type = null)
        => Cloud?.SendNotificationAndroid(PushParams(address, message, type)) ?? NoCloud();

    public Task<SendMessageResult> SendNotificationiOSAsync(string address, string message, string type = null)
        => Cloud?.SendNotificationiOS(PushParams(address, message, type)) ?? NoCloud();

    public Task<SendMessageResult> SyncAPIAccessesAsync(List<ApiAccess> apiAccesses)
        => Cloud?.SyncAPIAccesses(new ApiAccesses { Accesses = apiAccesses }) ?? NoCloud();

    private static SendPushParams PushParams(string address, string message, string type)
    {
        var push = new SendPushParams { Token = address, Message = message };
        if (type != null && Enum.TryParse(type, out PushNotificationType pushType))
            push.Type = pushType;
        return push;
    }

    private static Task<SendMessageResult> NoCloud()
        => Task.FromResult(new SendMessageResult { Success = false, Error = "The controller has no cloud connection." });

    public void SendIceCandidate(IceCandidateData data) => throw new NotSupportedException("The controller stand-in has no WebRTC signalling hub.");

    public void ClientStart(ServerConnect par) => throw new NotSupportedException("The controller stand-in has no WebRTC signalling hub.");

    public async Task StopAsync()
    {
        await StopConfigurationAsync();
        Started = false;
    }

    #endregion
}
