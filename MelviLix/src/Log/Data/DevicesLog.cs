/*
 * Stores device log entries in the SQLite Devices table and reads them back. Unlike the other
 * entry types, the caller chooses the message type and the assembly. LogMessage adds the Device
 * column to the shared parameters and queues the INSERT. GetMessages turns each filtered row back
 * into an object.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MelviLix.Interfaces;
using MelviLix.Log.Common;
using MelviLix.Log.Filters;

namespace MelviLix.Log.Data
{
    [Serializable]
    public class DevicesLog : Log.Common.LogDataCommon
    {
        public DevicesLog()
        {
        }

        public DevicesLog(Common.MessageType type, string assembly, string device, string message) :
            base(type, assembly, message)
        {
            this.Device = device;
        }
        public string Device { get; set; }
        /// <summary>
        /// Uses the current culture's short date and short time patterns, joined by a single space.
        /// </summary>
        public string TimeString { get { return Time.ToShortDateString() + " " + Time.ToShortTimeString(); } }

        public static string TableName { get { return "Devices"; } }

        public static string CreateTable => "CREATE TABLE IF NOT EXISTS Devices (" + CommonColumns + ", Device TEXT)";

        public static void LogMessage(DevicesLog logData, SQLiteDatabase database)
        {
            var parameters = GetParameters(logData);
            parameters.Add("@Device", StringParameter(logData.Device));
            database.ExecuteNonQueryQueued(TableName,
                "INSERT INTO Devices (Time, Type, Assembly, Message, Device) VALUES (@Time, @Type, @Assembly, @Message, @Device)",
                parameters, logData);
        }

        public static List<LogDataCommon> GetMessages(LogFilter filter, SQLiteDatabase database, IServer host)
        {
            var messages = new List<LogDataCommon>();
            // null goes where the other tables pass a source-type enum, since Devices has no
            // SourceType column.
            DataTable table = SelectMessages(database, TableName, filter, new List<string> { "device", "message" }, null, host);
            foreach (DataRow row in table.Rows)
            {
                var logData = new DevicesLog();
                logData.ReadCommonColumns(row);
                logData.Device = SQLiteDatabase.DBValueToValue(row["Device"], string.Empty);
                messages.Add(logData);
            }
            return messages;
        }
        public override string ToString()
        {
            // Shows the message type, which varies for this entry type; the Admin and Users forms
            // show SourceType in its place.
            return TableName + " : " + Time.ToString() + " : " + Type.ToString() + " : " + Device + " : " + Message;
        }
    }
}
