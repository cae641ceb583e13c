/*
 * Persists bill commodity rows through the inherited Db client: a single insert, a batch save, a
 * single save and deletion by ticket code. The parameterless constructor creates the table when it
 * is absent. The user constructor only stores the user, and none of these methods read it.
 */
using SqlSugar;
using FendaTec.Models;
using System.Collections.Generic;

namespace FendaTec.Dao
{
    public class BillCommodityEntityManager : DbContext<BillCommodityEntity>
    {
        private UserEntity _UserEntity = null;

        public BillCommodityEntityManager()
        {
            if (!Db.DbMaintenance.IsAnyTable(typeof(BillCommodityEntity).Name, false))
                Db.CodeFirst.InitTables<BillCommodityEntity>();
        }

        public BillCommodityEntityManager(UserEntity userEntity)
        {
            this._UserEntity = userEntity;
        }


        public int InsertBillCommodity(BillCommodityEntity bc)
        {
            return Db.Insertable(bc).ExecuteCommand();
        }

        /// <summary>
        /// Uses Saveable, so rows whose key already exists are updated rather than inserted again.
        /// </summary>
        public int InsertBillCommodityList(List<BillCommodityEntity> bc)
        {
            return Db.Saveable<BillCommodityEntity>(bc).ExecuteCommand();
        }

        public int SaveOrUpdateBillCommodity(BillCommodityEntity bc)
        {
            return Db.Saveable(bc).ExecuteCommand();
        }

        public int DeleteCommodityList(List<string> ticketCodeList)
        {
            // Removes every commodity row of each listed ticket with an IN filter on ticketcode
            // and returns the number of rows deleted.
            return Db.Deleteable<BillCommodityEntity>().Where(it => ticketCodeList.Contains(it.ticketcode)).ExecuteCommand();
        }
    }
}
