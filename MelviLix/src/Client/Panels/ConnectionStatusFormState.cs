/*
 * Lists the nine states that ConnectionStatusDelegate pairs with a message string.
 */
namespace MelviLix.Client.Panels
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
        Close
    }
}
