/*
 * Stores and queries advance join table records through the Db client inherited from DbContext.
 * The constructor creates the table on first use. The lookups and status updates are limited to
 * the logged-in user's shopcode and branchcode, so a user must be logged in before they are
 * called.
 */
using SqlSugar;
using System;
using System.Collections.Generic;
using FendaTec.Dao;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Models.Restaurant;

namespace FendaTec.Dao.Restaurant
{
    public class AdvanceJoinTableManager : DbContext<AdvanceJoinTableEntity>
    {
        public AdvanceJoinTableManager()
        {
            // The table name is the class name. Without this check, the first query against a new
            // database would fail because the table would not exist.
            if (!Db.DbMaintenance.IsAnyTable(typeof(AdvanceJoinTableEntity).Name, false))
            {
                Db.CodeFirst.InitTables<AdvanceJoinTableEntity>();
            }
        }


        /// <summary>
        /// Returns the number of rows inserted.
        /// </summary>
        public int Add(AdvanceJoinTableEntity entity)
        {
            return Db.Insertable(entity).ExecuteCommand();
        }
        /// <summary>
        /// Inserts the whole list in one command and returns the number of rows written.
        /// </summary>
        public int Add(List<AdvanceJoinTableEntity> list)
        {
            return Db.Insertable(list).ExecuteCommand();
        }
        public int UpdateEntity(AdvanceJoinTableEntity entity)
        {
            return Db.Updateable(entity).ExecuteCommand();
        }
        /// <summary>
        /// SqlSugar's Saveable inserts the entity when no row has its primary key and updates the
        /// row otherwise.
        /// </summary>
        public int SaveOrUpdate(AdvanceJoinTableEntity entity)
        {
            return Db.Saveable(entity).ExecuteCommand();
        }


        /// <summary>
        /// 获取拼台中的桌子的最大编号
        /// </summary>
        /// <returns></returns>
        public int GetJoiningMaxJoinno()
        {
            UserEntity it_User = LoginUserManager.Instance.UserEntity;

            // Only rows with joinstatus "1" (joining) are considered. Sorting joinno in descending
            // order makes First return the highest number, or null when there is no match.
            AdvanceJoinTableEntity entity = Db.Queryable<AdvanceJoinTableEntity>().Where(it => it.shopcode == it_User.shopcode && it.branchcode == it_User.branchcode
            && it.joinstatus == "1").OrderBy(t=>t.joinno,OrderByType.Desc).First();
           if (entity != null)
            {
                return entity.joinno;
            }
            // Returns 0 when no table in this shop and branch is currently joining.
            return 0;
        }

        /// <summary>
        ///修改工单状态
        /// </summary>
        /// <param name="joincode"></param>
        /// <param name="status">0:预订，1拼台中，2结算，3取消</param>
        /// <returns></returns>
        public int UpdateJoinTableStatus(String joincode, String status)
        {
            UserEntity it_User = LoginUserManager.Instance.UserEntity;
            // Writes only the joinstatus column on the rows that match joincode within the user's
            // shop and branch. Returns the affected row count, which is 0 when nothing matches.
            return Db.Updateable<AdvanceJoinTableEntity>().SetColumns(it => new Models.Restaurant.AdvanceJoinTableEntity { joinstatus = status }).Where(it => it.shopcode == it_User.shopcode && it.branchcode == it_User.branchcode && it.joincode == joincode).ExecuteCommand();
        }

     
    }
    
}
