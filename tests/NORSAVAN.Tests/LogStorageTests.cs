using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MelviLix.Log;
using MelviLix.Log.Common;
using MelviLix.Log.Data;
using MelviLix.Log.Filters;
using MelviLix.Security.Data;
using Xunit;
using AdminTable = MelviLix.Log.Tables.Admin;
using DebugTable = MelviLix.Log.Tables.Debug;
using DevicesTable = MelviLix.Log.Tables.Devices;

namespace NORSAVAN.Tests;

/// <summary>The controller's SQLite event log (SQLiteServerLog over SQLiteDatabase, Mono.Data.Sqlite under Mono).</summary>
public sealed class LogStorageSqliteTests : IDisposable
{
    private readonly string _dir = Path.Combine(Path.GetTempPath(), "norsavan-log-" + Guid.NewGuid().ToString("N"));
    private readonly SQLiteServerLog _log = new();

    public LogStorageSqliteTests() => _log.CreateLogDatabase(_dir, _dir, "ServerLog", null);

    public void Dispose()
    {
        try { Directory.Delete(_dir, true); } catch (IOException) { }
    }

    private static LogFilter Search(string text, int page = 1) => new(false, DateTime.Now, text, page);

    private List<LogDataCommon> Read(string table, LogFilter filter) => _log.GetLogMessages(table, filter);

    // The queued writer stores after a short delay: wait (bounded) until the table holds the rows.
    private void WaitRows(string table, int count) =>
        Assert.True(SpinWait.SpinUntil(() => Read(table, new LogFilter()).Count == count, 5000), table + " never held " + count + " rows");

    private void LogSamples()
    {
        _log.LogMessage(new DevicesLog(MessageType.Error, "Drv", "Lamp1", "connection lost"));
        _log.LogMessage(new DevicesLog(MessageType.Event, "Drv", "Sensor", "battery low"));
        _log.LogMessage(new UsersLog(UserLogSourceType.Login, "anna", "logged in"));
        _log.LogMessage(new UsersLog(UserLogSourceType.Logout, "bob", "door open"));
        _log.LogMessage(new AdminLog(AdminLogSourceType.Rename, "anna", "renamed Lamp1"));
        _log.LogMessage(new AdminLog(AdminLogSourceType.Delete, "bob", "deleted Lamp2"));
        _log.LogMessage(new MonitorLog(MonitorLogSourceType.Value, "Building/Lamp1", "On", "True"));
        _log.LogMessage(new MonitorLog(MonitorLogSourceType.Setting, "Building/Sensor", "Address", "12"));
        _log.LogMessage(new DebugLog(DebugLogSourceType.Write, "Building/Lamp1", "tx", "01 02"));
        _log.LogMessage(new DebugLog(DebugLogSourceType.Read, "Building/Lamp1", "rx", "03 04"));
        foreach (string table in new[] { "Devices", "Users", "Admin", "Monitor", "Debug" })
        {
            WaitRows(table, 2);
        }
    }

    // Each row type goes through the queued writer into its table and reads back as its class, newest first.
    [Fact]
    public void LogsEachRowTypeReadsItBackAndClearsOneTable()
    {
        DateTime start = DateTime.Now.AddSeconds(-1);
        LogSamples();

        var devices = Read(DevicesLog.TableName, new LogFilter()).Cast<DevicesLog>().ToList();
        Assert.Equal(new[] { "Sensor", "Lamp1" }, devices.Select(d => d.Device));
        Assert.Equal((MessageType.Error, "Drv", "connection lost"), (devices[1].Type, devices[1].Assembly, devices[1].Message));
        Assert.True(devices[1].Time >= start.AddSeconds(-1) && devices[1].Time <= DateTime.Now.AddSeconds(1));
        Assert.Equal(new[] { "bob", "anna" }, Read(UsersLog.TableName, new LogFilter()).Cast<UsersLog>().Select(u => u.User));
        Assert.Equal(AdminLogSourceType.Delete, ((AdminLog)Read(AdminLog.TableName, new LogFilter())[0]).SourceType);
        var monitor = (MonitorLog)Read(MonitorLog.TableName, new LogFilter())[1];
        Assert.Equal(("Building/Lamp1", "On", "True", MonitorLogSourceType.Value), (monitor.Path, monitor.Name, monitor.Value, monitor.SourceType));
        Assert.Equal("Read,Write", string.Join(",", Read(DebugLog.TableName, new LogFilter()).Cast<DebugLog>().Select(d => d.SourceType)));
        Assert.True(LogUpdates.GetLastTime("Debug") >= start);

        _log.ClearMessageLog(UsersLog.TableName);
        Assert.Empty(Read(UsersLog.TableName, new LogFilter()));
        Assert.Equal(2, Read(AdminLog.TableName, new LogFilter()).Count);
        Assert.Null(Read("NoSuchTable", new LogFilter()));

        // A new log over the same folder keeps the rows.
        var reopened = new SQLiteServerLog();
        reopened.CreateLogDatabase(_dir, _dir, "ServerLog", null);
        Assert.Equal(2, reopened.GetLogMessages(DevicesLog.TableName, new LogFilter()).Count);
    }

