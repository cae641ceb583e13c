using System;
using FendaTec.Bizlogic;
using FendaTec.Services.Common;

namespace FendaTec.Dao
{
    /// <summary>
    /// Adds columns to a table of the main database; the twin of ConfigUpgradingSchema and
    /// LogUpgradingSchema.
    /// </summary>
    class UpgradingSchema
    {
        private static log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Adds each name as a VARCHAR(100) column of the table named after T, all in one
        /// transaction. A missing table is left alone and a column that exists already is skipped;
        /// a failure rolls the batch back, and errors other than "duplicate column name" are logged
        /// and sent.
        /// </summary>
        public static void UpgradingVersionAddColumn<T>(string[] newColumns) where T : class, new()
        {
            string addSql = string.Empty;
            string tableName = typeof(T).Name;

            try
            {
                using (var db = SugarDao.Instance)
                {
                    if (db.DbMaintenance.IsAnyTable(tableName, false) == false)
                        return;

                    foreach (var item in newColumns)
                    {
                        if (db.DbMaintenance.IsAnyColumn(tableName, item))
                            continue;
                        if (string.IsNullOrEmpty(addSql))
                            addSql = string.Concat("alter table ", tableName, " add column  ", item, " VARCHAR(100)");
                        else
                            addSql = addSql + ";alter table " + tableName + " add column  " + item + " VARCHAR(100)";
                    }
                    if (string.IsNullOrEmpty(addSql))
                    {
                        return;
                    }

                    try
                    {
                        db.Ado.BeginTran();
                        db.Ado.ExecuteCommand(addSql);
                        db.Ado.CommitTran();
                    }
                    catch (Exception ex)
                    {
                        db.Ado.RollbackTran();
                        if (!ex.Message.Contains("duplicate column name"))
                        {
                            logger.Error("UpgradingVersionAddColumn exception>>>table:" + tableName + ">>", ex);
                            new SendDingDingService().SendDingDing(String.Format("表升级 环境{0}UpgradingVersionAddColumn exception>table:{1} Ex:{2}", AppContext.Instance.Environment, tableName, ex));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("UpgradingVersionAddColumn exception>>>table:" + tableName + ">>", ex);
                new SendDingDingService().SendDingDing(String.Format("表升级 环境{0}UpgradingVersionAddColumn exception>>table:{1} E:{2}", AppContext.Instance.Environment, tableName, ex));
            }
        }
    }
}
