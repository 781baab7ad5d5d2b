/*
 * Declares the contract for the central server object that other code reaches through one
 * reference. It covers writing log entries and reading them back per category, and starting,
 * stopping and uploading the NodeHost configuration. It also covers license and update queries,
 * outgoing notifications and email, and edits to the node tree by numeric id. WebRTC signalling
 * calls (ICE candidates and client start) are declared here too. The interface fixes only
 * signatures and default arguments, so ordering and threading rules belong to its implementations.
 */
using BrideRia.Data;
using MelviLix.Docker;
using MelviLix.Helpers.Hardware;
using MelviLix.Log;
using MelviLix.Log.Common;
using MelviLix.Log.Data;
using MelviLix.Log.Filters;
using MelviLix.Node;
using MelviLix.Node.Common;
using MelviLix.Services.Network;
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace MelviLix.Interfaces
{
    public interface IServer
    {
        IOS OS { get; set; }
        IDockerManager DockerManager { get; }
        INetworkHelper NetworkHelper { get; set; }
        string Version { get; }

        void LogMessage(LogDataCommon logData);
        /// <summary>
        /// Each log category has its own reader that returns a typed list, and all five take the
        /// same LogFilter type, so one filter can be passed to any of them.
        /// </summary>
        System.Collections.Generic.List<DevicesLog> GetDeviceLogMessages(LogFilter filter);
        System.Collections.Generic.List<AdminLog> GetAdminLogMessages(LogFilter filter);
        System.Collections.Generic.List<UsersLog> GetUsersLogMessages(LogFilter filter);
        System.Collections.Generic.List<MonitorLog> GetMonitorLogMessages(LogFilter filter);
        System.Collections.Generic.List<DebugLog> GetDebugLogMessages(LogFilter filter);
        /// <summary>
        /// The log to clear is chosen by a table name string rather than by entry type, and the
        /// clearing can be cancelled through the token.
        /// </summary>
        System.Threading.Tasks.Task ClearMessageLogAsync(string table, System.Threading.CancellationToken cancellationToken);
        void LogDeviceMessage(MessageType type, string assembly, string device, string message, Exception ex);
        void LogDebugMessage(DebugLog debugLog);
        void LogUserMessage(UserLogSourceType type, string user, string message);
        void LogConfigMessage(AdminLogSourceType type, string user, string message);
        void Debug(string text);
        void Console(string text);
        void Exception(Exception ex, string text);
        System.Threading.Tasks.Task SpeedTestAsync();
        /// <summary>
        /// Exposed as a property, so several callers can await the same Task instance alongside
        /// checking the settable Started flag.
        /// </summary>
        System.Threading.Tasks.Task StartedTask { get; }
        bool IsAutoSpeedTestEnabled { get; set; }
        /// <summary>
        /// Subscribers receive only a bool argument and must read other state from the server
        /// themselves.
        /// </summary>
        event System.Action<bool> OnAutoSpeedTestChanged;
        NodeHost Configuration { get; }
        /// <summary>
        /// The three configuration lifecycle calls take no cancellation token, unlike the directory
        /// cleanup, clearing and upload calls below.
        /// </summary>
        System.Threading.Tasks.Task RestartConfigurationAsync();
        System.Threading.Tasks.Task StopConfigurationAsync();
        System.Threading.Tasks.Task StartConfigurationAsync();
        System.Threading.Tasks.Task CleanUpServerDirectoryForRestoreAsync(System.Threading.CancellationToken token);
        System.Threading.Tasks.Task ClearConfigurationDirectoryAsync(System.Threading.CancellationToken token);
        System.Threading.Tasks.Task UploadConfigurationAsync(NodeHost configuration, System.Threading.CancellationToken token);
        License2 GetLicense();
        System.Threading.Tasks.Task<License2> RefreshLicenseAsync();
        System.Threading.Tasks.Task<UpdateData> GetUpdatesAsync(string type);
        System.Threading.Tasks.Task InstallUpdate(string url, string updateVersion);
        NetworkSettings NetworkSettings { get; set; }
        string GetServerDir();
        string GetAppDataDir();
        X509Certificate2 ServerCertificate { get; }
        MelviLix.Common.CertificateData ServerCertificateData { get; }
        License2 License { get; }
        void CheckDateTime();
        string GetCurrentDeviceName();
        DateTime LastStartTime { get; set; }
        bool ConfigurationLoading { get; set; }
        /// <summary>
        /// The type argument is optional and is null when omitted; the iOS variant has the same
        /// shape and default.
        /// </summary>
        System.Threading.Tasks.Task<SendMessageResult> SendNotificationAndroidAsync(string address, string message, string type = null);
        System.Threading.Tasks.Task<SendMessageResult> SendEmailAsync(string address, string subject, string message);
        System.Threading.Tasks.Task<SendMessageResult> SendNotificationiOSAsync(string address, string message, string type = null);
        System.Threading.Tasks.Task<SendMessageResult> SyncAPIAccessesAsync(List<ApiAccess> apiAccesses);
        System.Threading.Tasks.Task StopAsync();
        void LogSystemMessage(string errorCheckingLicense, Exception exception);
        void CloseSession(NodeBase node);
        void LogSystemUpdateMessage(string message);
        void UpdateSystemUpdateProgress(int progress);
        bool GetRemoteAccessConnected();
        bool Started { get; set; }
        HardwareInfo HardwareInfo { get; set; }
        string ScriptBundle { get; }
        BrideRia.Interfaces.ICloud Cloud { get; set; }
        System.Threading.Tasks.Task RevertToVersionAsync(string targetVersion, System.Threading.CancellationToken ct);
        /// <summary>
        /// Returns the new node's id as a long, the id type the rename, notes, media path, update,
        /// remove and move calls take; isInserted is false unless given.
        /// </summary>
        System.Threading.Tasks.Task<long> AddNewNodeAsync(MelviLix.Node.Common.NodeHost hostToSave, System.Threading.CancellationToken token, bool isInserted = false);
        System.Threading.Tasks.Task RenameNodeAsync(long hostId, string newName);
        System.Threading.Tasks.Task UpdateNotesAsync(long id, string text);
        System.Threading.Tasks.Task UpdateMediaPathAsync(long id, string path);
        void UpdateNode(long hostId, NodeBase newNodeBase);
        System.Threading.Tasks.Task RemoveNodeAsync(long nodeId);
        /// <summary>
        /// Identifies the value by its name on the given host rather than by a numeric id.
        /// </summary>
        void SaveValue(NodeHost host, string valueName);
        /// <summary>
        /// The target position is a uint, so callers cannot pass a negative index.
        /// </summary>
        System.Threading.Tasks.Task MoveNodeAsync(long nodeId, long parentId, uint index);
        string AppDir { get; }
        void SendIceCandidate(MelviLix.Services.WebRTC.IceCandidateData data);
        void ClientStart(MelviLix.Services.WebRTC.ServerConnect par);
    }
}
