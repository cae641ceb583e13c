/*
 * Stores and queries print log records through SqlSugar. Most queries and updates are limited to
 * the logged-in user's shop and branch. Creating an instance makes sure the PrintLogEntity table
 * exists, and then the other methods read or change it. Reads cover a paged list with counts per
 * status, lists of failed or in-progress jobs, and a lookup by id. Writes cover status and
 * read-flag changes matched by document name. Deleting by guid, the lookup by id and the
 * old-record purge are not limited to the current shop or branch.
 */
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Common;
using FendaTec.Dao;
using FendaTec.Models;

namespace FendaTec.Manager
{
    public class PrintLogManager : DbContext<PrintLogEntity>
    {
        /// <summary>
        /// Each new instance checks for the table, so a fresh database gets it before any query
        /// runs here.
        /// </summary>
        public PrintLogManager()
        {
            if (!Db.DbMaintenance.IsAnyTable(typeof(PrintLogEntity).Name, false))
            {
                // CodeFirst builds the table from the PrintLogEntity class and its SugarColumn
                // attributes.
                Db.CodeFirst.InitTables<PrintLogEntity>();
            }
        }

        /// <summary>
        /// 获取打印列表
        /// </summary>
        /// <returns></returns>
        public object GetPrintLogList(string date, string guid, int status, string keyword, int pageindex, int pagesize)
        {
            // Filled through the ref argument of ToPageList with the total number of matching rows
            // before paging, not the page size.
            int count = 0;
            // Every query below is limited to this user's shopcode and branchcode.
            UserEntity userModel = LoginUserManager.Instance.UserEntity;
            // These defaults are never used when date is empty, because the date condition is then
            // left out.
            DateTime startDate = DateTime.Now;
            DateTime endDate = DateTime.Now;

            if (!string.IsNullOrEmpty(date))
            {
                // A one-day window from midnight to the next midnight, with the end excluded. For
                // example, a date string with a 14:30 time still covers the whole calendar day.
                startDate = StringHelper.ToDateTime(date).Date;
                endDate = StringHelper.ToDateTime(date).AddDays(1).Date;
            }
            // Each AndIF condition is added only when its input is non-empty. With no date, guid
            // or keyword, this expression filters nothing.
            var exp = new Expressionable<PrintLogEntity>()
                            .AndIF(!string.IsNullOrEmpty(date), p => Convert.ToDateTime(p.createtime) >= startDate && Convert.ToDateTime(p.createtime) < endDate)
                            .AndIF(!string.IsNullOrEmpty(guid), p => p.guid == guid)
                            .AndIF(!string.IsNullOrEmpty(keyword), p => p.content.Contains(keyword))
                            .ToExpression();//注意 这一句 不能少
            // Only this page query applies the status argument. Rows come back highest id first,
            // with pageindex and pagesize passed to SqlSugar as given.
            var list = Db.Queryable<PrintLogEntity>()
                                .Where(it => it.shopcode == userModel.shopcode && it.branchcode == userModel.branchcode)
                                .Where(exp)
                                .WhereIF(status > 0, p => p.status == status)
                                .OrderBy(p => p.id, OrderByType.Desc)
                                .ToPageList(pageindex, pagesize, ref count);

            // The four counts use the same date, guid and keyword filters but ignore the status
            // argument. The summary stays the same when the list is narrowed to one status. Codes:
            // 1 printing, 2 success, 3 failed, 4 not printed.
            int printingCount = Db.Queryable<PrintLogEntity>()
                                .Where(it => it.shopcode == userModel.shopcode && it.branchcode == userModel.branchcode && it.status == 1)
                                .Where(exp)
                                .Count();
            int printingsuccessCount = Db.Queryable<PrintLogEntity>()
                                .Where(it => it.shopcode == userModel.shopcode && it.branchcode == userModel.branchcode && it.status == 2)
                                .Where(exp)
                                .Count();
            int printfailedCount = Db.Queryable<PrintLogEntity>()
                                .Where(it => it.shopcode == userModel.shopcode && it.branchcode == userModel.branchcode && it.status == 3)
                                .Where(exp)
                                .Count();
            int notprintedCount = Db.Queryable<PrintLogEntity>()
                                .Where(it => it.shopcode == userModel.shopcode && it.branchcode == userModel.branchcode && it.status == 4)
                                .Where(exp)
                                .Count();
            // Anonymous object with the page rows, the total, the paging echo and the per-status
            // counts under otherallinfo.
            return new
            {
                total = count,
                rows = list,
                pageindex = pageindex,
                pagesize = pagesize,
                keyword = keyword,
                otherallinfo = new
                {
                    printingCount = printingCount,
                    printingsuccessCount = printingsuccessCount,
                    printfailedCount = printfailedCount,
                    notprintedCount = notprintedCount
                }
            };
        }

