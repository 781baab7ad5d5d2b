/*
 * Describes one administrative log entry and moves it to and from the SQLite Admin table.
 * LogMessage adds SourceType, User and Data to the shared column parameters from GetParameters and
 * queues the INSERT. GetMessages runs a filtered select and rebuilds one object per row. The
 * column names in CreateTable must match both the INSERT and the row lookups.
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
    public class AdminLog : Log.Common.LogDataCommon
    {
        public AdminLog()
        {
        }

        /// <summary>
        /// Entries made here are always Event messages with the fixed assembly text "MelviLix";
        /// only the source type, user and message vary.
        /// </summary>
        public AdminLog(AdminLogSourceType type, string user, string message) :
            base(Common.MessageType.Event, "MelviLix", message)
        {
            this.SourceType = type;
            this.User = user;
        }
        public string User { get; set; }

        public static string TableName { get { return "Admin"; } }

        /// <summary>
        /// IF NOT EXISTS makes repeat runs do nothing, so a table already present keeps its
        /// existing columns.
        /// </summary>
        public static string CreateTable => "CREATE TABLE IF NOT EXISTS Admin (" + CommonColumns + ", SourceType INTEGER, User TEXT, Data BLOB)";

        public static void LogMessage(AdminLog logData, SQLiteDatabase database)
        {
            var parameters = GetParameters(logData);
            // The enum is stored as its integer value and cast back in GetMessages, so enum member
            // numbers must stay stable for old rows to read correctly.
            parameters.Add("@SourceType", new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.Int32, (int)logData.SourceType));
            parameters.Add("@User", StringParameter(logData.User));
            parameters.Add("@Data", new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.Binary, logData.Data));
            database.ExecuteNonQueryQueued(TableName,
                "INSERT INTO Admin (Time, Type, Assembly, Message, SourceType, User, Data) VALUES (@Time, @Type, @Assembly, @Message, @SourceType, @User, @Data)",
                parameters, logData);
        }

        public static List<LogDataCommon> GetMessages(LogFilter filter, SQLiteDatabase database, IServer host)
        {
            var messages = new List<LogDataCommon>();
            DataTable table = SelectMessages(database, TableName, filter, new List<string> { "user", "message" }, typeof(AdminLogSourceType), host);
            foreach (DataRow row in table.Rows)
            {
                var logData = new AdminLog();
                logData.ReadCommonColumns(row);
                // 0 is the fallback handed to DBValueToValue; the cast turns it into the member
                // numbered 0.
                logData.SourceType = (AdminLogSourceType)SQLiteDatabase.DBValueToValue(row["SourceType"], 0);
                logData.User = SQLiteDatabase.DBValueToValue(row["User"], string.Empty);
                // The as cast leaves Data null when the column holds DBNull or anything other than
                // a byte array.
                logData.Data = row["Data"] as byte[];
                messages.Add(logData);
            }
            return messages;
        }

        public AdminLogSourceType SourceType
        {
            get;
            set;
        }
        public byte[]? Data
        {
            get;
            set;
        }

        public override string ToString()
        {
            return TableName + " : " + Time.ToString() + " : " + User + " : " +
                SourceType.ToString() + " : " + Message;
        }
    }
}
