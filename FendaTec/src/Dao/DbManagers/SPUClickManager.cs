/*
 * Keeps per-SPU click counts for the logged-in user's shop and branch. SaveOrUpdate adds incoming
 * clicks to an existing row. SPUClickIsExist tells whether any row was updated today. DelAllInfo
 * clears rows last updated before today.
 */
using System;
using System.Linq;
using FendaTec.Models;
using FendaTec.Manager;

namespace FendaTec.Dao.DbManagers
{
    public class SPUClickManager : DbContext<SPUClickNewEntity>
    {
        public SPUClickManager()
        {
            if (!Db.DbMaintenance.IsAnyTable(typeof(SPUClickNewEntity).Name, false))
            {
                Db.CodeFirst.InitTables<SPUClickNewEntity>();
            }
        }

        public bool SPUClickIsExist()
        {
            var user = LoginUserManager.Instance.UserEntity;
            // Today starts at midnight from DateTime.Now.Date, so a row counts only if its
            // updatetime falls at or after that point.
            return Db.Queryable<SPUClickNewEntity>().Count(i => i.shopcode == user.shopcode && i.branchcode == user.branchcode
            & Convert.ToDateTime(i.updatetime) >= DateTime.Now.Date) > 0;
        }

        public bool DelAllInfo()
        {
            try
            {
                var user = LoginUserManager.Instance.UserEntity;
                // Returns true only when at least one row was deleted. No match, or any exception,
                // gives false.
                return Db.Deleteable<SPUClickNewEntity>().Where(i => i.shopcode == user.shopcode && i.branchcode == user.branchcode
                & Convert.ToDateTime(i.updatetime) < DateTime.Now.Date).ExecuteCommand() > 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void SaveOrUpdate(SPUClickNewEntity entity)
        {
            var user = LoginUserManager.Instance.UserEntity;
            // The lookup is by shop, branch and spucode, and First takes one matching row.
            var model = Db.Queryable<SPUClickNewEntity>()
                          .Where(i => i.shopcode == user.shopcode && i.branchcode == user.branchcode && i.spucode == entity.spucode)
                          .First();
            if (model != null)
            {
                // Counts accumulate: a stored clickcount of 3 plus an incoming 2 is written back
                // as 5.
                model.clickcount = model.clickcount + entity.clickcount;
                Db.Updateable(model).ExecuteCommand();
            }
            else
            {
                Db.Saveable(entity).ExecuteCommand();
            }
        }
    }
}
