/*
 * Writes a message to the Windows event log, or as "source: message" to the console under Mono,
 * where the entry type is dropped; any failure is silently ignored.
 */
using System.Diagnostics;
using MelviLix.Helpers.Hardware;

namespace MelviLix.Helpers
{
    public static class SystemEventLog
    {
        public static void WriteEntry(string source, string message, EventLogEntryType type)
        {
            try
            {
                if (!OS.Mono)
                    EventLog.WriteEntry(source, message, type);
                else
                    System.Console.WriteLine(source + ": " + message);
            }
            catch
            {

            }
        }
    }

}
