/*
 * Records monitored values as rows of the SQLite Monitor table, with a path, a name, a value and
 * an integer source type. Entries built by the full constructor are Event messages from "MelviLix"
 * with an empty Message, so their content is in the extra columns. LogMessage queues the
 * parameterized INSERT. GetMessages rebuilds entries from filtered rows, falling back to 0 or
 * empty strings. The static LoggingEnabled flag is one value shared by the whole process.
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
    public class MonitorLog : Log.Common.LogDataCommon
    {
        public MonitorLog(MonitorLogSourceType type, string path, string name, string value) :
            base(Common.MessageType.Event, "MelviLix", "")
        {
            this.SourceType = type;
            this.Path = path;
            this.Name = name;
            this.Value = value;
        }

        public MonitorLog()
        {
        }

        public MonitorLogSourceType SourceType
        {
            get;
            set;
        }
        public string Path { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }

        public static string TableName { get { return "Monitor"; } }

        /// <summary>
        /// Repeat runs leave an existing Monitor table and its columns unchanged.
        /// </summary>
        public static string CreateTable => "CREATE TABLE IF NOT EXISTS Monitor (" + CommonColumns + ", SourceType INTEGER, Path TEXT, Name TEXT, Value TEXT)";

        public static void LogMessage(MonitorLog logData, SQLiteDatabase database)
        {
            var parameters = GetParameters(logData);
            // Stored as the enum's integer and cast back in GetMessages, so the member numbering
            // must stay stable.
            parameters.Add("@SourceType", new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.Int32, (int)logData.SourceType));
            parameters.Add("@Path", StringParameter(logData.Path));
            parameters.Add("@Name", StringParameter(logData.Name));
            parameters.Add("@Value", StringParameter(logData.Value));
            database.ExecuteNonQueryQueued(TableName,
                "INSERT INTO Monitor (Time, Type, Assembly, Message, SourceType, Path, Name, Value) VALUES (@Time, @Type, @Assembly, @Message, @SourceType, @Path, @Name, @Value)",
                parameters, logData);
        }

        public static List<LogDataCommon> GetMessages(LogFilter filter, SQLiteDatabase database, IServer host)
        {
            var messages = new List<LogDataCommon>();
            // The message column is left out of this list, while Admin and Users include it.
            DataTable table = SelectMessages(database, TableName, filter, new List<string> { "path", "name", "value" }, typeof(MonitorLogSourceType), host);
            foreach (DataRow row in table.Rows)
            {
                var logData = new MonitorLog();
                logData.ReadCommonColumns(row);
                logData.SourceType = (MonitorLogSourceType)SQLiteDatabase.DBValueToValue(row["SourceType"], 0);
                logData.Path = SQLiteDatabase.DBValueToValue(row["Path"], string.Empty);
                logData.Name = SQLiteDatabase.DBValueToValue(row["Name"], string.Empty);
                logData.Value = SQLiteDatabase.DBValueToValue(row["Value"], string.Empty);
                messages.Add(logData);
            }
            return messages;
        }
        public static bool LoggingEnabled { get; set; }

        public override string ToString()
        {
            // Leaves out Type and Message; for path a, name b and value c it reads "Monitor : time
            // : a : b : c".
            return TableName + " : " + Time.ToString() + " : " + Path + " : "
                + Name + " : " + Value;
        }
    }
}
