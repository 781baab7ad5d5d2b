/*
 * Table name plus calls to disconnect and reconnect its database connections.
 */
using System.Transactions;

namespace MelviLix.Database
{
    public interface IDatabaseTable
    {
        string Table { get; }
        void DisconnectDatabases();
        void ConnectDatabases();
    }
}
