/*
 * Maintains restaurant table categories for the logged-in user's shop and branch. The constructor
 * creates the table when it is absent. DelAllInfo and GetDataList take the shop and branch from
 * LoginUserManager at call time. Inserts and updates hand entities or lists straight to SqlSugar
 * and return affected row counts.
 */
using SqlSugar;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Models.Restaurant;

namespace FendaTec.Dao.Restaurant
{
    /// <summary>
    /// 餐饮桌台类型
    /// </summary>
    public class RestaurantTableCategoryManager : DbContext<RestaurantTableCategoryEntity>
    {
        public RestaurantTableCategoryManager()
        {

            if (!(this.Db.DbMaintenance.IsAnyTable(typeof(RestaurantTableCategoryEntity).Name, false)))
            {
                this.Db.CodeFirst.InitTables<RestaurantTableCategoryEntity>();
            }
        }

        //清空明细数据
        public void DelAllInfo()
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;
            // Only the current shop and branch's categories are deleted; other branches keep
            // theirs.
            Db.Deleteable<RestaurantTableCategoryEntity>().Where(i => i.shopcode == user.shopcode && i.branchcode == user.branchcode).ExecuteCommand();
        }

        //根据用户信息查询类型列表
        public List<RestaurantTableCategoryEntity> GetDataList()
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;
            // No ordering is applied, so rows come back in whatever order the database returns
            // them.
            return this.Db.Queryable<RestaurantTableCategoryEntity>().Where(it => it.shopcode == user.shopcode && it.branchcode == user.branchcode).ToList();
        }

        public int Add(RestaurantTableCategoryEntity entity)
        {
            // Returns the number of inserted rows.
            return Db.Insertable<RestaurantTableCategoryEntity>(entity).ExecuteCommand();
        }
        public int Add(List<RestaurantTableCategoryEntity> list)
        {
            return Db.Insertable<RestaurantTableCategoryEntity>(list).ExecuteCommand();
        }
        public int UpdateEntity(RestaurantTableCategoryEntity entity)
        {
            // Updates the row matching the entity's primary key with all its column values; 0
            // means no such row.
            return Db.Updateable<RestaurantTableCategoryEntity>(entity).ExecuteCommand();
        }
        public int UpdateEntity(List<RestaurantTableCategoryEntity> list)
        {
            return Db.Updateable<RestaurantTableCategoryEntity>(list).ExecuteCommand();
        }

    }
}
