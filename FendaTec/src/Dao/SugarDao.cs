using System;
using SqlSugar;

namespace FendaTec.Dao
{
    /// <summary>
    /// The main ("stable") database, named by AppContext.Instance.CurrentDbNameV5. Same shape as
    /// ConfigSugarDao and LogSugarDao: every Instance is a new client that opens the file for each
    /// command, and callers dispose it.
    /// </summary>
    public class SugarDao
    {
        private SugarDao()
        { }

        /// <summary>
        /// Built on every read, e.g. "Data Source=&lt;base dir&gt;DataBase\main.db;".
        /// </summary>
        public static string ConnectionString
        {
            get
            {
                string dbName = FendaTec.Bizlogic.AppContext.Instance.CurrentDbNameV5;
                return "Data Source=" + AppDomain.CurrentDomain.BaseDirectory + "DataBase\\" + dbName + ";";
            }
        }

        public static SqlSugarClient Instance
        {
            get
            {
                SqlSugarClient db = new SqlSugarClient(new ConnectionConfig()
                {
                    ConnectionString = ConnectionString,
                    DbType = DbType.Sqlite,
                    IsAutoCloseConnection = true,
                    InitKeyType = InitKeyType.Attribute
                });

                // In debug mode both log hooks are set to empty handlers, as in ConfigSugarDao.
                if (FendaTec.Bizlogic.AppContext.Instance.Debug)
                {
                    db.Aop.OnLogExecuting = (sql, pars) =>
                    {
                    };
                    db.Aop.OnLogExecuted = (sql, pars) =>
                    {
                    };
                }
                return db;
            }
        }
    }
}
