/*
 * Records upgrade entries in the order database per shop and branch, and creates the table on
 * first use. Insert adds a row at status 0, stamped with the logged-in user's shop and branch, and
 * returns the saved entity. Query and QueryCount see only status-0 rows for that shop and branch.
 * UpdateStatus moves a row to status 2, so neither sees it again. DeleteOrderShot removes all rows
 * of a given shop and branch created at or before a cutoff.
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
    public class UpgradeManager : DbContext<UpgradeEntity>
    {
        public UpgradeManager()
        {
            if (!this.OrderDb.DbMaintenance.IsAnyTable(typeof(UpgradeEntity).Name))
            {
                this.OrderDb.CodeFirst.InitTables<UpgradeEntity>();
            }
        }
        public UpgradeEntity Insert()
        {
            var userinfo = LoginUserManager.Instance.UserEntity;
            UpgradeEntity ent = new UpgradeEntity()
            {
                status = 0,
                createtime = DateTime.Now,
                updatetime = DateTime.Now,

                shopcode = userinfo.shopcode,
                branchcode = userinfo.branchcode
            };

            return this.OrderDb.Saveable<UpgradeEntity>(ent).ExecuteReturnEntity();
        }

        public List<UpgradeEntity> Query()
        {
            var customer = FendaTec.Manager.LoginUserManager.Instance.UserEntity;
            return this.OrderDb.Queryable<UpgradeEntity>().Where(i => i.shopcode == customer.shopcode && i.branchcode == customer.branchcode).Where(i => i.status == 0).ToList();
        }

        public int QueryCount()
        {
            var customer = FendaTec.Manager.LoginUserManager.Instance.UserEntity;
            var datas = this.OrderDb.Queryable<UpgradeEntity>().Where(i => i.shopcode == customer.shopcode && i.branchcode == customer.branchcode).Where(i => i.status == 0).Count();
            return datas;
        }
        public void UpdateStatus(UpgradeEntity obj)
        {
            obj.updatetime = DateTime.Now;
            // Status 2 and the new updatetime are set on the passed object itself, so the caller's
            // copy reflects the change as well as the stored row.
            obj.status = 2;
            this.OrderDb.Updateable<UpgradeEntity>(obj).ExecuteCommand();
        }
        public void DeleteOrderShot(string shopcode, string branchcode, DateTime dt)
        {
            this.OrderDb.Deleteable<UpgradeEntity>().Where(it => it.shopcode == shopcode && it.branchcode == branchcode && it.createtime <= dt).ExecuteCommand();
        }
    }
}
