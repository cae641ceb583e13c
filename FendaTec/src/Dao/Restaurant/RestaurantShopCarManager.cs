/*
 * Reads and writes restaurant cart rows through SqlSugar. The constructor creates the table on
 * first use, and GetEntityData finds one cart for a shop and branch by either join code or table
 * number. The Saveable methods insert or update by primary key. The remaining calls move carts
 * between tables, or fetch and delete them by ticket code.
 */
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Models.Restaurant;
using FendaTec.Services.Restaurant.Request;

namespace FendaTec.Dao.Restaurant
{
    /// <summary>
    /// 购物车
    /// </summary>
    public class RestaurantShopCarManager : DbContext<RestaurantShopCarEntity>
    {
        public RestaurantShopCarManager()
        {
          
            // The table is created from the entity type only when no table of that name exists;
            // the false argument tells SqlSugar not to use its cached table list for the check.
            if (!(this.Db.DbMaintenance.IsAnyTable(typeof(RestaurantShopCarEntity).Name, false)))
            {
                this.Db.CodeFirst.InitTables<RestaurantShopCarEntity>();
            }
        }


        public RestaurantShopCarEntity GetEntityData(SaveShopCartRequest request)
        {
            // A non-empty join code replaces the table number as the key, and ticket and device
            // codes narrow the match only when given. For example, joincode "" with tableno "A1"
            // matches shop, branch and table A1. First returns null when nothing matches.
            return this.Db.Queryable<RestaurantShopCarEntity>().Where(it => it.shopcode ==  request.shopcode && it.branchcode == request.branchcode).
                WhereIF(!string.IsNullOrEmpty(request.joincode), it => it.joincode == request.joincode).
                WhereIF(string.IsNullOrEmpty(request.joincode), it => it.tableno == request.tableno).
                WhereIF(!string.IsNullOrEmpty(request.ticketcode), it => it.ticketcode == request.ticketcode).
                WhereIF(!string.IsNullOrEmpty(request.devicecode), it => it.devicecode == request.devicecode).First();
        }

        //保存购物车数据
        public  int SaveOrUpdate(RestaurantShopCarEntity entity)
        {
            // Saveable inserts the row when its primary key is not yet stored and updates it
            // otherwise; the affected row count is returned.
            return this.Db.Saveable<RestaurantShopCarEntity>(entity).ExecuteCommand();
        }


        public int SaveOrUpdate(List<RestaurantShopCarEntity> list)
        {
            return this.Db.Saveable<RestaurantShopCarEntity>(list).ExecuteCommand();
        }

        //换台加菜逻辑

        public int UpdateShopCarByTurnTable(UpdateRestaurantTurnTableRequest request)
        {
            // Moves every cart row of this ticket and device from the source table to the target
            // table and stamps local time; rows whose ticket or device code differ keep their
            // table.
            return Db.Updateable<RestaurantShopCarEntity>().SetColumns(it => new RestaurantShopCarEntity()
            {
                updatetime = DateTime.Now,
                tableno = request.totableno,
            }).Where(it =>it.shopcode == request.shopcode && it.branchcode == request.branchcode &&
            it.tableno == request.fromtableno && it.ticketcode == request.ticketcode && it.devicecode == request.deviceid).ExecuteCommand();
        }


        public List<RestaurantShopCarEntity> GetShopCarList(List<string> ticketCodeList)
        {
            // Matches ticket codes only, across all shops and branches, through an IN list.
            return this.Db.Queryable<RestaurantShopCarEntity>().Where(it => ticketCodeList.Contains(it.ticketcode)).ToList();
        }

        public int DeleteShopCar(string ticketcode)
        {
            // Rows are deleted by ticket code alone, whatever their shop or branch.
            return Db.Deleteable<RestaurantShopCarEntity>().Where(it => it.ticketcode == ticketcode).ExecuteCommand();
        }
    }
}
