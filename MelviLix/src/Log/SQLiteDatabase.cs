using System;
using System.Collections.Generic;
using System.IO;
using System.Data;
using System.Globalization;
using System.Timers;
using MelviLix.Log.Common;
using System.Data.SQLite;
using System.Collections;

namespace MelviLix.Log
{
    public class WriteQueue
    {
        public string SqlQuery { get; set; }
        public Dictionary<string, SQLiteDatabase.SQLiteDBParameterTypeValuePair> Parameters { get; set; }
        public LogDataCommon Object { get; set; }
        public string Table { get; set; }
    }

    public class SQLiteDatabase
    {
        private readonly Queue mQueue = System.Collections.Queue.Synchronized(new Queue());
        private string mConnectionString;
        private string mDirectory;
        private readonly System.Timers.Timer mTimer;
        private volatile bool mIsWriting;

        public static DateTime DateTimeNullValue => DateTime.MinValue;
        public static double DoubleNullValue => double.MinValue;
        public static int Int32NullValue => int.MinValue;

        public SQLiteDatabase()
        {
            mTimer = new System.Timers.Timer(500) { AutoReset = false };
            mTimer.Elapsed += OnQueuedTimerElapsed;
        }

        public bool ConnectToDatabase(string path, string name)
        {
            mDirectory = path;

            if (!Directory.Exists(mDirectory))
            {
                Directory.CreateDirectory(mDirectory);
            }

            if (!File.Exists(path + Path.DirectorySeparatorChar + name))
            {
                SetConnectionString(true, path, name);
            }
            else
            {
                SetConnectionString(false, path, name);
            }
            return true;
        }

        private void SetConnectionString(bool newDatabase, string path, string databaseName)
        {
            string newDB = (newDatabase) ? "True" : "False";

            mConnectionString = $"Data Source={path}{Path.DirectorySeparatorChar}{databaseName}" +
                                $"{".db"};UTF8Encoding=True;Version=3;" +
                                $"New={newDB};Compress=True;";
        }

        public void ExecuteNonQueryQueued(string table, string sqlQuery, Dictionary<string, SQLiteDBParameterTypeValuePair> parameters, LogDataCommon obj)
        {
            mQueue.Enqueue(new WriteQueue
            {
                Table = table,
                SqlQuery = sqlQuery,
                Parameters = parameters,
                Object = obj
            });
            if (!mIsWriting)
            {
                mIsWriting = true;
                mTimer.Start();
            }
        }

        private void OnQueuedTimerElapsed(object sender, ElapsedEventArgs e)
        {
            QueuedWrite();
        }

