/*
 * Kinds of debug log entries: writes, reads, informational notes and exceptions.
 */
namespace MelviLix.Log.Data
{
    public enum DebugLogSourceType
    {
        Write,
        Read,
        Info,
        Exception
    }
}
