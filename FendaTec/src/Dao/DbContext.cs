/*
 * Opens SQLite databases in a DataBase folder beside the application and offers generic CRUD for
 * entity type T. The constructor builds one SqlSugarClient per database file. It creates empty
 * files for the config, order, debug and log databases when they are missing, but opens the past
 * database only if its file already exists. Every CRUD method works on Db, the main database,
 * either through a SimpleClient<T> made fresh by CurrentDb or through Db's own Updateable calls.
 * The other clients are public fields for callers to use, and SQL run on Db is printed to the
 * console before it executes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FendaTec.Bizlogic;
using SqlSugar;
using System.Runtime.CompilerServices;
using Microsoft.CSharp.RuntimeBinder;

namespace FendaTec.Dao
{
    public class DbContext<T> where T : class, new()
    {
        public SqlSugarClient Db;
        public SqlSugarClient ConfigDb;
        public SqlSugarClient LastDb;
        public SqlSugarClient OrderDb;
        public SqlSugarClient DebugDb;
        public SqlSugarClient LogDb;

        private string _currentDomainBaseDirectory = AppDomain.CurrentDomain.BaseDirectory;
        private string _dbBaseDirectory = "DataBase";
        /// <summary>
        /// These file names are read from AppContext.Instance each time a DbContext is constructed,
        /// because field initializers run before the constructor body; a later change in AppContext
        /// only affects new instances.
        /// </summary>
        private string _DbName = AppContext.Instance.CurrentDbNameV5;
        private string _ConfigDbName = AppContext.Instance.CurrentConfigDbName;
        private string _LastDbName = AppContext.Instance.LastDbName;
        private string _OrderDbName = AppContext.Instance.OrderDbName;
        private string _DebugDbName = AppContext.Instance.DebugDbName;
        private string _LogDbName = AppContext.Instance.LogDbName;

        public DbContext()
        {
            var dbFilePath = Path.Combine(_currentDomainBaseDirectory, _dbBaseDirectory, _DbName);//主db文件名path
            var configDbFilePath = Path.Combine(_currentDomainBaseDirectory, _dbBaseDirectory, _ConfigDbName);//配置db文件名path
            var lastDbFilePath = Path.Combine(_currentDomainBaseDirectory, _dbBaseDirectory, _LastDbName);//过去db文件path
            var orderDbFilePath = Path.Combine(_currentDomainBaseDirectory, _dbBaseDirectory, _OrderDbName);//辅助单Db文件path
            var debugDbFilePath = Path.Combine(_currentDomainBaseDirectory, _dbBaseDirectory, _DebugDbName);//调试Db文件path
            var LogDbFilePath = Path.Combine(_currentDomainBaseDirectory, _dbBaseDirectory, _LogDbName);//日志Db文件path

            // The main database file is not checked or created here; the client is built whether
            // or not the file exists.
            this.Db = new SqlSugarClient(new ConnectionConfig()
            {
                ConnectionString = "Data Source=" + dbFilePath + ";",
                DbType = DbType.Sqlite,
                InitKeyType = InitKeyType.Attribute,
                IsAutoCloseConnection = true,
            });
            //如果配置文件db不存在
            if (!File.Exists(configDbFilePath))
            {
                //创建
                File.Create(configDbFilePath).Close();
            }
            // The empty file created just above gives this path a file, and SQLite accepts an
            // empty file as an empty database.
            this.ConfigDb = new SqlSugarClient(new ConnectionConfig()
            {
                ConnectionString = "Data Source=" + configDbFilePath + ";",
                DbType = DbType.Sqlite,
                InitKeyType = InitKeyType.Attribute,
                IsAutoCloseConnection = true,
            });
            //如果过去db文件存在
            if (File.Exists(lastDbFilePath))
            {
                // When the past database file is absent, LastDb stays null, so callers must check
                // it before use.
                this.LastDb = new SqlSugarClient(new ConnectionConfig()
                {
                    ConnectionString = "Data Source=" + lastDbFilePath + "; ",
                    DbType = DbType.Sqlite,
                    InitKeyType = InitKeyType.Attribute,
                    IsAutoCloseConnection = true,
                });
            }
            //如果orderDb不存在
            if (!File.Exists(orderDbFilePath)) {
                File.Create(orderDbFilePath).Close();
            }
            //如果orderDb存在
            if (File.Exists(orderDbFilePath))
            {
                // This check normally passes, because the file was created just above if it was
                // missing, so OrderDb is set whenever File.Create succeeded; DebugDb and LogDb
                // follow the same pattern.
                this.OrderDb = new SqlSugarClient(new ConnectionConfig()
                {
                    ConnectionString = "Data Source=" + orderDbFilePath + "; ",
                    DbType = DbType.Sqlite,
                    InitKeyType = InitKeyType.Attribute,
                    IsAutoCloseConnection = true,
                });
            }
            //如果debugDb不存在
            if (!File.Exists(debugDbFilePath))
            {
                File.Create(debugDbFilePath).Close();
            }
            //如果debugDb存在
            if (File.Exists(debugDbFilePath))
            {
                this.DebugDb = new SqlSugarClient(new ConnectionConfig()
                {
                    ConnectionString = "Data Source=" + debugDbFilePath + "; ",
                    DbType = DbType.Sqlite,
                    InitKeyType = InitKeyType.Attribute,
                    IsAutoCloseConnection = true,
                });
            }
            //如果LogDb不存在
            if (!File.Exists(LogDbFilePath))
            {
                File.Create(LogDbFilePath).Close();
            }
            //如果LogDb存在
            if (File.Exists(LogDbFilePath))
            {
                this.LogDb = new SqlSugarClient(new ConnectionConfig()
                {
                    ConnectionString = "Data Source=" + LogDbFilePath + "; ",
                    DbType = DbType.Sqlite,
                    InitKeyType = InitKeyType.Attribute,
                    IsAutoCloseConnection = true,
                });
            }

            // Only Db gets this hook; queries through ConfigDb, LastDb, OrderDb, DebugDb or LogDb
            // are not printed.
            this.Db.Aop.OnLogExecuting = (sql, pars) => //SQL执行前 可以修改SQL
            {
                // The parameters are turned into a name-to-value dictionary and serialized, so
                // their values print next to the SQL text.
                Console.WriteLine(sql + "\r\n" +
                             this.Db.Utilities.SerializeObject(pars.ToDictionary(it => it.ParameterName, it => it.Value)));
                Console.WriteLine();
            };
        }
        public SimpleClient<T> CurrentDb
        {
            // Each access wraps Db in a new SimpleClient<T>, so all the generic methods below hit
            // the main database and never the others.
            get { return new SimpleClient<T>(Db); }
        }

        //使用示例             
        public virtual List<T> GetById(dynamic id)
        {
            // Because id is dynamic, the GetById overload that matches the argument's actual type
            // is chosen at runtime.
            T item = CurrentDb.GetById(id);
            // The list always holds exactly one element, whatever the lookup returned.
            return new List<T> { item };
        }
        //数据示例            
        public virtual List<T> GetList()
        {
            return CurrentDb.GetList();
        }
        //删除示例        
        public virtual bool Delete(dynamic id)
        {
            return CurrentDb.Delete(id);
        }
        //更新示例           
        public virtual bool Update(T obj)
        {
            return CurrentDb.Update(obj);
        }

        /// <summary>
        /// 批量更新
        /// </summary>
        /// <param name="updateObjs">被修改值</param>
        /// <returns></returns>
        public virtual bool UpdateRange(List<T> updateObjs)
        {
            // The whole batch reports a single bool from the SimpleClient.
            return CurrentDb.UpdateRange(updateObjs);
        }

        /// <summary>
        /// 更新单列
        /// </summary>
        /// <param name="searchname">条件列</param>
        /// <param name="searchvalue">条件列值</param>
        /// <param name="columnname">被修改列</param>
        /// <param name="columnvalue">被修改列值</param>
        /// <returns></returns>
        public virtual int UpdateColumn(string searchname, string searchvalue, string columnname, string columnvalue)
        {
            // The dictionary holds the condition column and the column to change, and WhereColumns
            // marks searchname as the filter. For example, UpdateColumn("Id","5","Name","X") sets
            // Name to X on the rows of T's table whose Id is 5 and returns the number of affected
            // rows. searchname and columnname must differ, because the collection initializer
            // throws on a duplicate key.
            return Db.Updateable<T>(new Dictionary<string, Object>() { { searchname, searchvalue }, { columnname, columnvalue } }).WhereColumns(new string[] { searchname }).ExecuteCommand();
        }

        /// <summary>
        /// 更新单行
        /// </summary>
        /// <param name="d">单行修改值和查询值数据</param>
        /// <param name="tablename">表名</param>
        /// <param name="name">查询条件</param>
        /// <returns></returns>
        public virtual int UpdateColumn(Dictionary<string, object> d, string tablename, string[] name)
        {
            // A dictionary carries no table name, so AS supplies it; the keys listed in name
            // become the WHERE condition and the remaining keys are the values written.
            return Db.Updateable<Dictionary<string, object>>(d).AS(tablename).WhereColumns(name).ExecuteCommand();
        }

        /// <summary>
        /// 更新多行值
        /// </summary>
        /// <param name="d">修改值和查询值</param>
        /// <param name="tablename">表名</param>
        /// <param name="name">查询条件</param>
        /// <returns></returns>
        public virtual int UpdateColumn(List<Dictionary<string, object>> d, string tablename, string[] name)
        {
            // This works like the single-row overload, but each dictionary in d is one row,
            // matched by its own values in the name columns.
            return Db.Updateable<Dictionary<string, object>>(d).AS(tablename).WhereColumns(name).ExecuteCommand();
        }
    }
}
