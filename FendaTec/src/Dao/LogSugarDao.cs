/*
 * Supplies SqlSugar clients for the SQLite log database, whose file name comes from
 * AppContext.Instance.LogDbName. The constructor is private, so the class is used only through its
 * static members. Each read of Instance builds a new client, so the caller owns the client it gets
 * and should dispose it, as LogUpgradingSchema does with using.
 */
using SqlSugar;
using System;
using System.Reflection;
using log4net;
using FendaTec.Bizlogic;

namespace FendaTec.Dao
{
    /// <summary>
    /// log数据库对象
    /// </summary>
    public class LogSugarDao
    {
        private LogSugarDao()
        {
        }

        static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// log数据库链接
        /// </summary>
        public static string LogConnectionString
        {
            get
            {
                string logDbName = AppContext.Instance.LogDbName;
                // Read on every access, so a change to LogDbName affects the next client. For
                // example, "log.db" gives Data Source=<BaseDirectory>DataBase\log.db;.
                return "Data Source=" + AppDomain.CurrentDomain.BaseDirectory + "DataBase\\" + logDbName + ";";
            }
        }

        /// <summary>
        /// log数据访问链接
        /// </summary>
        public static SqlSugarClient Instance
        {
            get
            {
                SqlSugarClient db = new SqlSugarClient(new ConnectionConfig()
                {
                    ConnectionString = LogConnectionString,
                    DbType = DbType.Sqlite,
                    IsAutoCloseConnection = true,
                    InitKeyType = InitKeyType.Attribute
                });

                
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
