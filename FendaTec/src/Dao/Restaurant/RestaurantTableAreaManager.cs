/*
 * Maintains restaurant table areas for the logged-in user's shop and branch. The constructor
 * creates the table when it is absent. DelAllInfo and GetDataList read the current user from
 * LoginUserManager on each call, so they follow whoever is logged in at that moment. Inserts and
 * updates pass entities straight to SqlSugar.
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
    /// 餐饮桌台分区
    /// </summary>
    public class RestaurantTableAreaManager : DbContext<RestaurantTableAreaEntity>
    {
        public RestaurantTableAreaManager()
        {

            if (!(this.Db.DbMaintenance.IsAnyTable(typeof(RestaurantTableAreaEntity).Name, false)))
            {
                this.Db.CodeFirst.InitTables<RestaurantTableAreaEntity>();
            }
        }

        //清空明细数据
        public void DelAllInfo()
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;
            // Removes only the current shop and branch's areas and leaves other branches' rows in
            // place.
            Db.Deleteable<RestaurantTableAreaEntity>().Where(i => i.shopcode == user.shopcode && i.branchcode == user.branchcode).ExecuteCommand();
        }

        public List<RestaurantTableAreaEntity> GetDataList()
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;
            // Areas with higher ordernum values come first.
            return this.Db.Queryable<RestaurantTableAreaEntity>().Where(it => it.shopcode == user.shopcode && it.branchcode == user.branchcode).OrderBy(it => it.ordernum, OrderByType.Desc).ToList();
        }

        public int Add(RestaurantTableAreaEntity entity)
        {
            // Returns the number of inserted rows.
            return Db.Insertable<RestaurantTableAreaEntity>(entity).ExecuteCommand();
        }
        public int Add(List<RestaurantTableAreaEntity> list)
        {
            return Db.Insertable<RestaurantTableAreaEntity>(list).ExecuteCommand();
        }
        public int UpdateEntity(RestaurantTableAreaEntity entity)
        {
            // Updateable writes all columns of the row with the entity's primary key; a return of
            // 0 means no row had that key.
            return Db.Updateable<RestaurantTableAreaEntity>(entity).ExecuteCommand();
        }
        public int UpdateEntity(List<RestaurantTableAreaEntity> list)
        {
            return Db.Updateable<RestaurantTableAreaEntity>(list).ExecuteCommand();
        }

    }
}