        /// <summary>
        /// 添加打印日志
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public int Add(PrintLogEntity entity)
        {
            // Returns the identity value the database generated for the new row.
            return Db.Insertable(entity).ExecuteReturnIdentity();
        }
        /// <summary>
        /// 更新打印日志
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public int AddOrUpdate(PrintLogEntity entity)
        {
            // Saveable updates the row if its primary key already exists, otherwise it inserts.
            // The result is the number of affected rows.
            return Db.Saveable(entity).ExecuteCommand();
        }
        /// <summary>
        /// 批量更新打印日志
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public int AddOrUpdatePrintLog(List<PrintLogEntity> list)
        {
            // Same insert-or-update rule as AddOrUpdate, applied to each entity in the list.
            return Db.Saveable(list).ExecuteCommand();
        }
        /// <summary>
        /// 删除打印日志
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        public int DeletePrintLog(string guid)
        {
            // Removes every row with this guid in any shop or branch and returns how many were
            // deleted.
            return Db.Deleteable<PrintLogEntity>().Where(i => i.guid == guid).ExecuteCommand();
        }
        /// <summary>
        /// 获取打印失败且未读的打印列表
        /// </summary>
        /// <returns></returns>
        public List<PrintLogEntity> GetPrintFaildAndNoReadList()
        {
            UserEntity userModel = LoginUserManager.Instance.UserEntity;
            // Unread rows (isread 0) with status 3, the failed code.
            return Db.Queryable<PrintLogEntity>().Where(it => it.shopcode == userModel.shopcode && it.branchcode == userModel.branchcode && it.isread == 0 && it.status == 3).ToList();
        }
        /// <summary>
        /// 获取打印中或打印失败的打印列表
        /// </summary>
        /// <returns></returns>
        public List<PrintLogEntity> GetPrintFaildAndPinttingList()
        {
            UserEntity userModel = LoginUserManager.Instance.UserEntity;
            // Status 1 (printing) or 3 (failed), whether read or not.
            return Db.Queryable<PrintLogEntity>().Where(it => it.shopcode == userModel.shopcode && it.branchcode == userModel.branchcode && (it.status == 1 || it.status == 3)).ToList();
        }
        /// <summary>
        /// 获取打印详情
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public PrintLogEntity GetPrintLogEntity(int id)
        {
            // Matched by id alone, with no shop or branch check.
            return Db.Queryable<PrintLogEntity>().Where(it => it.id == id).First();
        }
        /// <summary>
        /// 更改打印小票状态 1打印中  2 成功  3失败 4未打印
        /// </summary>
        /// <param name="documentNameList"></param>
        /// <param name="remark"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        public int UpdatePrintStatus(List<string> documentNameList, int status, string remark)
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;
            // Rows are matched by documentname within the current shop and branch. Every matching
            // row gets the same status and remark, and the result is the affected row count.
            return Db.Updateable<PrintLogEntity>()
                .SetColumns(it => new PrintLogEntity { status = status, remark = remark })
                .Where(it => it.shopcode == user.shopcode && it.branchcode == user.branchcode && documentNameList.Contains(it.documentname)).ExecuteCommand();
        }
        /// <summary>
        /// 更新已读状态1表示已读 0表示未读
        /// </summary>
        /// <param name="documentNameList"></param>
        /// <param name="isread"></param>
        /// <returns></returns>
        public int UpdatePrintIsread(List<string> documentNameList, int isread)
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;
            return Db.Updateable<PrintLogEntity>()
                .SetColumns(it => new PrintLogEntity { isread = isread })
                .Where(it => it.shopcode == user.shopcode && it.branchcode == user.branchcode && isread == 0 && documentNameList.Contains(it.documentname)).ExecuteCommand();
        }
        /// <summary>
        /// 更新所有小票未读状态
        /// </summary>
        /// <returns></returns>
        public int UpdateIsRead()
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;
            // Marks every unread row of the current shop and branch as read and returns how many
            // changed.
            return Db.Updateable<PrintLogEntity>()
                .SetColumns(it => new PrintLogEntity { isread = 1 })
                .Where(it => it.shopcode == user.shopcode && it.branchcode == user.branchcode && it.isread == 0).ExecuteCommand();
        }

        /// <summary>
        /// 删除大于【8】天的数据
        /// </summary>
        /// <returns></returns>
        public int Delete()
        {
            // The cutoff is midnight eight days before today, so rows at or before that instant
            // are removed. Rows from later that day stay. It runs across all shops and branches.
            return Db.Ado.ExecuteCommand("delete from PrintLogEntity where createtime<=@createtime", new SugarParameter("@createtime", DateTime.Now.AddDays(-8).Date.ToString()));
        }
    }
}
