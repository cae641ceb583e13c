/*
 * Stores, loads and deletes WholeFreeRemarkEntity rows through the inherited Db client, creating
 * the table when it is missing. Each operation catches its exceptions and logs them through
 * LogHelper instead of throwing them.
 */
using System;
using System.Collections.Generic;
using FendaTec.Core;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Dao.ConfigDbManagers
{
    public class WholeFreeRemarkManager : DbContext<WholeFreeRemarkEntity>
    {
        public WholeFreeRemarkManager()
        {
            if (!Db.DbMaintenance.IsAnyTable(typeof(WholeFreeRemarkEntity).Name, false))
                Db.CodeFirst.InitTables<WholeFreeRemarkEntity>();
        }

        /// <summary>
        /// Saveable inserts or updates by primary key. A failure is only logged, so the caller gets
        /// no sign that the save did not happen.
        /// </summary>
        public void SaveChanges(WholeFreeRemarkEntity entity)
        {
            try
            {
                Db.Saveable<WholeFreeRemarkEntity>(entity).ExecuteCommand();
            }
            catch (Exception ex)
            {
                LogHelper.Error("WholeFreeRemarkManager.SaveChanges  err", ex);
            }
        }

        /// <summary>
        /// Filters on the logged-in user's shop code and the branchcode argument. It returns an
        /// empty list when nothing matches and null only when the query throws, so callers must
        /// handle both.
        /// </summary>
        public List<WholeFreeRemarkEntity> RemarkLoad(string shopcode, string branchcode)
        {
            try
            {
                var tables = new List<WholeFreeRemarkEntity>();

                var userModel = LoginUserManager.Instance.UserEntity;

                return Db.Queryable<WholeFreeRemarkEntity>().Where(it => it.shopcode == userModel.shopcode && it.branchcode == branchcode)?.ToList()??new List<WholeFreeRemarkEntity>();


            }
            catch (Exception ex)
            {
                LogHelper.Error("WholeFreeRemarkManager.RemarkLoad err", ex);
            }

            return null;
        }

        /// <summary>
        /// Deletes every row whose guid matches; a guid with no match deletes nothing and raises no
        /// error.
        /// </summary>
        public void DelWholeFreeRemarkEntity(string guid)
        {
            try
            {
               
                Db.Deleteable<WholeFreeRemarkEntity>().Where(i => i.guid == guid).ExecuteCommand();
            }
            catch (Exception ex)
            {
                LogHelper.Error("WholeFreeRemarkManager.DelWholeFreeRemarkEntity err", ex);
            }
        }

    }
}
