/*
 * Keeps refund reasons per shop and branch, with the list read and bulk delete scoped to the
 * logged-in user's shopcode and branchcode.
 */
using System.Collections.Generic;
using System.Linq;
using FendaTec.Manager;
using FendaTec.Models.Restaurant;

namespace FendaTec.Dao.Restaurant
{
    public class RefundReasonManager : DbContext<RefundReasonEntity>
    {
        public RefundReasonManager()
        {
            if (!Db.DbMaintenance.IsAnyTable("RefundReasonEntity", false))
            {
                Db.CodeFirst.InitTables<RefundReasonEntity>();
            }
        }
        /// <summary>
        /// Removes every reason of the current shop and branch without reporting a count.
        /// </summary>
        public void DelAllInfo()
        {
            var user = LoginUserManager.Instance.UserEntity;
            Db.Deleteable<RefundReasonEntity>().Where(i => i.shopcode == user.shopcode && i.branchcode == user.branchcode).ExecuteCommand();
        }
        public List<RefundReasonEntity> GetDataList()
        {
            var user = LoginUserManager.Instance.UserEntity;
            return Db.Queryable<RefundReasonEntity>().Where(it => it.shopcode == user.shopcode && it.branchcode == user.branchcode).ToList();
        }

        public int Add(RefundReasonEntity entity)
        {
            return Db.Insertable<RefundReasonEntity>(entity).ExecuteCommand();
        }

        public int Add(List<RefundReasonEntity> list)
        {
            return Db.Insertable<RefundReasonEntity>(list).ExecuteCommand();
        }

        /// <summary>
        /// Each reason is inserted when its primary key is new and updated otherwise; the result is
        /// the total affected rows.
        /// </summary>
        public int SaveOrUpdate(List<RefundReasonEntity> list)
        {
            return Db.Saveable<RefundReasonEntity>(list).ExecuteCommand();
        }
    }
}
