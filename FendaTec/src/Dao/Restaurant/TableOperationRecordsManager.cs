/*
 * Keeps the operation log of restaurant tables, keyed by shop, branch, ticket code and detail
 * code, with an operatetype on each entry. Lookups filter either by the logged-in user's shop and
 * branch or by explicitly passed shop and detail codes. GetOperationRecordsPageList pages one
 * detail code's entries oldest first and also totals their durations. Writes go through SqlSugar
 * inserts, updates and upserts. UpdateOpenTime is the exception: it runs parameterised SQL to
 * rewrite the operatetype 0 entry for a detail code.
 */
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Models.Restaurant;
using FendaTec.Services.Restaurant;
using FendaTec.Services.Restaurant.Request;
using FendaTec.Services.Restaurant.Response;

namespace FendaTec.Dao.Restaurant
{
    /// <summary>
    /// 桌台操作记录
    /// </summary>
    public class TableOperationRecordsManager : DbContext<TableOperationRecordsEntity>
    {
        public TableOperationRecordsManager()
        {

            // The table is created only when no table of that name exists; the check bypasses
            // SqlSugar's cached table list.
            if (!(this.Db.DbMaintenance.IsAnyTable(typeof(TableOperationRecordsEntity).Name, false)))
            {
                this.Db.CodeFirst.InitTables<TableOperationRecordsEntity>();
            }
        }


        //根据用户信息查询桌台操作记录列表
        public object GetDataList()
        {
            int totalCount = 0;
            UserEntity user = LoginUserManager.Instance.UserEntity;
            List<TableOperationRecordsEntity> datalist = this.Db.Queryable<TableOperationRecordsEntity>().
                Where(it => it.shopcode == user.shopcode && it.branchcode == user.branchcode).
                ToList();
            // total stays 0 because no paging call fills it; the whole unpaged list is returned in
            // datalist.
            return new
            {
                total = totalCount,
                datalist = datalist
            };
        }

        //根据点菜单号查询餐饮allpos_table_operation_records
        public List<TableOperationRecordsEntity> GetOperationRecordsList(string shopcode, string branchcode, string ticketcode)
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;
            // Filters on the given shop, branch and ticket, with the highest id first.
            return this.Db.Queryable<TableOperationRecordsEntity>().
                Where(it => it.shopcode == shopcode && it.branchcode == branchcode && it.ticketcode == ticketcode).OrderBy(t => t.id, OrderByType.Desc).               
                ToList();
        }

        public List<TableOperationRecordsEntity> GetOperationRecordsList(List<string> ticketCodeList)
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;
            // Limited to the current user's shop and branch; the ticket codes become an IN list.
            return this.Db.Queryable<TableOperationRecordsEntity>().Where(it => it.shopcode == user.shopcode && it.branchcode == user.branchcode && ticketCodeList.Contains(it.ticketcode)).
                ToList();
        }

        public List<TableOperationRecordsEntity> GetOperationRecordsList(string shopcode, string detailcode)
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;
            // Filters on shop and detail code without a branch condition, with the newest
            // createtime first.
            return this.Db.Queryable<TableOperationRecordsEntity>().
                Where(it => it.shopcode == shopcode && it.detailcode == detailcode).OrderBy(t => t.createtime, OrderByType.Desc).
                ToList();
        }

        public int DeleteOperationRecords(string ticketcode)
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;
            // Deletes the ticket's entries within the current shop and branch only.
            return this.Db.Deleteable<TableOperationRecordsEntity>().
                Where(it => it.shopcode == user.shopcode && it.branchcode == user.branchcode && it.ticketcode == ticketcode).
                ExecuteCommand();
        }



        /// <summary>
        /// 获取点单操作记录
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public object GetOperationRecordsPageList(GetOperationRecordsRequest request)
        {
            // The duration sum covers every entry of the detail code, not just the requested page,
            // and is converted by RestaurantUtils.ConvertSecondsToTime.
            string timeExpend = RestaurantUtils.ConvertSecondsToTime(Db.Queryable<TableOperationRecordsEntity>().
                Where(it => it.shopcode == request.shopcode && it.detailcode == request.detailcode).Sum(t => t.durationsecond));//耗时

            int totalCount = 0;
            // ToPageList sets totalCount to the number of all matching rows and returns only the
            // requested page, oldest createtime first; page and pageSize are used as given.
            List<TableOperationRecordsEntity> datalist = this.Db.Queryable<TableOperationRecordsEntity>().
                Where(it => it.shopcode == request.shopcode && it.detailcode == request.detailcode).OrderBy(t => t.createtime, OrderByType.Asc).
                ToPageList(request.page, request.pageSize, ref totalCount);
            return new
            {
                total = totalCount,
                datalist = datalist,
                page = request.page,
                timeExpend = timeExpend
            };
        }

        public int Add(TableOperationRecordsEntity entity)
        {
            return Db.Insertable<TableOperationRecordsEntity>(entity).ExecuteCommand();
        }
        public int Add(List<TableOperationRecordsEntity> list)
        {
            return Db.Insertable<TableOperationRecordsEntity>(list).ExecuteCommand();
        }

        public int SaveOrUpdate(List<TableOperationRecordsEntity> list)
        {
            // Each row is inserted when its primary key is new and updated otherwise.
            return Db.Saveable<TableOperationRecordsEntity>(list).ExecuteCommand();
        }

        public int UpdateEntity(TableOperationRecordsEntity entity)
        {
            return Db.Updateable<TableOperationRecordsEntity>(entity).ExecuteCommand();
        }

        public int UpdateOpenTime(string shopcode, string newstarttime, string detailcode, string ticketcode,string salebilloffsetflag)
        {
            // The statement names the table TableOperationRecordsEntity, the same name the
            // constructor checks, so it must change if that table name changes.
            string sql = @"update TableOperationRecordsEntity
                                set operatename = '开台时间(手动修改)',
                                createtime = @newstarttime
                            WHERE
                                shopcode = @shopcode
                                AND detailcode = @detailcode
                                and operatetype = 0";
            // Null arguments are bound as empty strings, so every parameter always carries a
            // value.
            List<SugarParameter> parameters = new List<SugarParameter>
            {
                new SugarParameter("@newstarttime", newstarttime ?? string.Empty),
                new SugarParameter("@shopcode", shopcode ?? string.Empty),
                new SugarParameter("@detailcode", detailcode ?? string.Empty)
            };
            // Only flag "1" adds the ticket filter. With flag "1", only that ticket's operatetype
            // 0 entry is rewritten; with null or "0", the entry is rewritten for every ticket
            // sharing the detail code in the shop.
            if (!string.IsNullOrEmpty(salebilloffsetflag) && salebilloffsetflag == "1")
            {                
                sql += " and ticketcode = @ticketcode";
                parameters.Add(new SugarParameter("@ticketcode", ticketcode ?? string.Empty));
            }
            // Returns the number of rows changed by the raw SQL.
            return Db.Ado.ExecuteCommand(sql, parameters.ToArray());
        }

        public int DelOperationRecordTo6(string shopcode, string detailcode, string ticketcode)
        {
            // Deletes only entries with operatetype "6" for the given shop, detail code and
            // ticket; entries of other operation types remain.
            return this.Db.Deleteable<TableOperationRecordsEntity>().
                 Where(it => it.shopcode == shopcode && it.detailcode == detailcode && it.ticketcode == ticketcode && it.operatetype == "6").ExecuteCommand();

        }
    }
}
