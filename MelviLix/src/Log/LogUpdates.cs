using System;
using System.Collections.Generic;
using System.Reflection;
using MelviLix.Log.Common;

namespace MelviLix.Log
{
    /// <summary>
    /// The time each log table was last written, so that readers can tell whether new messages arrived.
    /// </summary>
    public static class LogUpdates
    {
        private static readonly object mLock = new object();
        private static readonly Dictionary<string, DateTime> mLastTimes = new Dictionary<string, DateTime>();

        /// <summary>Records that the table of <paramref name="logData"/> was written at <paramref name="time"/>.</summary>
        public static void UpdateLastTime(LogDataCommon logData, DateTime time)
        {
            if (logData == null)
            {
                return;
            }

            string table = GetTableName(logData.GetType());
            lock (mLock)
            {
                mLastTimes[table] = time;
            }
        }

        /// <summary>The time <paramref name="table"/> was last written, DateTime.MinValue if never since start.</summary>
        public static DateTime GetLastTime(string table)
        {
            lock (mLock)
            {
                return table != null && mLastTimes.TryGetValue(table, out DateTime time) ? time : DateTime.MinValue;
            }
        }

        /// <summary>The clock was set back: every table counts as written now, so that readers do not wait for the old time.</summary>
        public static void ClockSentBackInTime(DateTime currentTime)
        {
            lock (mLock)
            {
                foreach (string table in new List<string>(mLastTimes.Keys))
                {
                    mLastTimes[table] = currentTime;
                }
            }
        }

        // Log data classes name their table in a static TableName property.
        private static string GetTableName(Type type)
        {
            PropertyInfo property = type.GetProperty("TableName", BindingFlags.Public | BindingFlags.Static);
            return property?.GetValue(null) as string ?? type.Name;
        }
    }
}
