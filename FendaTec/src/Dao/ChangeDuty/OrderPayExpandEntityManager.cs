/*
 * Reads and inserts OrderPayExpandEntity rows through the inherited Db client and creates the
 * table the first time it is constructed if the table is missing. Reads return every row of a
 * handover code in the logged-in user's shop and branch.
 */
using System.Collections.Generic;
using SqlSugar;
using FendaTec.Core;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Models.ChangeDuty;

namespace FendaTec.Dao.ChangeDuty
{
    public class OrderPayExpandEntityManager : DbContext<OrderPayExpandEntity>
    {
        private OrderPayExpandEntity _OrderPayExpandEntity;

        public OrderPayExpandEntityManager()
        {
            if (!Db.DbMaintenance.IsAnyTable(typeof(OrderPayExpandEntity).Name, false))
                Db.CodeFirst.InitTables<OrderPayExpandEntity>();
        }

        public OrderPayExpandEntityManager(OrderPayExpandEntity OrderPayDetail)
        {
            _OrderPayExpandEntity = OrderPayDetail;
        }
        /// <summary>
        /// Shop and branch always come from the logged-in user and cannot be passed in. When
        /// nothing matches, the result is an empty list rather than null.
        /// </summary>
        public List<OrderPayExpandEntity> GetOrderPayExpandEntityList(string changedutycode)
        {
           
            var userModel = LoginUserManager.Instance.UserEntity;
            return Db.Queryable<OrderPayExpandEntity>()
                .Where(it => it.shopcode == userModel.shopcode && it.branchcode == userModel.branchcode && it.changedutycode == changedutycode).ToList();

        }

        public int InsertOrderPayExpandEntity(OrderPayExpandEntity account)
        {
            return Db.Insertable(account).ExecuteCommand();
        }

        /// <summary>
        /// Inserts all the given rows in one command and returns the affected-row count.
        /// </summary>
        public int InsertOrderPayExpandEntityList(List<OrderPayExpandEntity> account)
        {
            return Db.Insertable(account).ExecuteCommand();
        }
    }
}
