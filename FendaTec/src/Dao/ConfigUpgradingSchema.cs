/*
 * Adds missing VARCHAR(100) columns to an existing table named after the type T. It checks the
 * table, builds one alter statement for each absent column, then runs them together in a
 * transaction. Failures are logged and sent through SendDingDingService with the environment name.
 */
using log4net;
using SqlSugar;
using System;
using System.Linq; 
using FendaTec.Bizlogic;
using FendaTec.Services.Common;

namespace FendaTec.Dao
{
    /// <summary>
    /// 升级项目结构对象
    /// </summary>
    class ConfigUpgradingSchema
    {
        private static log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// 升级 表添加字段 测试通过    实现旧表添加字段
        /// </summary>
        public static void ConfigUpgradingVersionAddColumn<T>(string[] newColumns) where T : class, new()
        {
            // Collects the alter statements, joined by semicolons, and stays empty when nothing
            // needs adding.
            string addSql = string.Empty;
            string tableName = typeof(T).Name;

            try
            {
                // 1 判断是否存在 控制字段存在的插入新字段  查询字段
                using (var db = ConfigSugarDao.Instance)
                {
                    // A missing table is left alone: no columns are added and nothing is logged.
                    if (db.DbMaintenance.IsAnyTable(tableName, false) == false)
                        return;

                    foreach (var item in newColumns)
                    {
                        if (db.DbMaintenance.IsAnyColumn(tableName, item))
                            continue;
                        // For example, table T with newColumns {a, b, c}, where a already exists,
                        // yields one string holding two statements, for b and then c, separated by
                        // a semicolon.
                        if (string.IsNullOrEmpty(addSql))
                            addSql = string.Concat("alter table ", tableName, " add column  ", item, " VARCHAR(100)");
                        else
                            addSql = addSql + ";alter table " + tableName + " add column  " + item + " VARCHAR(100)";
                    }
                    if (string.IsNullOrEmpty(addSql))
                    {
                        return;
                    }

                    //2 添加字段
                    try
                    {
                        // 存在事务 try catch 无论是否有异常都关闭事务
                        db.Ado.BeginTran();
                        // All the collected statements run as a single command inside the
                        // transaction.
                        db.Ado.ExecuteCommand(addSql);
                        db.Ado.CommitTran();
                    }
                    catch (Exception ex)
                    {
                        db.Ado.RollbackTran();
                        // A duplicate column name error is rolled back without logging or an
                        // alert.
                        if (!ex.Message.Contains("duplicate column name"))
                        {
                            logger.Error("ConfigUpgradingVersionAddColumn exception>>>table:" + tableName + ">>", ex);
                            new SendDingDingService().SendDingDing(String.Format("表升级 环境{0}ConfigUpgradingVersionAddColumn exception>table:{1} Ex:{2}", AppContext.Instance.Environment, tableName, ex));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the inner transaction, such as opening the connection
                // or checking the table and its columns.
                logger.Error("ConfigUpgradingVersionAddColumn exception>>>table:" + tableName + ">>", ex);
                new SendDingDingService().SendDingDing(String.Format("表升级 环境{0}ConfigUpgradingVersionAddColumn exception>>table:{1} E:{2}", AppContext.Instance.Environment, tableName, ex));
            }
        }
    }
}
