/*
 * Kinds of monitor log entries covering values, settings, function runs and exceptions.
 */
namespace MelviLix.Log.Data
{
    public enum MonitorLogSourceType
    {
        Value,
        Setting,
        Debug,
        SetValue,
        SetSetting,
        RunFunction,
        Exception
    }
}
