/*
 * Private migration helpers on a DbContext<BillEntity> check the "hasupdatedfromnew" flag for "1",
 * test whether LastDb exists, and bulk-copy duty records from it.
 */
using System.Linq;
using System.Runtime.ConstrainedExecution;
using FendaTec.Dao;
using FendaTec.Dao.ConfigDbManagers;
using FendaTec.Dao.DbManagers;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Manager
{
    public class UpgradeNewSystemManager : DbContext<BillEntity>
    {
        private bool HasUpdated()
        {
            bool isUpdated = false;
            ConfigInfoEntity hasupdated = new ConfigInfoManager().GetConfigurations("hasupdatedfromnew");
            if (hasupdated != null && "1" == hasupdated.value)
            {
                isUpdated = true;
            }
            return isUpdated;
        }

        private bool HasDB()
        {
            return null != LastDb;
        }

        private void DutyRecordMigration()
        {
            // Loads every DutyRecordEntity from LastDb into memory, then inserts them through the
            // current DbManager; needs HasDB true first.
            DBUtils.Instance.DbManager.BulkInsert(LastDb.Queryable<DutyRecordEntity>().ToList());
        }
    }
}
