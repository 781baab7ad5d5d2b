// STAND-IN for the NORSAVANGeneral plugin: the building node, root of a configuration tree.
// NodeHost.Region reads IBuilding.Region from it; the configurator's log panels call its log functions,
// which run on the controller through its IServer.
using System.Globalization;
using System.Runtime.Serialization;
using MelviLix.Log.Common;
using MelviLix.Log.Data;
using MelviLix.Log.Filters;
using MelviLix.Node.Attributes;
using MelviLix.Node.Common;

namespace NORSAVANGeneral;

[Serializable]
[NodeInfo(DisplayName = "Building", Icon = "Building", Info = "The building: root of the configuration.",
    SystemNode = true, PreventDelete = true, AllowOnlySingle = true)]
public class Building : NodeBase, IBuilding
{
    private string _region = string.Empty;

    public Building()
    {
    }

    public Building(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt)
    {
    }

    /// <summary>
    /// Culture name (e.g. "de-CH") whose number and date formats override those of the users'
    /// language; empty for none.
    /// </summary>
    [NodeSetting(DisplayName = "Region", Description = "Culture name (e.g. en-US) for number and date formats; empty keeps the users' language formats.")]
    public string Region
    {
        get => _region;
        set
        {
            _region = value;
            OnPropertyChanged(nameof(Region));
        }
    }

    CultureInfo IBuilding.Region
    {
        get
        {
            if (string.IsNullOrWhiteSpace(_region)) return null;
            try
            {
                return CultureInfo.GetCultureInfo(_region.Trim());
            }
            catch (CultureNotFoundException)
            {
                return null;
            }
        }
    }

    [NodeFunction(Hidden = true)]
    public List<LogDataCommon> GetDeviceLog(string tableName, LogFilter filter)
    {
        if (tableName == DevicesLog.TableName) return Host.Server.GetDeviceLogMessages(filter).Cast<LogDataCommon>().ToList();
        if (tableName == UsersLog.TableName) return Host.Server.GetUsersLogMessages(filter).Cast<LogDataCommon>().ToList();
        if (tableName == AdminLog.TableName) return Host.Server.GetAdminLogMessages(filter).Cast<LogDataCommon>().ToList();
        if (tableName == MonitorLog.TableName) return Host.Server.GetMonitorLogMessages(filter).Cast<LogDataCommon>().ToList();
        if (tableName == DebugLog.TableName) return Host.Server.GetDebugLogMessages(filter).Cast<LogDataCommon>().ToList();
        return new List<LogDataCommon>();
    }

    [NodeFunction(Hidden = true)]
    public void ClearLog(string tableName) => Host.Server.ClearMessageLogAsync(tableName, System.Threading.CancellationToken.None).GetAwaiter().GetResult();

    [NodeFunction(Hidden = true)]
    public bool GetDebugStatus() => DebugLog.DebugEnabled;

    [NodeFunction(Hidden = true)]
    public void SetDebugStatus(bool enabled) => DebugLog.DebugEnabled = enabled;

    [NodeFunction(Hidden = true)]
    public bool GetMonitorStatus() => MonitorLog.LoggingEnabled;

    [NodeFunction(Hidden = true)]
    public void SetMonitorStatus(bool enabled) => MonitorLog.LoggingEnabled = enabled;
}
