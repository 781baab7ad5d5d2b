/*
 * Holds user-related log entries and maps them to the SQLite Users table. The full constructor
 * fixes the message type to Event and the assembly to "MelviLix". LogMessage adds SourceType and
 * User to the shared parameters from GetParameters and queues the INSERT under the table name.
 * GetMessages selects filtered rows and rebuilds each entry with ReadCommonColumns plus the two
 * extra columns.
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
    public class UsersLog : Log.Common.LogDataCommon
    {
        public UsersLog(UserLogSourceType type, string user, string message) :
            base(Common.MessageType.Event, "MelviLix", message)
        {
            this.SourceType = type;
            this.User = user;
        }

        public UsersLog()
        {
        }

        public UserLogSourceType SourceType
        {
            get;
            set;
        }
        public string User { get; set; }

        public static string TableName { get { return "Users"; } }

        public static string CreateTable => "CREATE TABLE IF NOT EXISTS Users (" + CommonColumns + ", SourceType INTEGER, User TEXT)";

        public static void LogMessage(UsersLog logData, SQLiteDatabase database)
        {
            var parameters = GetParameters(logData);
            // SourceType is written as its integer value and cast back in GetMessages, so the
            // numbering of UserLogSourceType members must not change once rows exist.
            parameters.Add("@SourceType", new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.Int32, (int)logData.SourceType));
            parameters.Add("@User", StringParameter(logData.User));
            database.ExecuteNonQueryQueued(TableName,
                "INSERT INTO Users (Time, Type, Assembly, Message, SourceType, User) VALUES (@Time, @Type, @Assembly, @Message, @SourceType, @User)",
                parameters, logData);
        }

        public static List<LogDataCommon> GetMessages(LogFilter filter, SQLiteDatabase database, IServer host)
        {
            var messages = new List<LogDataCommon>();
            DataTable table = SelectMessages(database, TableName, filter, new List<string> { "user", "message" }, typeof(UserLogSourceType), host);
            foreach (DataRow row in table.Rows)
            {
                var logData = new UsersLog();
                logData.ReadCommonColumns(row);
                // 0 is the fallback handed to DBValueToValue, and the cast maps it to the member
                // numbered 0.
                logData.SourceType = (UserLogSourceType)SQLiteDatabase.DBValueToValue(row["SourceType"], 0);
                logData.User = SQLiteDatabase.DBValueToValue(row["User"], string.Empty);
                messages.Add(logData);
            }
            return messages;
        }

        public override string ToString()
        {
            // Reads, for example, "Users : time : name : source type name : message".
            return TableName + " : " + Time.ToString() + " : " + User + " : " +
                SourceType.ToString() + " : " + Message;
        }
    }
}