    // Search rules: a free word matches a text column or names the source type; "column:value" searches that
    // column; an unknown type word matches nothing; an empty search is no filter.
    [Fact]
    public void SearchMatchesColumnsAndTypeWords()
    {
        LogSamples();

        string Users(string text) => string.Join(",", Read("Users", Search(text)).Cast<UsersLog>().Select(u => u.User));
        Assert.Equal("bob,anna", Users(""));
        Assert.Equal("bob", Users("logout"));
        Assert.Equal("anna", Users("user:ANNA"));
        Assert.Equal("bob", Users("\"door open\""));
        Assert.Equal("bob,anna", Users("logout anna"));
        Assert.Equal("", Users("type:nonsense"));
        Assert.Equal("anna", Users("type:login"));

        Assert.Equal(new[] { "Sensor" }, Read("Devices", Search("device:sens")).Cast<DevicesLog>().Select(d => d.Device));
        Assert.Equal(new[] { "tx" }, Read("Debug", Search("type:write")).Cast<DebugLog>().Select(d => d.Name));
        Assert.Equal(new[] { "Address" }, Read("Monitor", Search("path:Sensor")).Cast<MonitorLog>().Select(d => d.Name));
        Assert.Empty(Read("Admin", Search("user:anna message:deleted")));
    }

    // Pages hold Limit rows, page 1 the newest; the end and start times bound the rows.
    [Fact]
    public void PagesNewestFirstWithinTheTimeWindow()
    {
        LogSamples();

        var page2 = Search("", 2);
        page2.Limit = 1;
        Assert.Equal("anna", ((AdminLog)Read("Admin", page2).Single()).User);
        Assert.Empty(Read("Admin", new LogFilter(true, DateTime.Now.AddHours(-1), "", 1)));
        Assert.Equal(2, Read("Admin", new LogFilter(true, DateTime.Now.AddHours(1), "", 1)).Count);
        Assert.Empty(Read("Admin", new LogFilter { StartTime = DateTime.Now.AddHours(1) }));
    }

    // Past 100000 rows the writer deletes the oldest rows down to 90% of the limit.
    [Fact]
    public void PrunesOldestRowsPastTheRowLimit()
    {
        var database = new SQLiteDatabase();
        database.ConnectToDatabase(_dir, "ServerLog");
        Assert.True(database.ExecuteNonQuery(
            "WITH RECURSIVE n(i) AS (SELECT 1 UNION ALL SELECT i + 1 FROM n WHERE i < @Rows) " +
            "INSERT INTO Devices (Time, Type, Assembly, Message, Device) SELECT '2024-01-01 00:00:00', 0, 'Test', 'old ' || i, 'Dev' FROM n",
            new Dictionary<string, SQLiteDatabase.SQLiteDBParameterTypeValuePair>
            {
                { "@Rows", new SQLiteDatabase.SQLiteDBParameterTypeValuePair(System.Data.DbType.Int32, 100005) }
            }));

        _log.LogMessage(new DevicesLog(MessageType.Event, "Drv", "Lamp1", "newest"));

        Assert.True(SpinWait.SpinUntil(() => (long?)database.ExecuteSQLScalar("SELECT COUNT(*) FROM Devices", null) == 90000, 10000));
        Assert.Equal("old 10007", database.ExecuteSQLScalar("SELECT Message FROM Devices ORDER BY ID LIMIT 1", null));
        Assert.Equal("newest", Read("Devices", new LogFilter())[0].Message);
    }
}

/// <summary>The EF Core tables in the controller's data folder (Server.AppDir), run under Mono.</summary>
[Collection("ServerInstance")]
public class LogStorageEfTests
{
    private static LogFilter Search(string text) => new(false, DateTime.Now, text, 1);

    private static readonly DateTime Day = new(2024, 3, 1);

