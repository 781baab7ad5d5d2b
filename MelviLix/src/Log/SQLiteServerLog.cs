using System;
using System.Collections.Generic;
using MelviLix.Helpers;
using MelviLix.Interfaces;
using MelviLix.Log.Common;
using MelviLix.Log.Data;
using System.Diagnostics;
using MelviLix.Log.Filters;

namespace MelviLix.Log
{
    public class SQLiteServerLog
    {
        private SQLiteDatabase mDataBase;
        private IServer mHost;

        public void CreateLogDatabase(string configPath, string path, string name, IServer server)
        {
            try
            {
                mHost = server;
                mDataBase = new SQLiteDatabase();

                mDataBase.ConnectToDatabase(path, name);

                String sqlRemoveOldTable = "DROP TABLE IF EXISTS Messages";
                mDataBase.ExecuteNonQuery(sqlRemoveOldTable, null);

                if (!mDataBase.ExecuteNonQuery(DevicesLog.CreateTable, null))
                {
                    SystemEventLog.WriteEntry("NORSAVANServer", "Could not create event database.", EventLogEntryType.Error);
                }
                if (!mDataBase.ExecuteNonQuery(UsersLog.CreateTable, null))
                {
                    SystemEventLog.WriteEntry("NORSAVANServer", "Could not create event database.", EventLogEntryType.Error);
                }
                if (!mDataBase.ExecuteNonQuery(AdminLog.CreateTable, null))
                {
                    SystemEventLog.WriteEntry("NORSAVANServer", "Could not create event database.", EventLogEntryType.Error);
                }
                if (!mDataBase.ExecuteNonQuery(MonitorLog.CreateTable, null))
                {
                    SystemEventLog.WriteEntry("NORSAVANServer", "Could not create event database.", EventLogEntryType.Error);
                }
                if (!mDataBase.ExecuteNonQuery(DebugLog.CreateTable, null))
                {
                    SystemEventLog.WriteEntry("NORSAVANServer", "Could not create event database.", EventLogEntryType.Error);
                }
            }
            catch (Exception ex)
            {
                SystemEventLog.WriteEntry("NORSAVANServer", "Error creating server log: " + ex.Message, EventLogEntryType.Error);
            }
        }

        public void LogMessage(LogDataCommon logData)
        {
            if (logData is DevicesLog deviceLogData)
            {
                DevicesLog.LogMessage(deviceLogData, mDataBase);
            }

            if (logData is UsersLog userLogData)
            {
                UsersLog.LogMessage(userLogData, mDataBase);
            }

            if (logData is AdminLog adminLogData)
            {
                AdminLog.LogMessage(adminLogData, mDataBase);
            }

            if (logData is MonitorLog monitorLogData)
            {
                MonitorLog.LogMessage(monitorLogData, mDataBase);
            }

            if (logData is DebugLog debugLogData)
            {
                DebugLog.LogMessage(debugLogData, mDataBase);
            }
        }

        public void ClearMessageLog(string table)
        {
            string sqlCommand = "DELETE FROM \"" + table?.Replace("\"", "\"\"") + "\"";
            mDataBase.ExecuteNonQuery(sqlCommand, null);
        }

        public List<LogDataCommon> GetLogMessages(string tableName, LogFilter filter)
        {
            if(tableName == DevicesLog.TableName)
                return DevicesLog.GetMessages(filter, mDataBase, mHost);
            else if (tableName == UsersLog.TableName)
                return UsersLog.GetMessages(filter, mDataBase, mHost);
            else if (tableName == AdminLog.TableName)
                return AdminLog.GetMessages(filter, mDataBase, mHost);
            else if (tableName == MonitorLog.TableName)
                return MonitorLog.GetMessages(filter, mDataBase, mHost);
            else if (tableName == DebugLog.TableName)
                return DebugLog.GetMessages(filter, mDataBase, mHost);
            return null;
        }

        // Clock was sent back in time, update LastTime everywhere so that new messages are displayed
        public void ClockSentBackInTime(DateTime currentTime)
        {
            LogUpdates.ClockSentBackInTime(currentTime);
        }
    }
}
