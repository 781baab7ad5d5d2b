/*
 * Declares a connection that is started from a ConnectionProfile and can be disconnected. It
 * reports status and progress through events, and raises Connected with a handler that receives
 * the connection and a profile.
 */
using MelviLix.Client.Data;
using MelviLix.Client.Panels;

namespace MelviLix.Client
{
    public delegate void DownloadNewVersionDelegate();
    public delegate void ConnectedDelegate(IConnection downloadClass, ConnectionProfile currentProfile);
    public delegate void ConnectionStatusDelegate(ConnectionStatusFormState state, string message);

    public interface IConnection
    {
        event ConnectionStatusDelegate SetConnectionStatus;

        event SetProgressBarDelegate SetProgressBar;

        event ConnectedDelegate Connected;

        void Connect(ConnectionProfile profile);

        void Disconnect();

        /// <summary>
        /// Takes the same state and message pair that the SetConnectionStatus event carries.
        /// </summary>
        void WriteConnectionStatus(ConnectionStatusFormState state, string message);
    }
    public delegate void SetProgressBarDelegate(int value);
}
