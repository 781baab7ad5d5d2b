/*
 * Driver that connects and disconnects asynchronously, returning tasks to await.
 */
using System.Threading.Tasks;

namespace MelviLix.Drivers.Common
{
    public interface IDriver
    {
        Task ConnectAsync();
        Task DisconnectAsync();
    }
}
