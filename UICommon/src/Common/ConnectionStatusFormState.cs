/*
 * States a connection status form can take; IConnection's status callback passes one along with a
 * message.
 */
namespace UICommon.Common
{
    public enum ConnectionStatusFormState
    {
        CancelEnabled,
        CancelDisabled,
        Connected,
        LoginError,
        DownloadNewVersion,
        UpdatePlugins,
        Confirmation,
        Error,
        Close,
        InstallerNotAvailable
    }
}
