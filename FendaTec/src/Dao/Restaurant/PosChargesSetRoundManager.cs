/*
 * Keeps PosChargesSetRoundEntity rows per shop and branch, each linked to a charge setting by
 * chargesCode. DelAllInfo clears every row of the current shop and branch, and GetDataList returns
 * those of one charge code, both scoped by the logged-in user at call time.
 */
using System.Collections.Generic;
using System.Linq;
using SqlSugar;
using FendaTec.Manager;
using FendaTec.Models.Restaurant;

namespace FendaTec.Dao.Restaurant
{
    public class PosChargesSetRoundManager : DbContext<PosChargesSetRoundEntity>
    {
        public PosChargesSetRoundManager()
        {
            if (!Db.DbMaintenance.IsAnyTable("PosChargesSetRoundEntity", false))
            {
                Db.CodeFirst.InitTables<PosChargesSetRoundEntity>();
            }
        }
        public void DelAllInfo()
        {
            var user = LoginUserManager.Instance.UserEntity;
            Db.Deleteable<PosChargesSetRoundEntity>().Where(i => i.shopcode == user.shopcode && i.branchcode == user.branchcode).ExecuteCommand();
        }

        /// <summary>
        /// Sorted by intervalTime descending, so rows with 30, 60 and 15 come back as 60, 30, 15.
        /// </summary>
        public List<PosChargesSetRoundEntity> GetDataList(string chargesCode)
        {
            var user = LoginUserManager.Instance.UserEntity;
            return Db.Queryable<PosChargesSetRoundEntity>().Where(it => it.shopcode == user.shopcode && it.branchcode == user.branchcode&&it.chargesCode==chargesCode).OrderBy(t=>t.intervalTime,OrderByType.Desc).ToList();
        }

        public int Add(PosChargesSetRoundEntity entity)
        {
            return Db.Insertable<PosChargesSetRoundEntity>(entity).ExecuteCommand();
        }

        /// <summary>
        /// Inserts the whole list in one call and returns the number of rows added.
        /// </summary>
        public int Add(List<PosChargesSetRoundEntity> list)
        {
            return Db.Insertable<PosChargesSetRoundEntity>(list).ExecuteCommand();
        }

        public int UpdateEntity(PosChargesSetRoundEntity entity)
        {
            return Db.Updateable<PosChargesSetRoundEntity>(entity).ExecuteCommand();
        }

        /// <summary>
        /// Updates each listed row by its primary key and returns the total affected rows.
        /// </summary>
        public int UpdateEntity(List<PosChargesSetRoundEntity> list)
        {
            return Db.Updateable<PosChargesSetRoundEntity>(list).ExecuteCommand();
        }
    }
}
