/*
 * Contract for a background connection job. Connect starts the work for a profile, progress and
 * success come back through the SetConnectionStatus and Connected events, and DisconnectAsync
 * stops it.
 */
using MelviLix.Client.Data;
using System.Threading.Tasks;

namespace UICommon.Common
{
    public delegate void ConnectionStatusDelegate(ConnectionStatusFormState state, string message);
    public delegate void ConnectedDelegate(IConnection downloadClass, ConnectionProfile currentProfile);

    public interface IConnection
    {
        event ConnectionStatusDelegate SetConnectionStatus;
        event ConnectedDelegate Connected;
        void Connect(ConnectionProfile profile);
        Task DisconnectAsync();
        void WriteConnectionStatus(ConnectionStatusFormState state, string message);
    }
}
