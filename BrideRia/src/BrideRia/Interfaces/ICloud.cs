using BrideRia.Data;

namespace BrideRia.Interfaces;

public interface ICloud
{
    Task<HardwareData> GetHardwareData(string serverId);
    /// <summary>
    /// Sends an email message.
    /// </summary>
    Task<SendMessageResult> SendEmail(SendEmailParams parameters);
    Task<SendMessageResult> SendNotificationAndroid(SendPushParams parameters);
    Task<SendMessageResult> SendNotificationiOS(SendPushParams parameters);
    Task<SendMessageResult> SyncAPIAccesses(ApiAccesses apiAccesses);
    Task<License2> RegisterControllerAsync(License2 currentLicense);
    Task<UpdateData> GetUpdatesSemanticVersion(string version);
    Task<string> GetConfigInstallerUrl(string version);
    Task<string> GetClientInstallerUrl(string version);

    /// <summary>
    /// Registers the controller's WireGuard peer with the cloud provisioning server and returns the peer settings.
    /// </summary>
    /// <param name="publicKey">The base64-encoded WireGuard public key of this controller.</param>
    /// <returns>The peer settings returned by the cloud.</returns>
    Task<WireGuardPeerSettingsResponse> GetWireGuardPeerSettingsAsync(string publicKey);

    /// <summary>
    /// Returns the download URL for the WireGuard Windows installer for the specified architecture.
    /// </summary>
    /// <param name="architecture">The target processor architecture.</param>
    /// <returns>The URL to the installer.</returns>
    Task<string> GetWireGuardWindowsInstallUrlAsync(string architecture);
}