    // Add one and many (also async), read pages newest first, delete past a row count by time, clear.
    [Fact]
    public async Task DevicesTableAddsPagesDeletesByTimeAndClears()
    {
        using var server = new ServerDouble();
        var devices = new DevicesTable();
        await devices.EnsureCreatedAsync(CancellationToken.None);

        devices.AddItem(new DevicesLog(MessageType.Error, "Drv", "Lamp1", "connection lost") { Time = Day.AddHours(3) });
        devices.AddItems(new List<DevicesLog>
        {
            new(MessageType.Event, "Drv", "Lamp2", "connected") { Time = Day.AddHours(1) },
            new(MessageType.Alert, "Drv", "Sensor", "battery low") { Time = Day.AddHours(2) }
        });
        await devices.AddItemAsync(new DevicesLog(MessageType.Event, "Drv", "Lamp3", "switched on") { Time = Day.AddHours(4) }, CancellationToken.None);
        Assert.True(File.Exists(Path.Combine(server.AppDir, "Log.db")));

        var page = Search("");
        page.Limit = 2;
        page.CurrentPage = 2;
        Assert.Equal(new[] { "Lamp2", "Lamp1" }, devices.GetItemsFiltered(page).Select(d => d.Device));

        devices.DeleteExceedingByTime(3);
        Assert.Equal(new[] { "Lamp3", "Sensor", "Lamp1" }, devices.GetItemsFiltered(Search("")).Select(d => d.Device));

        await devices.DeleteExceedingByTimeAsync(2, CancellationToken.None);
        Assert.Equal(new[] { "Lamp3", "Lamp1" }, (await devices.GetItemsAsync(CancellationToken.None)).OrderBy(d => d.ID).Select(d => d.Device).Reverse());

        await devices.ClearAsync(CancellationToken.None);
        Assert.Empty(devices.GetItemsFiltered(Search("")));
    }

    // Devices: free text searches message and device; a column term narrows; times bound the rows.
    [Fact]
    public void DevicesSearchAndTimeWindow()
    {
        using var server = new ServerDouble();
        var devices = new DevicesTable();
        devices.EnsureCreated();
        devices.AddItems(new List<DevicesLog>
        {
            new(MessageType.Error, "Drv", "Lamp1", "connection lost") { Time = Day.AddHours(1) },
            new(MessageType.Event, "Drv", "Lamp2", "connected") { Time = Day.AddHours(2) },
            new(MessageType.Alert, "Drv", "Sensor", "battery low, Lamp1 off") { Time = Day.AddHours(3) }
        });

        string Find(LogFilter filter) => string.Join(",", devices.GetItemsFiltered(filter).Select(d => d.Device));
        Assert.Equal("Sensor,Lamp1", Find(Search("Lamp1")));
        Assert.Equal("Lamp2,Lamp1", Find(Search("device:lamp")));
        Assert.Equal("", Find(Search("nothing-like-this")));
        Assert.Equal("Lamp2", Find(new LogFilter(true, Day.AddHours(2.5), "", 1) { StartTime = Day.AddHours(1.5) }));
    }

    // Admin and Debug: "type:x" alone filters by source type, a free word that names a type also
    // finds that type.
    [Fact]
    public void AdminAndDebugTypeSearch()
    {
        using var server = new ServerDouble();
        var admin = new AdminTable();
        var debug = new DebugTable();
        admin.EnsureCreated();
        admin.AddItems(new List<AdminLog>
        {
            new(AdminLogSourceType.Rename, "anna", "renamed Lamp1"),
            new(AdminLogSourceType.Delete, "bob", "deleted Lamp2"),
            new(AdminLogSourceType.Login, "carl", "login ok")
        });
        debug.AddItems(new List<DebugLog>
        {
            new(DebugLogSourceType.Write, "Building/Lamp1", "tx", "01 02"),
            new(DebugLogSourceType.Read, "Building/Lamp1", "rx", "03 04"),
            new(DebugLogSourceType.Info, "Building/Lamp2", "state", "ok")
        });

        string Users(string text) => string.Join(",", admin.GetItemsFiltered(Search(text)).Select(a => a.User));
        Assert.Equal("carl", Users("type:login"));
        Assert.Equal("bob", Users("delete"));
        Assert.Equal("anna", Users("user:anna"));
        Assert.Equal("carl,bob,anna", Users(""));

        string Names(string text) => string.Join(",", debug.GetItemsFiltered(Search(text)).Select(d => d.Name));
        Assert.Equal("tx", Names("type:write"));
        Assert.Equal("rx", Names("read"));
        Assert.Equal("state", Names("path:Lamp2"));
    }

    // The attempt record lives in Security.db of the data folder; a new address is added, a known one updated.
    [Fact]
    public async Task SecurityRecordsLastAttemptPerAddress()
    {
        using var server = new ServerDouble();
        var security = new MelviLix.Security.Security();
        security.EnsureCreated();
        Assert.True(File.Exists(Path.Combine(server.AppDir, "Security.db")));

        security.WriteAttemptToDb(new BruteForceLog("127.0.0.5", Day.AddHours(1)));
        security.WriteAttemptToDb(new BruteForceLog("127.0.0.6", Day.AddHours(1)));
        security.WriteAttemptToDb(new BruteForceLog("127.0.0.5", Day.AddHours(2)));

        var rows = (await security.BruteForce.GetItemsAsync(CancellationToken.None)).OrderBy(r => r.Address).ToList();
        Assert.Equal(new[] { ("127.0.0.5", Day.AddHours(2)), ("127.0.0.6", Day.AddHours(1)) }, rows.Select(r => (r.Address, r.DateTime)));
        security.ClearAllConnectionPools();
    }
}
