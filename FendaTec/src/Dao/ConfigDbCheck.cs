/*
 * Makes sure the Config.db SQLite file exists in the application's DataBase folder and holds the
 * four config tables. DbCheck creates an empty file when none exists, opens a SqlSugarClient that
 * closes its connection after each operation, and passes it to the public CheckTable. That method
 * creates each table, named after its model type, only when IsAnyTable reports it missing. The
 * private two-argument overload handles one type: it creates the table when missing, or else adds
 * the type's SugarColumn properties that have no matching column in the database.
 */
using SqlSugar;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Dao
{
    /// <summary>
    /// Config 数据库表检查
    /// </summary>
    /// 
    internal class ConfigDbCheck
    {
        public void DbCheck()
        {
            // BaseDirectory ends with a separator, so this resolves to DataBase\Config.db beside
            // the executable. File.Create does not create folders, so the DataBase folder must
            // already exist.
            string dbPaths = AppDomain.CurrentDomain.BaseDirectory + @"DataBase\Config.db";
            if (!File.Exists(dbPaths))
            {
                // Close releases the file handle at once so SqlSugar can open the file. SQLite
                // treats a zero-length file as an empty database.
                File.Create(dbPaths).Close();
            }
            // InitKeyType.Attribute makes SqlSugar read keys and column settings from the
            // SugarColumn attributes on the models.
            SqlSugarClient ConfigDb = new SqlSugarClient(new ConnectionConfig()
            {
                ConnectionString = "Data Source=" + AppDomain.CurrentDomain.BaseDirectory + @"DataBase\Config.db;",
                DbType = SqlSugar.DbType.Sqlite,
                InitKeyType = InitKeyType.Attribute,
                IsAutoCloseConnection = true,
            });
            CheckTable(ConfigDb);
        }

        /// <summary>
        /// 检查数据库中的表
        /// </summary>
        public void CheckTable(SqlSugarClient ConfigDb)
        {
            // 检查PrinterModel中存不存在表
            if (!ConfigDb.DbMaintenance.IsAnyTable(typeof(PrinterModel).Name, false))
            {
                ConfigDb.CodeFirst.InitTables(typeof(PrinterModel));
            }
            if (!ConfigDb.DbMaintenance.IsAnyTable(typeof(BarcodeStyleEntity).Name, false))
            {
                ConfigDb.CodeFirst.InitTables(typeof(BarcodeStyleEntity));
            }
            if (!ConfigDb.DbMaintenance.IsAnyTable(typeof(ConfigurationEntity).Name, false))
            {
                ConfigDb.CodeFirst.InitTables(typeof(ConfigurationEntity));
            }

            if (!ConfigDb.DbMaintenance.IsAnyTable(typeof(ConfigInfoEntity).Name, false))
            {
                ConfigDb.CodeFirst.InitTables(typeof(ConfigInfoEntity));
            }
        }
        private void CheckTable(SqlSugarClient ConfigDb, Type type)
        {
            // 检查表是否存在
            if (!ConfigDb.DbMaintenance.IsAnyTable(type.Name, false))
            {
                ConfigDb.CodeFirst.InitTables(type);
            }
            else
            {
                //查询数据库中的所有列名
                List<string> columns = ConfigDb.DbMaintenance.GetColumnInfosByTableName(type.Name, false).Select(i => i.DbColumnName).ToList();

                #region 新增列
                //获取类型中所有列名，且新增列
                List<string> columnsObj = new List<string>();
                //获取所有属性
                foreach (PropertyInfo propertyInfo in type.GetProperties())
                {
                    // Only the first SugarColumn attribute is read. Properties without one, or
                    // marked IsIgnore, are not treated as columns.
                    object[] attributes = propertyInfo.GetCustomAttributes(typeof(SugarColumn), true);
                    //具备SugarColumn不为空 且 不具有忽略特性
                    if (attributes.Length > 0 && !((SugarColumn)attributes[0]).IsIgnore)
                    {
                        columnsObj.Add(propertyInfo.Name);
                    }
                }
                //增量列
                IEnumerable<string> enumerable = columnsObj.Except(columns);
                //判断有没有增量列
                if (enumerable.Any())
                {
                    //增量列不为空，则遍历列追增
                    string sql_alter = string.Empty;
                    // Except compares names case-sensitively, so a property whose name differs
                    // from a column only in case counts as missing. For missing a and b, the loop
                    // yields "alter table T add column  a VARCHAR(100);alter table T add column  b
                    // VARCHAR(100)", one command.
                    foreach (string column in enumerable)
                    {
                        if (string.IsNullOrEmpty(sql_alter))
                        {
                            sql_alter = "alter table " + type.Name + " add column  " + column + " VARCHAR(100)";
                        }
                        else
                        {
                            sql_alter = sql_alter + ";alter table " + type.Name + " add column  " + column + " VARCHAR(100)";
                        }
                    }
                    if (!string.IsNullOrEmpty(sql_alter))
                    {
                        try
                        {
                            // Every added column is VARCHAR(100) whatever the property type. A
                            // failure rolls back the whole batch and is only logged, so the method
                            // returns normally.
                            ConfigDb.Ado.BeginTran();
                            ConfigDb.Ado.ExecuteCommand(sql_alter);
                            ConfigDb.Ado.CommitTran();
                        }
                        catch (Exception alterEx)
                        {
                            // 执行失败，事务回滚
                            ConfigDb.Ado.RollbackTran();
                            LogHelper.Error("UpgradingVersion exception>>>table:" + type.Name + ">>", alterEx);
                        }
                    }
                }
                #endregion
            }
        }
    }

}
