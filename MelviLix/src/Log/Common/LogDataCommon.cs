using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.Json.Serialization;
using MelviLix.Database;
using MelviLix.Interfaces;
using MelviLix.Log.Filters;

namespace MelviLix.Log.Common
{
    // Lists of log messages travel as List<LogDataCommon> (configurator ← controller); the panels need each
    // message back as its own class. The discriminators are type names as Reflector.ResolveTypeString reads them.
    [Serializable]
    [JsonPolymorphic(UnknownDerivedTypeHandling = JsonUnknownDerivedTypeHandling.FallBackToNearestAncestor)]
    [JsonDerivedType(typeof(Data.DevicesLog), "MelviLix.Log.Data.DevicesLog, MelviLix")]
    [JsonDerivedType(typeof(Data.UsersLog), "MelviLix.Log.Data.UsersLog, MelviLix")]
    [JsonDerivedType(typeof(Data.AdminLog), "MelviLix.Log.Data.AdminLog, MelviLix")]
    [JsonDerivedType(typeof(Data.MonitorLog), "MelviLix.Log.Data.MonitorLog, MelviLix")]
    [JsonDerivedType(typeof(Data.DebugLog), "MelviLix.Log.Data.DebugLog, MelviLix")]
    public class LogDataCommon : DbItemBase
    {
        public LogDataCommon()
        {
            Time = DateTime.Now;
        }

        public LogDataCommon(MessageType type, string assembly, string message)
        {
            this.Time = DateTime.Now;
            this.Type = type;
            this.Assembly = assembly;
            this.Message = message;
        }

        public DateTime Time { get; set; }
        public MessageType Type { get; set; }
        public string Assembly { get; set; }
        public string Message { get; set; }

        // Columns every table of the server log (SQLiteServerLog) starts with; the log classes add theirs.
        protected const string CommonColumns = "ID INTEGER PRIMARY KEY AUTOINCREMENT, Time TEXT, Type INTEGER, Assembly TEXT, Message TEXT";

        // Parameters of the common columns for an INSERT; @Time is stamped with the write time by SQLiteDatabase.
        protected static Dictionary<string, SQLiteDatabase.SQLiteDBParameterTypeValuePair> GetParameters(LogDataCommon logData)
        {
            return new Dictionary<string, SQLiteDatabase.SQLiteDBParameterTypeValuePair>
            {
                { "@Time", new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.DateTime, logData.Time) },
                { "@Type", new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.Int32, (int)logData.Type) },
                { "@Assembly", new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.String, (object)logData.Assembly ?? DBNull.Value) },
                { "@Message", new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.String, (object)logData.Message ?? DBNull.Value) }
            };
        }

        protected static SQLiteDatabase.SQLiteDBParameterTypeValuePair StringParameter(string value)
        {
            return new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.String, (object)value ?? DBNull.Value);
        }

        // Reads the common columns of a row of the server log.
        protected void ReadCommonColumns(DataRow row)
        {
            this.ID = SQLiteDatabase.DBValueToValue(row["ID"], 0);
            this.Time = SQLiteDatabase.DBValueToValue(row["Time"], DateTime.MinValue);
            this.Type = (MessageType)SQLiteDatabase.DBValueToValue(row["Type"], 0);
            this.Assembly = SQLiteDatabase.DBValueToValue(row["Assembly"], string.Empty);
            this.Message = SQLiteDatabase.DBValueToValue(row["Message"], string.Empty);
        }

        /// <summary>
        /// One page of a server log table, newest first, as the filter asks: times, column terms
        /// ("column:value") and free words; a free word matches a text column or names the source type.
        /// <paramref name="columns"/> are the searchable text columns; "type" searches SourceType
        /// (values of <paramref name="sourceTypes"/>).
        /// </summary>
        protected static DataTable SelectMessages(SQLiteDatabase database, string table, LogFilter filter,
            List<string> columns, System.Type sourceTypes, IServer host)
        {
            var parameters = new Dictionary<string, SQLiteDatabase.SQLiteDBParameterTypeValuePair>();
            var conditions = new List<string>();

            if (filter.StartTime != DateTime.MinValue)
            {
                conditions.Add("Time > @StartTime");
                parameters.Add("@StartTime", new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.DateTime, filter.StartTime));
            }
            if (filter.EndTime != DateTime.MaxValue)
            {
                conditions.Add("Time < @EndTime");
                parameters.Add("@EndTime", new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.DateTime, filter.EndTime));
            }

            var searchColumns = new List<string>(columns);
            if (sourceTypes != null)
            {
                searchColumns.Add("type");
            }
            filter.SetSearchCriteria(filter.SearchText, searchColumns);

            var anyColumnTerms = new List<string>();
            foreach (ColumnFilter columnFilter in filter.ColumnFilters)
            {
                string name = "@Search" + parameters.Count;
                int? sourceType = sourceTypes == null ? null : SourceTypeValue(sourceTypes, columnFilter.ColumnValue);

                if (columnFilter.ColumnName == "type")
                {
                    // A type that does not exist matches no message
                    conditions.Add(sourceType != null ? "SourceType = " + name : "0 = 1");
                    parameters.Add(name, new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.Int32, sourceType ?? -1));
                }
                else if (columnFilter.ColumnName != string.Empty)
                {
                    conditions.Add("\"" + columnFilter.ColumnName + "\" LIKE " + name);
                    parameters.Add(name, StringParameter("%" + columnFilter.ColumnValue + "%"));
                }
                else
                {
                    List<string> alternatives = columns.Select(c => "\"" + c + "\" LIKE " + name).ToList();
                    parameters.Add(name, StringParameter("%" + columnFilter.ColumnValue + "%"));
                    if (sourceType != null)
                    {
                        string typeName = "@Search" + parameters.Count;
                        alternatives.Add("SourceType = " + typeName);
                        parameters.Add(typeName, new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.Int32, sourceType.Value));
                    }
                    anyColumnTerms.Add("(" + string.Join(" OR ", alternatives) + ")");
                }
            }
            if (anyColumnTerms.Count > 0)
            {
                conditions.Add("(" + string.Join(" OR ", anyColumnTerms) + ")");
            }

            string sql = "SELECT * FROM " + table +
                (conditions.Count > 0 ? " WHERE " + string.Join(" AND ", conditions) : "") +
                " ORDER BY ID DESC LIMIT @Limit OFFSET @Offset";
            parameters.Add("@Limit", new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.Int32, filter.Limit));
            parameters.Add("@Offset", new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.Int32, filter.Offset));

            DataTable result = database?.ExecuteSQL(sql, parameters);
            if (result == null)
            {
                host?.Debug("Could not read the log table " + table + ".");
                result = new DataTable(table);
            }
            return result;
        }

        private static int? SourceTypeValue(System.Type sourceTypes, string text)
        {
            string name = Enum.GetNames(sourceTypes).FirstOrDefault(n => string.Equals(n, text?.Trim(), StringComparison.OrdinalIgnoreCase));
            return name == null ? null : (int?)Convert.ToInt32(Enum.Parse(sourceTypes, name));
        }
    }
}
