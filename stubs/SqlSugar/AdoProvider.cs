// Stands in for SqlSugar's Ado object: hand-written SQL (ExecuteCommand, GetDataTable) and transactions
// (BeginTran, CommitTran, RollbackTran) on the client's SQLite file, through System.Data.SQLite.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace SqlSugar
{
    /// <summary>
    /// Each call opens the file and closes it again; between BeginTran and CommitTran/RollbackTran one connection
    /// stays open and every call of the client runs on it.
    /// </summary>
    public class AdoProvider
    {
        private readonly SqlSugarClient client;
        private readonly object sync = new object();
        private SQLiteConnection tranConnection;
        private SQLiteTransaction transaction;

        internal AdoProvider(SqlSugarClient client)
        {
            this.client = client;
        }

        /// <summary>
        /// Runs one or more statements (separated by ';'); returns the number of rows they changed.
        /// </summary>
        public int ExecuteCommand(string sql, params SugarParameter[] parameters)
        {
            return Use(c => Execute(c, sql, parameters));
        }

        public DataTable GetDataTable(string sql, params SugarParameter[] parameters)
        {
            return Use(c =>
            {
                var table = new DataTable();
                using (SQLiteCommand cmd = Command(c, sql, parameters))
                {
                    LogBefore(sql, parameters);
                    using (var adapter = new SQLiteDataAdapter(cmd))
                    {
                        adapter.Fill(table);
                    }
                    LogAfter(sql, parameters);
                }
                return table;
            });
        }

        public void BeginTran()
        {
            lock (sync)
            {
                if (transaction != null)
                {
                    return;
                }
                tranConnection = Open();
                transaction = tranConnection.BeginTransaction();
            }
        }

        public void CommitTran()
        {
            lock (sync)
            {
                if (transaction != null)
                {
                    transaction.Commit();
                }
                EndTran();
            }
        }

        public void RollbackTran()
        {
            lock (sync)
            {
                if (transaction != null)
                {
                    transaction.Rollback();
                }
                EndTran();
            }
        }

        /// <summary>
        /// Closes the open connection, if any; a transaction still running is rolled back.
        /// </summary>
        public void Close()
        {
            RollbackTran();
        }

        private void EndTran()
        {
            if (transaction != null)
            {
                transaction.Dispose();
            }
            if (tranConnection != null)
            {
                tranConnection.Dispose();
            }
            transaction = null;
            tranConnection = null;
        }

        private SQLiteConnection Open()
        {
            var connection = new SQLiteConnection(client.CurrentConnectionConfig.ConnectionString);
            connection.Open();
            // Another client (or thread) writing to the same file makes this one wait instead of failing.
            using (var cmd = new SQLiteCommand("PRAGMA busy_timeout = 10000", connection))
            {
                cmd.ExecuteNonQuery();
            }
            return connection;
        }

        /// <summary>
        /// Runs work on the transaction's connection, or on a connection opened for it alone.
        /// </summary>
        internal TResult Use<TResult>(Func<SQLiteConnection, TResult> work)
        {
            SQLiteConnection current = tranConnection;
            if (current != null)
            {
                lock (sync)
                {
                    return work(current);
                }
            }
            using (SQLiteConnection connection = Open())
            {
                return work(connection);
            }
        }

        /// <summary>
        /// Like Use, with all of work's statements in one transaction (the client's, if one is running).
        /// </summary>
        internal TResult UseTransaction<TResult>(Func<SQLiteConnection, TResult> work)
        {
            if (tranConnection != null)
            {
                return Use(work);
            }
            using (SQLiteConnection connection = Open())
            using (SQLiteTransaction tran = connection.BeginTransaction())
            {
                TResult result = work(connection);
                tran.Commit();
                return result;
            }
        }

        internal int Execute(SQLiteConnection connection, string sql, IEnumerable<SugarParameter> parameters)
        {
            SugarParameter[] pars = (parameters ?? Enumerable.Empty<SugarParameter>()).ToArray();
            using (SQLiteCommand cmd = Command(connection, sql, pars))
            {
                LogBefore(sql, pars);
                int count = cmd.ExecuteNonQuery();
                LogAfter(sql, pars);
                return count;
            }
        }

        /// <summary>
        /// Reads entities of the given class; every value is read as text and converted to the property's type.
        /// </summary>
        internal List<object> Read(SQLiteConnection connection, EntityInfo info, string sql, IEnumerable<SugarParameter> parameters, List<long> rowIds)
        {
            SugarParameter[] pars = (parameters ?? Enumerable.Empty<SugarParameter>()).ToArray();
            SQLiteConnectionFlags flags = connection.Flags;
            connection.Flags = flags | SQLiteConnectionFlags.GetAllAsText;
            try
            {
                using (SQLiteCommand cmd = Command(connection, sql, pars))
                {
                    LogBefore(sql, pars);
                    List<object> list;
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        list = info.ReadAll(reader, rowIds);
                    }
                    LogAfter(sql, pars);
                    return list;
                }
            }
            finally
            {
                connection.Flags = flags;
            }
        }

        internal object Scalar(SQLiteConnection connection, string sql, IEnumerable<SugarParameter> parameters)
        {
            SugarParameter[] pars = (parameters ?? Enumerable.Empty<SugarParameter>()).ToArray();
            using (SQLiteCommand cmd = Command(connection, sql, pars))
            {
                LogBefore(sql, pars);
                object value = cmd.ExecuteScalar();
                LogAfter(sql, pars);
                return value;
            }
        }

        private SQLiteCommand Command(SQLiteConnection connection, string sql, SugarParameter[] parameters)
        {
            var cmd = new SQLiteCommand(sql, connection);
            if (transaction != null && connection == tranConnection)
            {
                cmd.Transaction = transaction;
            }
            foreach (SugarParameter p in parameters)
            {
                cmd.Parameters.AddWithValue(p.ParameterName, SqlValue.ToDb(p.Value));
            }
            return cmd;
        }

        private void LogBefore(string sql, SugarParameter[] parameters)
        {
            client.Aop.OnLogExecuting?.Invoke(sql, parameters);
        }

        private void LogAfter(string sql, SugarParameter[] parameters)
        {
            client.Aop.OnLogExecuted?.Invoke(sql, parameters);
        }
    }
}
