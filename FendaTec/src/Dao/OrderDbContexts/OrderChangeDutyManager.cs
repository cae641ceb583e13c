/*
 * Keeps pending change-duty records in the order database, scoped to the logged-in user's shop and
 * branch. The constructor creates the table when it is missing, so every later call can assume it
 * exists. Insert stamps a new row with status 0 and both times set to now. Query and QueryCount
 * read back only status-0 rows for the current shop and branch, and UpdateStatus sets status 2,
 * which takes a row out of both. DeleteOrderShot purges rows by shop, branch and age.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Manager;
using FendaTec.Models.Order;
using FendaTec.Utils;

namespace FendaTec.Dao.OrderDbContexts
{
    public class OrderChangeDutyManager : DbContext<OrderChangeDutyEntity>
    {
        public OrderChangeDutyManager()
        {
            if (!this.OrderDb.DbMaintenance.IsAnyTable(typeof(OrderChangeDutyEntity).Name))
            {
                this.OrderDb.CodeFirst.InitTables<OrderChangeDutyEntity>();
            }
        }
        public OrderChangeDutyEntity Insert(string shot, string ticketcode)
        {
            // The shop and branch codes come from the logged-in user, so a row is only seen later
            // by sessions of the same shop and branch.
            var userinfo = LoginUserManager.Instance.UserEntity;
            OrderChangeDutyEntity ent = new OrderChangeDutyEntity()
            {
                ticketcode = ticketcode,
                status = 0,
                createtime = DateTime.Now,
                ordershot = shot,
                updatetime = DateTime.Now,

                shopcode = userinfo.shopcode,
                branchcode = userinfo.branchcode
            };

            // Saveable inserts or updates by primary key, and ExecuteReturnEntity hands back the
            // stored entity rather than a row count.
            return this.OrderDb.Saveable<OrderChangeDutyEntity>(ent).ExecuteReturnEntity();
        }

        public List<OrderChangeDutyEntity> Query()
        {
            var customer = FendaTec.Manager.LoginUserManager.Instance.UserEntity;
            return this.OrderDb.Queryable<OrderChangeDutyEntity>().Where(i => i.shopcode == customer.shopcode && i.branchcode == customer.branchcode).Where(i => i.status == 0).ToList();
        }

        public int QueryCount()
        {
            var customer = FendaTec.Manager.LoginUserManager.Instance.UserEntity;
            var ds = this.OrderDb.Queryable<OrderChangeDutyEntity>().Where(i => i.shopcode == customer.shopcode && i.branchcode == customer.branchcode).Where(i => i.status == 0).Count();
            return ds;
        }
        public void UpdateStatus(OrderChangeDutyEntity obj)
        {
            obj.updatetime = DateTime.Now;
            obj.status = 2;
            this.OrderDb.Updateable<OrderChangeDutyEntity>(obj).ExecuteCommand();
        }
        public void DeleteOrderShot(string shopcode, string branchcode, DateTime dt)
        {
            // Removes rows created at or before dt whatever their status, so pending status-0 rows
            // older than dt are deleted too.
            this.OrderDb.Deleteable<OrderChangeDutyEntity>().Where(it => it.shopcode == shopcode && it.branchcode == branchcode && it.createtime <= dt).ExecuteCommand();
        }
    }
}