        private void QueuedWrite()
        {
            string table = "";
            int maxSize = 100000;
            int pruneSize = (int)((double)maxSize * 0.1);

            if (!MelviLix.Helpers.Hardware.OS.Mono)
            {
                try
                {
                    using (SQLiteConnection connection = new SQLiteConnection(mConnectionString))
                    {
                        connection.Open();

                        // Create a new transaction for all writes
                        using (SQLiteTransaction transaction = (SQLiteTransaction)connection.BeginTransaction())
                        {
                            while (mQueue.Count > 0)
                            {
                                var queueItem = (WriteQueue)mQueue.Dequeue();

                                using (SQLiteCommand command = connection.CreateCommand())
                                {
                                    table = queueItem.Table;
                                    command.CommandText = queueItem.SqlQuery;
                                    AddParametersToCommand(command, queueItem.Parameters, queueItem.Object);

                                    command.ExecuteNonQuery();
                                }
                            }

                            transaction.Commit();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Problem executing non query
                    Console.WriteLine("ExecuteNonQueryThread: " + ex.Message);
                    mQueue.Clear();// Prevent locking of the system on database lock
                }
            }
            else
            {
                try
                {
                    using (Mono.Data.Sqlite.SqliteConnection connection = new Mono.Data.Sqlite.SqliteConnection(mConnectionString))
                    {
                        connection.Open();

                        // Create a new transaction for all writes
                        using (Mono.Data.Sqlite.SqliteTransaction transaction = connection.BeginTransaction())
                        {
                            while (mQueue.Count > 0)
                            {
                                var queueItem = (WriteQueue)mQueue.Dequeue();

                                using (Mono.Data.Sqlite.SqliteCommand command = connection.CreateCommand())
                                {
                                    table = queueItem.Table;
                                    command.CommandText = queueItem.SqlQuery;
                                    AddParametersToCommandM(command, queueItem.Parameters, queueItem.Object);

                                    command.ExecuteNonQuery();
                                }
                            }

                            transaction.Commit();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Problem executing non query
                    Console.WriteLine("ExecuteNonQueryThread: " + ex.Message);
                    mQueue.Clear();// Prevent locking of the system on database lock
                }
            }

            // Prune the database if the size is above the limit
            if (!string.IsNullOrEmpty(table))
            {
                var size = (long?)ExecuteSQLScalar($"SELECT COUNT(*) FROM {table}", null);
                if (size > maxSize)
                {
                    var deleteString = $"DELETE FROM {table} WHERE ID IN (SELECT ID FROM {table} ORDER BY ID ASC " +
                        $" LIMIT {(size - maxSize) + pruneSize})";

                    ExecuteNonQuery(deleteString, null);
                }
            }

            mIsWriting = false;
        }

        public bool ExecuteNonQuery(string sqlQuery, Dictionary<string, SQLiteDBParameterTypeValuePair> parameters)
        {
            if (!MelviLix.Helpers.Hardware.OS.Mono)
            {
                try
                {
                    using (SQLiteConnection connection = new SQLiteConnection(mConnectionString))
                    {
                        connection.Open();

                        using (SQLiteCommand command = connection.CreateCommand())
                        {
                            command.CommandText = sqlQuery;
                            AddParametersToCommand(command, parameters);

                            command.ExecuteNonQuery();
                            return true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Problem executing non query
                    Console.WriteLine("ExecuteNonQuery: " + ex.Message);
                    return false;
                }
            }
            else
            {
                try
                {
                    using (Mono.Data.Sqlite.SqliteConnection connection = new Mono.Data.Sqlite.SqliteConnection(mConnectionString))
                    {
                        connection.Open();

                        using (Mono.Data.Sqlite.SqliteCommand command = connection.CreateCommand())
                        {
                            command.CommandText = sqlQuery;
                            AddParametersToCommandM(command, parameters);

                            command.ExecuteNonQuery();
                            return true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Problem executing non query
                    Console.WriteLine("ExecuteNonQuery: " + ex.Message);
                    return false;
                }
            }
        }

        public int ExecuteInsertQuery(string sqlQuery, Dictionary<string, SQLiteDBParameterTypeValuePair> parameters)
        {
            if (!MelviLix.Helpers.Hardware.OS.Mono)
            {
                try
                {
                    using (SQLiteConnection connection = new SQLiteConnection(mConnectionString))
                    {
                        connection.Open();

                        using (SQLiteCommand command = connection.CreateCommand())
                        {
                            command.CommandText = sqlQuery;
                            AddParametersToCommand(command, parameters);

                            command.ExecuteNonQuery();
                        }

                        // Must be in the same connection to get the last_insert_rowid
                        using (SQLiteCommand command = connection.CreateCommand())
                        {
                            command.CommandText = "SELECT last_insert_rowid()";
                            return (int)(long)command.ExecuteScalar();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Problem executing non query
                    Console.WriteLine("ExecuteInsertQuery: " + ex.Message + " " + sqlQuery);
                    return 0;
                }
            }
            else
            {
                try
                {
                    using (Mono.Data.Sqlite.SqliteConnection connection = new Mono.Data.Sqlite.SqliteConnection(mConnectionString))
                    {
                        connection.Open();

                        using (Mono.Data.Sqlite.SqliteCommand command = connection.CreateCommand())
                        {
                            command.CommandText = sqlQuery;
                            AddParametersToCommandM(command, parameters);

                            command.ExecuteNonQuery();
                        }

                        // Must be in the same connection to get the last_insert_rowid
                        using (Mono.Data.Sqlite.SqliteCommand command = connection.CreateCommand())
                        {
                            command.CommandText = "SELECT last_insert_rowid()";
                            return (int)(long)command.ExecuteScalar();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Problem executing non query
                    Console.WriteLine("ExecuteInsertQuery: " + ex.Message + " " + sqlQuery);
                    return 0;
                }
            }
        }

        public object ExecuteSQLScalar(string sqlQuery, Dictionary<string, SQLiteDBParameterTypeValuePair> parameters)
        {
            if (!MelviLix.Helpers.Hardware.OS.Mono)
            {
                try
                {
                    using (SQLiteConnection connection = new SQLiteConnection(mConnectionString))
                    {
                        connection.Open();

                        using (SQLiteCommand command = connection.CreateCommand())
                        {
                            command.CommandText = sqlQuery;
                            AddParametersToCommand(command, parameters);

                            var result = command.ExecuteScalar();
                            return result;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("ExecuteSQLScalar: " + ex.Message);
                    return null;
                }
            }
            else
            {
                try
                {
                    using (Mono.Data.Sqlite.SqliteConnection connection = new Mono.Data.Sqlite.SqliteConnection(mConnectionString))
                    {
                        connection.Open();

                        using (Mono.Data.Sqlite.SqliteCommand command = connection.CreateCommand())
                        {
                            command.CommandText = sqlQuery;
                            AddParametersToCommandM(command, parameters);

                            var result = command.ExecuteScalar();
                            return result;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("ExecuteSQLScalar: " + ex.Message);
                    return null;
                }
            }
        }

        public DataTable ExecuteSQL(string sqlQuery, Dictionary<string, SQLiteDBParameterTypeValuePair> parameters)
        {
            if (!MelviLix.Helpers.Hardware.OS.Mono)
            {
                var results = new DataTable();
                try
                {
                    using (SQLiteConnection connection = new SQLiteConnection(mConnectionString))
                    {
                        connection.Open();

                        using (SQLiteCommand command = new SQLiteCommand(sqlQuery, connection))
                        {
                            AddParametersToCommand(command, parameters);

                            using (SQLiteDataAdapter dataAdapter = new SQLiteDataAdapter())
                            {
                                dataAdapter.SelectCommand = command;

                                dataAdapter.AcceptChangesDuringFill = true;
                                dataAdapter.Fill(results);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    results = null;
                }
                return results;
            }
            else
            {
                var results = new DataTable("default");
                try
                {
                    using (Mono.Data.Sqlite.SqliteConnection connection = new Mono.Data.Sqlite.SqliteConnection(mConnectionString))
                    {
                        connection.Open();

                        using (Mono.Data.Sqlite.SqliteCommand command = new Mono.Data.Sqlite.SqliteCommand(sqlQuery, connection))
                        {
                            AddParametersToCommandM(command, parameters);

                            using (Mono.Data.Sqlite.SqliteDataAdapter dataAdapter = new Mono.Data.Sqlite.SqliteDataAdapter())
                            {
                                dataAdapter.SelectCommand = command;

                                dataAdapter.Fill(results);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("ExecuteSQL: " + ex.Message);
                    results = null;
                }
                return results;
            }
        }

        public void SaveTable(DataTable dt)
        {
            if(!MelviLix.Helpers.Hardware.OS.Mono)
            {
                try
                {
                    using (SQLiteConnection connection = new SQLiteConnection(mConnectionString))
                    {
                        connection.Open();

                        string sql = "SELECT * FROM " + dt.TableName;

                        //if we want to receive the data from sql we put the results in a SQLiteDataAdapter
                        using (var adapter = new SQLiteDataAdapter(sql, connection))
                        {
                            //we use this SQLiteDataAdapter as a simple command holder
                            using (SQLiteCommand command = adapter.SelectCommand = new SQLiteCommand(sql, connection))
                            {
                                //we need this SQLiteDataAdapter for the batch (we will use it with its method Update)
                                using (new SQLiteCommandBuilder(adapter))
                                {
                                    //pass the updated table and save the changes in the database file
                                    adapter.Update(dt);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("SaveTable: " + ex.Message);
                }
            }
            else
            {
                try
                {
                    using (Mono.Data.Sqlite.SqliteConnection connection = new Mono.Data.Sqlite.SqliteConnection(mConnectionString))
                    {
                        connection.Open();

                        string sql = "SELECT * FROM " + dt.TableName;

                        //if we want to receive the data from sql we put the results in a SQLiteDataAdapter
                        using (var adapter = new Mono.Data.Sqlite.SqliteDataAdapter(sql, connection))
                        {
                            //we use this SQLiteDataAdapter as a simple command holder
                            using (Mono.Data.Sqlite.SqliteCommand command = adapter.SelectCommand = new Mono.Data.Sqlite.SqliteCommand(sql, connection))
                            {
                                //we need this SQLiteDataAdapter for the batch (we will use it with its method Update)
                                using (new Mono.Data.Sqlite.SqliteCommandBuilder(adapter))
                                {
                                    //pass the updated table and save the changes in the database file
                                    adapter.Update(dt);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("SaveTable: " + ex.Message);
                }
            }
        }

        // If the parameters have an asyncObj, it is for writing events so update the timestamp for consistency
        public static void AddParametersToCommand(SQLiteCommand command, Dictionary<string, SQLiteDBParameterTypeValuePair> parameters,
                                                  LogDataCommon asyncObj = null)
        {
            if (parameters != null && parameters.Count > 0)
            {
                foreach (var key in parameters.Keys)
                {
                    try
                    {
                        if (key != null)
                        {
                            DbType type = parameters[key].SQLiteParameterDbType;
                            object value = parameters[key].SQLiteParameterValue;
                            if (type == DbType.DateTime)
                            {
                                if (asyncObj != null)
                                {
                                    DateTime currTime = DateTime.Now;
                                    command.Parameters.Add(key, DbType.String).Value = 
                                        (currTime).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                                    LogUpdates.UpdateLastTime(asyncObj, currTime);
                                }
                                else
                                {
                                    command.Parameters.Add(key, DbType.String).Value = 
                                        ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                                }
                            }
                            else if (type == DbType.Binary)
                            {
                                if (value == null)
                                {
                                    command.Parameters.Add(key, type).Value = null;
                                }
                                else
                                {
                                    command.Parameters.Add(key, DbType.Binary, ((byte[])value).Length).Value = (byte[])value;
                                }
                            }
                            else
                            {
                                command.Parameters.Add(key, type).Value = value;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        public static void AddParametersToCommandM(Mono.Data.Sqlite.SqliteCommand command, Dictionary<string, SQLiteDBParameterTypeValuePair> parameters,
                                                  LogDataCommon asyncObj = null)
        {
            if (parameters != null && parameters.Count > 0)
            {
                foreach (var key in parameters.Keys)
                {
                    if (key != null)
                    {
                        DbType type = parameters[key].SQLiteParameterDbType;
                        object value = parameters[key].SQLiteParameterValue;
                        if (type == DbType.DateTime)
                        {
                            if (asyncObj != null)
                            {
                                DateTime currTime = DateTime.Now;
                                command.Parameters.Add(key, DbType.String).Value =
                                    (currTime).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                                LogUpdates.UpdateLastTime(asyncObj, currTime);
                            }
                            else
                            {
                                command.Parameters.Add(key, DbType.String).Value =
                                    ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                            }
                        }
                        else if (type == DbType.Binary)
                        {
                            if (value == null)
                            {
                                command.Parameters.Add(key, type).Value = null;
                            }
                            else
                            {
                                command.Parameters.Add(key, DbType.Binary, ((byte[])value).Length).Value = (byte[])value;
                            }
                        }
                        else
                        {
                            command.Parameters.Add(key, type).Value = value;
                        }
                    }
                }
            }
        }

        public static DateTime DBValueToValue(object databaseValue, DateTime value)
        {
            if (databaseValue == null || databaseValue == DBNull.Value)
                return DateTimeNullValue;
            try
            {
                if (databaseValue is DateTime)
                {
                    var v = (DateTime)databaseValue;
                    return v;
                }

                return DateTime.ParseExact((string)databaseValue, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return DateTimeNullValue;
            }
        }

        public static string DBValueToValue(object databaseValue, string value)
        {
            if (databaseValue == null || databaseValue == DBNull.Value)
                return String.Empty;
            return databaseValue.ToString();
        }

        public static double DBValueToValue(object databaseValue, double value)
        {
            if (databaseValue == null || databaseValue == DBNull.Value)
                return DoubleNullValue;
            try
            {
                if (databaseValue is double)
                {
                    var v = (double)databaseValue;
                    return v;
                }
                else
                    return Convert.ToDouble(databaseValue.ToString());
            }
            catch (Exception)
            {
                return DoubleNullValue;
            }
        }

        public static int DBValueToValue(object databaseValue, int value)
        {
            if (databaseValue == null || databaseValue == DBNull.Value)
                return Int32NullValue;

            try
            {
                return Convert.ToInt32(databaseValue);
            }
            catch (Exception)
            {
                return Int32NullValue;
            }
        }

        public class SQLiteDBParameterTypeValuePair
        {
            public DbType SQLiteParameterDbType { get; set; }
            public object SQLiteParameterValue { get; set; }

            public SQLiteDBParameterTypeValuePair(DbType type, object value)
            {
                SQLiteParameterDbType = type;
                SQLiteParameterValue = value;
            }
        }
    }
}
