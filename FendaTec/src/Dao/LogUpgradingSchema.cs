/*
 * Adds named columns, typed VARCHAR(100), to an existing table in the log database, and reports
 * failures both to the log and through SendDingDingService. LogUpgradingVersionAddColumn takes a
 * client from LogSugarDao.Instance and disposes it when done. It returns without changes when no
 * table is named after T. Otherwise it builds one semicolon-joined ALTER batch, only for the
 * columns IsAnyColumn reports missing. The batch runs in a transaction. On failure the transaction
 * is rolled back, and an error whose message contains "duplicate column name" is dropped without a
 * report.
 */
using log4net;
using SqlSugar;
using System;
using System.Linq;
using System.Reflection;
using FendaTec.Bizlogic;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Services.Common;
using FendaTec.Utils;

namespace FendaTec.Dao
{
    class LogUpgradingSchema
    {
        private static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// 给日志表新增列
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="newColumns"></param>
        public static void LogUpgradingVersionAddColumn<T>(string[] newColumns) where T : class, new()
        {
            string sql = string.Empty;
            string tableName = typeof(T).Name;
            try
            {
                using (var LogDb = LogSugarDao.Instance)
                {
                    // A missing table is left alone; this method only adds columns and never
                    // creates tables.
                    if (!LogDb.DbMaintenance.IsAnyTable(tableName, false))
                    {
                        return;
                    }
                    // For newColumns {"a","b"} where a already exists, sql becomes "alter table T
                    // add column  b VARCHAR(100)". An empty array, or all columns present, leaves
                    // sql empty, and nothing runs.
                    foreach (var column in newColumns)
                    {
                        if (LogDb.DbMaintenance.IsAnyColumn(tableName, column, false))
                        {
                            continue;
                        }
                        if (string.IsNullOrEmpty(sql))
                        {
                            sql = "alter table " + tableName + " add column  " + column + " VARCHAR(100)";
                        }
                        else
                        {
                            sql = sql + ";alter table " + tableName + " add column  " + column + " VARCHAR(100)";
                        }
                    }
                    if (!string.IsNullOrEmpty(sql))
                    {
                        try
                        {
                            // The batch runs in one transaction. Names that already exist are skipped
                            // above; if any statement still fails, the rollback undoes the whole batch.
                            LogDb.Ado.BeginTran();
                            LogDb.Ado.ExecuteCommand(sql);
                            LogDb.Ado.CommitTran();
                        }
                        catch (Exception alterEx)
                        {
                            // 执行失败，事务回滚
                            LogDb.Ado.RollbackTran();
                            // Any other error is both logged and sent as a notification that names
                            // the environment and the table.
                            if(!alterEx.Message.Contains("duplicate column name"))
                            {
                                logger.Error("LogUpgradingVersionAddColumn exception>>>table:" + tableName + ">>", alterEx);
                                new SendDingDingService().SendDingDing($"表升级 环境{AppContext.Instance.Environment}LogUpgradingVersionAddColumn exception>table:{tableName} Ex:{alterEx}");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The outer catch covers failures in opening the client or in the table and column
                // checks, and reports them the same way.
                logger.Error("LogUpgradingVersionAddColumn exception>>>table:" + tableName + ">>", ex);
                new SendDingDingService().SendDingDing($"表升级 环境{AppContext.Instance.Environment}LogUpgradingVersionAddColumn exception>>table:{tableName} E:{ex}");
            }
        }
    }

}
