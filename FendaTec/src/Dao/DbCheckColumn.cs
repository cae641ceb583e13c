/*
 * Compares the column names a caller expects for an entity's table with the columns the database
 * reports, and passes only the absent ones to the schema upgrade step. Errors are logged and
 * swallowed, so a failed check leaves the table unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using SqlSugar;

namespace FendaTec.Dao
{
    /// <summary>
    /// 检查表中缺少的列并补上
    /// </summary>
    class DbCheckColumn
    {
        private ILog logger;

        public DbCheckColumn(ILog log)
        {
            logger = log;
        }

        /// <summary>
        /// 检查表的列，缺少的列自动添加
        /// </summary>
        public void CheckColumn<T>(string[] columnnames) where T : class, new()
        {
            try
            {
                // The entity's class name is used as the table name, so the lookup always uses the
                // class name.
                string tablename = typeof(T).Name;
                List<string> missingColumns = CheckTableColumns(tablename, columnnames);
                if (missingColumns.Count() == 0)
                {
                    return;
                }
                using (SugarDao.Instance)
                {
                    UpgradingSchema.UpgradingVersionAddColumn<T>(missingColumns.ToArray());
                }
            }
            catch (Exception ex)
            {
                // Nothing is rethrown, so callers cannot tell a failed check from a table that
                // needed no change.
                logger.Error("DbCheckColumn CheckColumn err", ex);
            }
        }

        /// <summary>
        /// 找出表中不存在的列
        /// </summary>
        private List<string> CheckTableColumns(string tablename, string[] columnnames)
        {
            List<string> columns = new List<string>();
            using (SqlSugarClient db = SugarDao.Instance)
            {
                // A table that does not exist yields an empty list, so CheckColumn returns without
                // adding anything.
                if (db.DbMaintenance.IsAnyTable(tablename, false))
                {
                    List<DbColumnInfo> info = db.DbMaintenance.GetColumnInfosByTableName(tablename, false);
                    columnnames.ToList().ForEach(name =>
                    {
                        // Names are compared with ordinal string equality, so a name that differs
                        // only in letter case counts as missing.
                        if (info.Find(it => it.DbColumnName == name) == null)
                        {
                            columns.Add(name);
                        }
                    });
                }
            }
            return columns;
        }
    }
}
