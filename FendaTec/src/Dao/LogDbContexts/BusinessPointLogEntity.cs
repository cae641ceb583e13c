/*
 * Holds business point records in the SQLite log database, where callers read them back in pages
 * of 200 and delete the given rows. The entity's string fields default to empty and SynStatus to
 * "0", so fields a caller leaves unset are stored as those defaults rather than null.
 * MargeDatetable adds new columns to an existing table. It reads the table's CREATE statement from
 * sqlite_master, then runs the ALTER TABLE statements in one transaction, and it logs failures
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using SqlSugar;
using FendaTec.Utils;

namespace FendaTec.Dao.LogDbContexts
{
    /// <summary>
    /// 业务积分统计数据
    /// </summary>
    public class BusinessPointLogEntity
    {
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }

        public DateTime createtime { get; set; }

        public string SynStatus { get; set; }= "0";

        public string operatecode { get; set; } = ""; //操作人编码
        public string operatename { get; set; } = "";//操作人姓名
        public string ticketcode { get; set; } = "";//流水号
        public string orderno { get; set; } = "";//单号
        public string operatorname { get; set; } = ""; 
        public string operatorcode { get; set; } = ""; 
        public string operatetime { get; set; } = "";
        public string operateamt { get; set; } = "";
        public string spulist { get; set; } = "";
        public string paymethod { get; set; } = "";
        public string payorderno { get; set; } = "";
        public string receivableamt{ get; set; } = "";
        public string notradcashbox { get; set; } = "";
        public string shopcode { get; set; } = "";
        public string branchcode { get; set; } = "";
        public string commoditynums { get; set; } = "";
        public string branchname { get; set; } = "";
        public string shopname { get; set; } = "";
        public string marketcode { get; set; } = "";
        public string boothcode { get; set; } = "";
        public string boothname { get; set; } = "";
        public string marketname { get; set; } = "";
        public string ticketno { get; set; } = "";
        public string salecnt { get; set; } = "";
    }

    /// <summary>
    /// 业务积分统计数据
    /// </summary>
    public class BusinessPointLogContext : DbContext<BusinessPointLogEntity>
    {
        public BusinessPointLogContext()
        {
            if (!LogDb.DbMaintenance.IsAnyTable(typeof(BusinessPointLogEntity).Name, true))
            {
                LogDb.CodeFirst.InitTables<BusinessPointLogEntity>();
            }
        }

        public int SaveBusinessPointLog(BusinessPointLogEntity entity)
        {
            return LogDb.Insertable<BusinessPointLogEntity>(entity).ExecuteCommand();
        }

        public List<BusinessPointLogEntity> GetBusinessPointLogs(int pageIndex)
        {
            // Each page holds 200 rows with no filter and no ordering, so what a page contains
            // depends on the database's row order; pageIndex starts at 1.
            var list = LogDb.Queryable<BusinessPointLogEntity>().ToPageList(pageIndex, 200);
            return list;
        }

        public int UpdateBusinessPointLog(List<BusinessPointLogEntity> listModel)
        {
            // Deletes the given rows, matched by their primary key id, and returns the number
            // removed.
            return LogDb.Deleteable(listModel).ExecuteCommand();
        }
        #region 随升级版本更新数据表
        /// <summary>
        /// 数据表合并
        /// </summary>
        /// <param name="newColumns">新增的列</param>
        public void MargeDatetable(string[] newColumns)
        {
            string sqlStr = string.Empty;
            var tableName = typeof(BusinessPointLogEntity).Name;
            try
            {
                // Nothing is altered when the table does not exist.
                if (!LogDb.DbMaintenance.IsAnyTable(tableName, false))
                {
                    return;
                }

                 foreach (var newColumn in newColumns)
                {
                    // Column names are spliced into the SQL text, so only identifier-shaped names
                    // pass: "salecnt" is kept, while "bad-name" or an empty entry is skipped.
                    if (string.IsNullOrEmpty(newColumn) || !Regex.IsMatch(newColumn, "^[A-Za-z_][A-Za-z0-9_]*$"))
                    {
                        continue;
                    }
                    // The check is a LIKE substring match on the table's CREATE statement, so a
                    // name counts as present whenever that text contains it anywhere; "code", for
                    // example, matches because the statement already holds "shopcode".
                    var tableNameDt = LogDb.Ado.GetDataTable("select * from sqlite_master where name=@name and sql like @column",
                        new SugarParameter("@name", tableName), new SugarParameter("@column", $"%{newColumn}%"));
                    if (tableNameDt == null || tableNameDt.Rows.Count <= 0)
                    {
                        if (string.IsNullOrEmpty(sqlStr))
                        {
                            // Each missing column becomes one ALTER TABLE adding a VARCHAR(100)
                            // column, and the statements are joined with semicolons; with salecnt
                            // and ticketno both missing, sqlStr holds two statements sent as one
                            // command.
                            sqlStr = $"alter table {tableName} add column  {newColumn} VARCHAR(100)";
                        }
                        else
                        {
                            sqlStr += $";alter table {tableName} add column  {newColumn} VARCHAR(100)";
                        }
                    }
                }                

                if (!string.IsNullOrEmpty(sqlStr))
                {
                    try
                    {
                        // The ALTER statements run in one transaction, so on failure the rollback
                        // also undoes columns added earlier in the same batch, and the error is
                        // logged.
                        LogDb.Ado.BeginTran();
                        LogDb.Ado.ExecuteCommand(sqlStr);
                        LogDb.Ado.CommitTran();
                    }
                    catch (Exception ex)
                    {
                        LogDb.Ado.RollbackTran();
                        LogHelper.Error($"UpgradingVersion exception>>>table:{tableName}>>", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from the table or column checks are logged, not rethrown, so the caller
                // continues with the table unchanged.
                LogHelper.Error($"UpgradingVersion exception>>>table:{tableName}>>", ex);
            }
        }
        #endregion
    }
}
