using System;
using System.Buffers.Binary;
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore.Diagnostics;

namespace MelviLix.Database;

public sealed class SqlitePragmaInterceptor : DbConnectionInterceptor
{
    private readonly bool _isSdCardHardware;

    public const int BusyTimeoutMs = 5000;

    public SqlitePragmaInterceptor(bool isSdCardHardware)
    {
        _isSdCardHardware = isSdCardHardware;
    }

    public override void ConnectionOpened(
        DbConnection connection,
        ConnectionEndEventData eventData)
    {
        using var command = connection.CreateCommand();
        command.CommandText = BuildPragmaSql();
        command.ExecuteNonQuery();
    }

    public override async Task ConnectionOpenedAsync(
        DbConnection connection,
        ConnectionEndEventData eventData,
        CancellationToken cancellationToken = default)
    {
        using var command = connection.CreateCommand();
        command.CommandText = BuildPragmaSql();
        await command.ExecuteNonQueryAsync(cancellationToken);
    }

    private string BuildPragmaSql()
    {
        // busy_timeout makes SQLite retry a locked database for up to 5000 ms before it reports
        // the database as busy.
        string sql = $"PRAGMA busy_timeout={BusyTimeoutMs};";
        if (_isSdCardHardware)
        {
            // Only wear-sensitive pragmas here
            sql += "PRAGMA journal_mode=WAL;" +
                   "PRAGMA synchronous=NORMAL;";
        }
        return sql;
    }
}
