/*
 * Stores bill pause periods per ticket, each row with starttime, endtime, status, pausestimes and
 * orderterminal columns. Every query takes the shop, and for some the branch, from the logged-in
 * user via LoginUserManager. The Pausesing lookups return only rows whose status is "1". Entities
 * are written through plain inserts, updates or Saveable upserts. DelPausesTime clears all pause
 * rows for a set of tickets in the current branch.
 */
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Models.Restaurant;

namespace FendaTec.Dao.Restaurant
{
    /// <summary>
    ///桌台账单挂起时间
    /// </summary>
    public class TableBillPausesTimeManager : DbContext<TableBillPausesTimeEntity>
    {
        public TableBillPausesTimeManager()
        {

            // The table is created only when no table of that name exists; the check skips
            // SqlSugar's cached table list.
            if (!(this.Db.DbMaintenance.IsAnyTable(typeof(TableBillPausesTimeEntity).Name, false)))
            {
                this.Db.CodeFirst.InitTables<TableBillPausesTimeEntity>();
            }
        }

        public void DelAllInfo()
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;
            // Clears pause rows for the current shop and branch only.
            Db.Deleteable<TableBillPausesTimeEntity>().Where(i => i.shopcode == user.shopcode && i.branchcode == user.branchcode).ExecuteCommand();
        }


        public List<TableBillPausesTimeEntity> GetDataList(string ticketcode)
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;
            // Filters by shop and ticket only, so matching rows from any branch of the shop are
            // returned.
            return this.Db.Queryable<TableBillPausesTimeEntity>().
                Where(it => it.shopcode == user.shopcode && it.ticketcode == ticketcode).
                ToList();
        }

        public TableBillPausesTimeEntity GetPausesingEntity(string ticketcode)
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;
            // Adds the branch to the filter and returns the first row with status "1", or null
            // when the ticket has none.
            return this.Db.Queryable<TableBillPausesTimeEntity>().
                Where(it => it.shopcode == user.shopcode && it.branchcode == user.branchcode && it.ticketcode == ticketcode && it.status == "1").
                First();
        }

        public TableBillPausesTimeEntity GetPausesTimeEntity(string ticketcode, string starttime, string endtime, string status, string pausestimes,string orderterminal)
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;
            // Every argument must equal its column exactly, so this returns a stored row identical
            // in all these fields, or null when none exists.
            return this.Db.Queryable<TableBillPausesTimeEntity>().
                Where(it => it.shopcode == user.shopcode && it.branchcode == user.branchcode && it.ticketcode == ticketcode &&
                it.starttime == starttime &&  it.endtime == endtime && it.status == status && it.pausestimes == pausestimes &&
                it.orderterminal == orderterminal).
                First();
        }

        public List<TableBillPausesTimeEntity> GetPausesingList()
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;
            // Returns status "1" rows for all tickets of the shop, across all of its branches.
            return this.Db.Queryable<TableBillPausesTimeEntity>().
                Where(it => it.shopcode == user.shopcode && it.status == "1").
                ToList();
        }

        public int Add(TableBillPausesTimeEntity entity)
        {
            return Db.Insertable<TableBillPausesTimeEntity>(entity).ExecuteCommand();
        }
        public int Add(List<TableBillPausesTimeEntity> list)
        {
            return Db.Insertable<TableBillPausesTimeEntity>(list).ExecuteCommand();
        }
        /// <summary>
        /// Updates by primary key and returns the affected row count.
        /// </summary>
        public int UpdateEntity(TableBillPausesTimeEntity entity)
        {
            return Db.Updateable<TableBillPausesTimeEntity>(entity).ExecuteCommand();
        }

        public int SaveOrUpdateEntity(TableBillPausesTimeEntity entity)
        {
            // Inserts when the primary key is new and updates the existing row otherwise.
            return Db.Saveable<TableBillPausesTimeEntity>(entity).ExecuteCommand();
        }

        public int SaveOrUpdateEntity(List<TableBillPausesTimeEntity> list)
        {
            return Db.Saveable<TableBillPausesTimeEntity>(list).ExecuteCommand();
        }

        public int UpdateEntity(List<TableBillPausesTimeEntity> list)
        {
            return Db.Updateable<TableBillPausesTimeEntity>(list).ExecuteCommand();
        }

        public void DelPausesTime(List<string> ticketCodeList)
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;
            // Deletion is scoped to the current shop and branch, and the ticket codes become an IN
            // list.
            Db.Deleteable<TableBillPausesTimeEntity>().Where(i => i.shopcode == user.shopcode && i.branchcode == user.branchcode && ticketCodeList.Contains(i.ticketcode)).ExecuteCommand();
        }
    }
}
