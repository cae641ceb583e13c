/*
 * Stores order-shot rows in the order database, tagged with the logged-in user's shop and branch
 * and a caller-chosen status that defaults to 0. The constructor creates the table on first use.
 * Query and QueryCount return only status-0 rows for the current shop and branch. UpdateStatus
 * writes back whatever status the caller set on the object and refreshes updatetime. Rows are
 * removed one at a time by id, or in bulk once they are old and no longer at status 0.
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
    public class OrderShotContext : DbContext<OrderShotEntity>
    {
        public OrderShotContext()
        {
            if (!this.OrderDb.DbMaintenance.IsAnyTable(typeof(OrderShotEntity).Name))
            {
                this.OrderDb.CodeFirst.InitTables<OrderShotEntity>();
            }
        }
        public int Insert(string shot, int status = 0)
        {
            var userinfo = LoginUserManager.Instance.UserEntity;
            OrderShotEntity ent = new OrderShotEntity()
            {
                status = status,
                createtime = DateTime.Now,
                ordershot = shot,
                updatetime = DateTime.Now,

                shopcode = userinfo.shopcode,
                branchcode = userinfo.branchcode
            };

            // Returns the affected row count, 1 on success, not the new row's id.
            return this.OrderDb.Insertable<OrderShotEntity>(ent).ExecuteCommand();
        }

        public List<OrderShotEntity> Query()
        {
            var customer = FendaTec.Manager.LoginUserManager.Instance.UserEntity;
            return this.OrderDb.Queryable<OrderShotEntity>().Where(i => i.shopcode == customer.shopcode && i.branchcode == customer.branchcode).Where(i => i.status == 0).ToList();
        }
        public int QueryCount()
        {
            var customer = FendaTec.Manager.LoginUserManager.Instance.UserEntity;
            var ds = this.OrderDb.Queryable<OrderShotEntity>().Where(i => i.shopcode == customer.shopcode && i.branchcode == customer.branchcode).Where(i => i.status == 0).Count();
            return ds;
        }
        public void UpdateStatus(OrderShotEntity obj)
        {
            obj.updatetime = DateTime.Now;
            this.OrderDb.Updateable<OrderShotEntity>(obj).ExecuteCommand();
        }
        public void DeleteOrderShot(string shopcode, string branchcode, DateTime dt)
        {
            // Matches on creation time and a non-zero status only, so matching rows from any shop
            // and branch are deleted, and status-0 rows stay whatever their age.
            this.OrderDb.Deleteable<OrderShotEntity>().Where(it => it.createtime <= dt && it.status != 0).ExecuteCommand();
        }

        public void DeleteOrderShot(int id)
        {
            this.OrderDb.Deleteable<OrderShotEntity>().Where(it => it.id == id).ExecuteCommand();
        }
    }
}
