/*
 * Stores order rows (ticket, table, type, status, call time) for the logged-in shop and branch,
 * and serves paged and filtered lists of the current day's rows. KdsContext creates the KdsEntity
 * table on construction when it is missing. Every read and each delete except Init is scoped by
 * the shopcode and branchcode of LoginUserManager.Instance.UserEntity, so a user must be logged in
 * before these methods run. QueryKdsEntity finds one row by ticket and order type, and Update and
 * DeleteKdsEntity then match that row by id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SqlSugar;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Services.Kds;

namespace FendaTec.Dao.DbContexts
{
    /// <summary>
    /// One stored row per saved object; id is an auto-increment key, creattime decides which
    /// calendar day the date-window queries see the row on, and callno_times orders rows with
    /// status 2 or 3.
    /// </summary>
    public class KdsEntity
    {
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }
        public string shopcode { get; set; }
        public string branchcode { get; set; }
        public DateTime creattime { get; set; }
        /// <summary>
        /// 0--待办理，1--制作中，2--派送中 3--完成待取
        /// </summary>
        public string status { get; set; }
        //1--外卖，2--堂食，3--小程序 16，外送
        public string ordertype { get; set; }
        public string takeouttype { get; set; }
        public string num { get; set; }
        /// <summary>
        /// 16--外卖类型详情{"1"--外卖点餐，"2"--自取点餐，"3"--外卖跑腿订单}
        /// </summary>
        public string detail { get; set; }
        public string ticketcode { get; set; }
        public string tablenum { get; set; }
        public string orderbrand { get; set; }
        public string dayseq { get; set; }
        public DateTime callno_times { get; set; }
    }

    internal class KdsContext : DbContext<KdsEntity>
    {       
        public KdsContext()
        {
            // Creates the KdsEntity table only when it is absent, so existing rows survive each
            // new context.
            if (!Db.DbMaintenance.IsAnyTable(typeof(KdsEntity).Name, false))
            {
                Db.CodeFirst.InitTables<KdsEntity>();
            }
        }

        public void Save(KdsEntity data)
        {
            Db.Saveable(data).ExecuteCommand();
        }

        /// <summary>
        /// Applies the fixed shop, branch and day filters first, then the optional ones; pagetotal
        /// returns the count of all matching rows, not just this page, and pageindex and pagesize
        /// echo the request strings.
        /// </summary>
        public object Query(QueryData query)
        {
            var count = 0;
            // The window runs from midnight today to midnight tomorrow with the end excluded: a
            // row created at 23:59 today is in, and one created at 00:00 tomorrow is out.
            var start = DateTime.Now.ToString("yyyy-MM-dd");
            var end = DateTime.Now.AddDays(1).ToString("yyyy-MM-dd");
            var list = Db.Queryable<KdsEntity>()
                .Where(i => i.shopcode == LoginUserManager.Instance.UserEntity.shopcode&&
                    i.branchcode == LoginUserManager.Instance.UserEntity.branchcode&&
                    i.creattime>= Convert.ToDateTime(start)&&i.creattime< Convert.ToDateTime(end))
                .WhereIF(Convert.ToInt32(query.status) > 0, it => it.status == query.status)
                .WhereIF(query.ordertype != "all", it => it.ordertype == query.ordertype)
                .WhereIF(Convert.ToInt32(query.takeouttype) > 0, it => it.takeouttype == query.takeouttype)
                .WhereIF(!string.IsNullOrEmpty(query.tablenum), it => it.tablenum == query.tablenum)
                .WhereIF(!string.IsNullOrEmpty(query.orderbrand), it => it.orderbrand == query.orderbrand)
                .WhereIF(!string.IsNullOrEmpty(query.dayseq), it => it.dayseq == query.dayseq)
                .WhereIF(!string.IsNullOrEmpty(query.keywords), it =>
                    SqlFunc.Contains(it.id.ToString(), query.keywords) || SqlFunc.Contains(it.tablenum, query.keywords) ||
                    SqlFunc.Contains(it.orderbrand, query.keywords) || SqlFunc.Contains(it.dayseq, query.keywords))
                .OrderByIF(query.status == "0", it => it.creattime, OrderByType.Asc)
                .OrderByIF(query.status == "1", it => it.creattime, OrderByType.Asc)
                .OrderByIF(query.status == "2", it => it.callno_times, OrderByType.Asc)
                .OrderByIF(query.status == "3", it => it.callno_times, OrderByType.Asc)
                .ToPageList(Convert.ToInt32(query.pageindex), Convert.ToInt32(query.pagesize), ref count);
            return new { pagetotal = count, data = list, pageindex = query.pageindex, pagesize = query.pagesize };
        }

        /// <summary>
        /// Builds the same filters, ordering and paging as Query, so it also returns only one page
        /// of today's rows.
        /// </summary>
        public object QueryAll(QueryData query)
        {
            var count = 0;
            var start = DateTime.Now.ToString("yyyy-MM-dd");
            var end = DateTime.Now.AddDays(1).ToString("yyyy-MM-dd");
            var list = Db.Queryable<KdsEntity>()
                .Where(i => i.shopcode == LoginUserManager.Instance.UserEntity.shopcode &&
                            i.branchcode == LoginUserManager.Instance.UserEntity.branchcode &&
                            i.creattime >= Convert.ToDateTime(start) && i.creattime < Convert.ToDateTime(end))
                .WhereIF(Convert.ToInt32(query.status) > 0, it => it.status == query.status)
                .WhereIF(query.ordertype != "all", it => it.ordertype == query.ordertype)
                .WhereIF(Convert.ToInt32(query.takeouttype) > 0, it => it.takeouttype == query.takeouttype)
                .WhereIF(!string.IsNullOrEmpty(query.tablenum), it => it.tablenum == query.tablenum)
                .WhereIF(!string.IsNullOrEmpty(query.orderbrand), it => it.orderbrand == query.orderbrand)
                .WhereIF(!string.IsNullOrEmpty(query.dayseq), it => it.dayseq == query.dayseq)
                .WhereIF(!string.IsNullOrEmpty(query.keywords), it =>
                    SqlFunc.Contains(it.id.ToString(), query.keywords) || SqlFunc.Contains(it.tablenum, query.keywords) ||
                    SqlFunc.Contains(it.orderbrand, query.keywords) || SqlFunc.Contains(it.dayseq, query.keywords))
                .OrderByIF(query.status == "0", it => it.creattime, OrderByType.Asc)
                .OrderByIF(query.status == "1", it => it.creattime, OrderByType.Asc)
                .OrderByIF(query.status == "2", it => it.callno_times, OrderByType.Asc)
                .OrderByIF(query.status == "3", it => it.callno_times, OrderByType.Asc)
                .ToPageList(Convert.ToInt32(query.pageindex), Convert.ToInt32(query.pagesize), ref count);
            return new { pagetotal = count, data = list, pageindex = query.pageindex, pagesize = query.pagesize };
        }

        /// <summary>
        /// Returns the first row for the user's shop and branch with this ticket and order type, or
        /// a new empty KdsEntity with id 0 when none matches, so the result is never null; with
        /// duplicates, which row comes first is left to the database.
        /// </summary>
        public KdsEntity QueryKdsEntity(string ticketcode, string ordertype)
        {
            var entitylist = Db.Queryable<KdsEntity>().Where(i =>
                i.shopcode == LoginUserManager.Instance.UserEntity.shopcode &&
                i.branchcode == LoginUserManager.Instance.UserEntity.branchcode && i.ticketcode == ticketcode && i.ordertype == ordertype).ToList();
            if (entitylist != null && entitylist.Count > 0)
            {
                var entity = entitylist?.FirstOrDefault();
                entity = entity ?? new KdsEntity();
                return entity;
            }
            else
            {
                return new KdsEntity();
            }
        }

        public void Update(KdsEntity data)
        {
            // Writes every column of data to the row whose id equals data.id.
            Db.Updateable<KdsEntity>(data).Where(i => i.id == data.id).ExecuteCommand();
        }

        public void Init()
        {
            // Truncates the whole table, removing rows of every shop and branch, not only the
            // logged-in one.
            Db.DbMaintenance.TruncateTable(typeof(KdsEntity).Name);
        }

        public void DeleteKdsEntity(KdsEntity data)
        {
            // Deletes by id alone; the other fields of data play no part.
            Db.Deleteable<KdsEntity>(data).Where(i => i.id == data.id).ExecuteCommand();
        }

        /// <summary>
        /// Returns all of today's rows with status 1 or 2 for the user's shop and branch, with no
        /// paging and no ordering.
        /// </summary>
        public List<KdsEntity> QuerySendAll()
        {
            var start = DateTime.Now.ToString("yyyy-MM-dd");
            var end = DateTime.Now.AddDays(1).ToString("yyyy-MM-dd");
            return Db.Queryable<KdsEntity>().Where(i => i.shopcode == LoginUserManager.Instance.UserEntity.shopcode &&
                i.branchcode == LoginUserManager.Instance.UserEntity.branchcode &&
                i.creattime >= Convert.ToDateTime(start) && i.creattime < Convert.ToDateTime(end)
                && (i.status == "1" || i.status == "2")).ToList();
        }
    }
}
