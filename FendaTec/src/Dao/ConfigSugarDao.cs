/*
 * Builds SqlSugar clients for the local configuration database, a SQLite file in a DataBase folder
 * under the application's base directory. The file name is read from the application context on
 * every access, so changing it there redirects every client created afterwards. Each read of
 * Instance creates a new client that closes its connection automatically and reads primary keys
 * and identity columns from entity attributes.
 */
using System;
using System.Diagnostics;
using SqlSugar;
using log4net;
using System.Reflection;
using FendaTec.Models;
using AutoMapper;

namespace FendaTec.Dao
{
    /// <summary>
    /// 本地配置的持久层
    /// 采用：sqlSugar框架
    /// sqlSugar官网:http://www.codeisbug.com/Doc/8/1045
    /// </summary>
    public class ConfigSugarDao
    {
        /// <summary>
        /// The private constructor blocks instantiation, because every member is static.
        /// </summary>
        private ConfigSugarDao()
        { }

        /// <summary>
        /// 获取数据库路径
        /// </summary>
        public static String ConfigConnectionString
        {
            get 
            {
                string dbName = FendaTec.Bizlogic.AppContext.Instance.CurrentConfigDbName;
                // Example: a base directory of C:\App\ and a database name of cfg.db give "Data
                // Source=C:\App\DataBase\cfg.db;".
                return "Data Source=" + AppDomain.CurrentDomain.BaseDirectory + "DataBase\\" + dbName + ";";
            }
        }

        

        public static SqlSugarClient Instance
        {
            get
            {
                // Nothing is cached, so every read returns a separate client with its own
                // connection settings.
                SqlSugarClient db = new SqlSugarClient(
                   new ConnectionConfig()
                   {
                       ConnectionString = ConfigConnectionString,
                       DbType = SqlSugar.DbType.Sqlite, 
                       IsAutoCloseConnection = true, //开启自动释放模式和EF原理一样我就不多解释了
                       InitKeyType = InitKeyType.Attribute //从特性读取主键和自增列信息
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


        static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);




    }
}
