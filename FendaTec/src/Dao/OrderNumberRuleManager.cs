/*
 * Keeps order number rules per shop, branch and user. The constructor creates the table if it is
 * missing, GetOrderNumberRuleEntity returns the most recently created rule for the logged-in user
 * or null, and InsertOrderNumberRuleEntity writes one rule.
 */
using SqlSugar;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Manager;
using FendaTec.Models;

namespace FendaTec.Dao
{
    public class OrderNumberRuleManager : DbContext<OrderNumberRuleEntity>
    {
        public OrderNumberRuleManager()
        {
            // The check uses the class name as the table name, and InitTables creates the table
            // from the entity mapping only when that table is absent.
            if (!Db.DbMaintenance.IsAnyTable(typeof(OrderNumberRuleEntity).Name, false))
            {
                Db.CodeFirst.InitTables<OrderNumberRuleEntity>();
            }
        }

        /// <summary>
        /// 查询订单号规则
        /// </summary>
        /// <returns></returns>
        public OrderNumberRuleEntity GetOrderNumberRuleEntity()
        {
            List<OrderNumberRuleEntity> lsoStatus = Db.Queryable<OrderNumberRuleEntity>().Where(it => it.shopcode == LoginUserManager.Instance.UserEntity.shopcode).Where(it => it.branchcode == LoginUserManager.Instance.UserEntity.branchcode).Where(it => it.userid == LoginUserManager.Instance.UserEntity.userid).OrderBy(p => p.createtime, OrderByType.Desc)
            .ToList();
            if (lsoStatus != null && lsoStatus.Count > 0)
            {
                var info = lsoStatus?.FirstOrDefault() ?? new OrderNumberRuleEntity();

                return info;
            }
            return null;
        }

        /// <summary>
        /// 添加订单号规则
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public int InsertOrderNumberRuleEntity(OrderNumberRuleEntity account)
        {
            // Saveable inserts a new row or updates the row with the same primary key, and returns
            // the number of affected rows.
            return Db.Saveable(account).ExecuteCommand();
        }
    }
}
