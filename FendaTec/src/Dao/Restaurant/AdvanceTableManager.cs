/*
 * Stores table reservations and reads, writes and expires them for the logged-in user's shop and
 * branch. Each scoped method reads shopcode and branchcode from
 * LoginUserManager.Instance.UserEntity at call time, so a user must be logged in first. Rows with
 * status "1" are the ones IsTableAdvance and GetTableAdvanceList treat as active, and
 * UpdateExpireEndTime moves those past expiredtime to "2".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SqlSugar;
using FendaTec.Common;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Models.Restaurant;
using FendaTec.Services.Restaurant.Request;

namespace FendaTec.Dao.Restaurant
{
    public class AdvanceTableManager : DbContext<AdvanceTableEntity>
    {
        public AdvanceTableManager()
        {
            // The table is created from the entity mapping only when missing, so stored rows
            // survive each new instance.
            if (!Db.DbMaintenance.IsAnyTable("AdvanceTableEntity", false))
            {
                Db.CodeFirst.InitTables<AdvanceTableEntity>();
            }
        }

        /// <summary>
        /// Returns an anonymous object whose totalCount is the number of matching rows and whose
        /// data is the requested page; queryType picks which date column the start and end bounds
        /// apply to, and any other value ignores both.
        /// </summary>
        public object GetDataList(QueryAdvanceTableListRequest request)
        {

            // endtime arrives at minute precision, so seconds are appended to include the whole
            // last minute: a value ending in 18:30 becomes 18:30:59; this changes the caller's
            // request object.
            if (!string.IsNullOrEmpty(request.endtime))
            {
                request.endtime = request.endtime + ":59";
            }
            int totalCount = 0;

            UserEntity user = LoginUserManager.Instance.UserEntity;

            // Each WhereIF applies only when its condition holds, so empty status, phone or time
            // fields add no filter, and guestTel matches as a substring; rows are grouped by
            // reservecode, sorted by advancetime newest first, then paged while totalCount is
            // filled by reference.
            List<AdvanceTableEntity> list = Db.Queryable<AdvanceTableEntity>().Where(it => it.shopcode == user.shopcode && it.branchcode == user.branchcode)
                .WhereIF(!string.IsNullOrEmpty(request.status), t => t.status == request.status)
                .WhereIF(!string.IsNullOrEmpty(request.guestTel), t => t.guestTel.Contains(request.guestTel))
                .WhereIF(request.queryType == "createTime" && !string.IsNullOrEmpty(request.starttime), t => Convert.ToDateTime(t.createTime) >= Convert.ToDateTime(request.starttime))
                .WhereIF(request.queryType == "createTime" && !string.IsNullOrEmpty(request.endtime), t => Convert.ToDateTime(t.createTime) <= Convert.ToDateTime(request.endtime))
                .WhereIF(request.queryType == "advanceStarttime" && !string.IsNullOrEmpty(request.starttime), t => Convert.ToDateTime(t.advanceStarttime) >= Convert.ToDateTime(request.starttime))
                .WhereIF(request.queryType == "advanceStarttime" && !string.IsNullOrEmpty(request.endtime), t => Convert.ToDateTime(t.advanceStarttime) <= Convert.ToDateTime(request.endtime))
                .GroupBy(t=>t.reservecode)
                .OrderBy(t => t.advancetime, OrderByType.Desc)
                .ToPageList(request.page, request.pageSize, ref totalCount);

            return new { totalCount = totalCount, data = list };
        }

        public int Add(AdvanceTableEntity entity)
        {
            return Db.Insertable<AdvanceTableEntity>(entity).ExecuteCommand();
        }

        public int UpdateEntity(AdvanceTableEntity entity)
        {
            return Db.Updateable<AdvanceTableEntity>(entity).ExecuteCommand();
        }

        /// <summary>
        /// Saveable inserts when the primary key is not stored yet and updates otherwise, returning
        /// the affected row count.
        /// </summary>
        public int SaveOrUpdate(AdvanceTableEntity entity)
        {
            return Db.Saveable<AdvanceTableEntity>(entity).ExecuteCommand();
        }

        public int SaveOrUpdate(List<AdvanceTableEntity> list)
        {
            return Db.Saveable<AdvanceTableEntity>(list).ExecuteCommand();
        }

        /// <summary>
        /// Deletes every reservation of the current shop and branch, whatever its status.
        /// </summary>
        public int DeleteAll()
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;
            return Db.Deleteable<AdvanceTableEntity>().Where(i => i.shopcode == user.shopcode && i.branchcode == user.branchcode).ExecuteCommand();
        }

        public int Delete(string reservecode)
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;
            return Db.Deleteable<AdvanceTableEntity>().Where(i => i.shopcode == user.shopcode && i.branchcode == user.branchcode && i.reservecode== reservecode).ExecuteCommand();
        }

        /// <summary>
        /// Finds active reservations on request.tableno; for "smdd" with a usercode only that
        /// user's rows count, and a given reservecode is excluded so a reservation does not clash
        /// with itself. The date test runs in memory after ToList and compares days only: a row
        /// later on the same day matches, one from the day before does not.
        /// </summary>
        public List<AdvanceTableEntity> IsTableAdvance(AdvanceTableRequest request)
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;
            return Db.Queryable<AdvanceTableEntity>().Where(it => it.shopcode == user.shopcode && it.branchcode == user.branchcode && it.tableno == request.tableno && it.status == "1")
                .WhereIF(!string.IsNullOrEmpty(request.usercode) && request.advanceposplatform == "smdd", it => it.usercode == request.usercode)
                .WhereIF(!string.IsNullOrEmpty(request.reservecode), it => it.reservecode != request.reservecode)
                .ToList().Where(t => t.advanceStarttime.ToDateTime().Date >= request.advanceStarttime.ToDateTime().Date).ToList();
        }

        public List<AdvanceTableEntity> GetTableAdvanceList()
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;
            return Db.Queryable<AdvanceTableEntity>().Where(it => it.shopcode == user.shopcode && it.branchcode == user.branchcode && it.status=="1").ToList();
        }

        public List<AdvanceTableEntity> GetTableAdvanceInfo(string reservecode)
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;
            return Db.Queryable<AdvanceTableEntity>().Where(it => it.shopcode == user.shopcode && it.branchcode == user.branchcode && it.reservecode == reservecode).ToList();
        }

        /// <summary>
        /// Sets status "2" and stamps updateTime and advancetime on active rows whose expiredtime
        /// is now or earlier; rows at other statuses are untouched, so repeated calls only change
        /// newly expired ones.
        /// </summary>
        public int UpdateExpireEndTime()
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;
            return Db.Updateable<AdvanceTableEntity>().SetColumns(it => new AdvanceTableEntity()
            {
                status = "2",
                updateTime = DateTime.Now.ToDateTimeStr(),
                advancetime = DateTime.Now.ToDateTimeStr()
            }).Where(it => it.shopcode == user.shopcode && it.branchcode == user.branchcode && it.status == "1" && Convert.ToDateTime(it.expiredtime) <= DateTime.Now).ExecuteCommand();
        }
    }
}
