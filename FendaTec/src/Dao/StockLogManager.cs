/*
 * Records and looks up stock log rows for the logged-in shop and branch. Both lookups sort by
 * createtime descending and return just the newest matching row, or null when none match: one
 * matches an exact spu and sku pair, the other matches any sku in a list. Inserts use Insertable,
 * so each call adds new rows and never updates existing ones.
 */
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Manager;
using FendaTec.Models;

namespace FendaTec.Dao
{
    public class StockLogManager : DbContext<StockLogEntity>
    {
        private StockLogEntity _StockDetailEntity;

        public StockLogManager()
        {
            // Creates the table from the entity mapping only when no table with the class name
            // exists yet.
            if (!Db.DbMaintenance.IsAnyTable(typeof(StockLogEntity).Name, false))
            {
                Db.CodeFirst.InitTables<StockLogEntity>();
            }
        }

        /// <summary>
        /// This constructor keeps the given entity and does not check for or create the table.
        /// </summary>
        public StockLogManager(StockLogEntity StockDetailEntity)
        {
            this._StockDetailEntity = StockDetailEntity;
        }

        /// <summary>
        /// 查询库存日志信息
        /// </summary>
        /// <param name="spucode"></param>
        /// <param name="skucode"></param>
        /// <returns></returns>
        public StockLogEntity GetStockLogEntity(string spucode, string skucode)
        {
            List<StockLogEntity> lsoStatus = Db.Queryable<StockLogEntity>().Where(it => it.shopcode == LoginUserManager.Instance.UserEntity.shopcode).Where(it => it.branchcode == LoginUserManager.Instance.UserEntity.branchcode).Where(it => it.spucode == spucode).Where(it => it.skucode == skucode).OrderBy(p => p.createtime, OrderByType.Desc)
            .ToList();
            if (lsoStatus != null && lsoStatus.Count > 0)
            {
                var info = lsoStatus?.FirstOrDefault() ?? new StockLogEntity();

                return info;
            }
            return null;
        }

        /// <summary>
        /// 查询库存日志信息
        /// </summary>
        /// <param name="skucodelist"></param>
        /// <returns></returns>
        public StockLogEntity GetStockLogEntityBySkuCode(List<string> skucodelist)
        {
            // Matches rows whose skucode is in the list. Rows for several skus are mixed together,
            // so the result is the newest log across all of them, not one per sku.
            List<StockLogEntity> lsoStatus = Db.Queryable<StockLogEntity>().Where(it => it.shopcode == LoginUserManager.Instance.UserEntity.shopcode).Where(it => it.branchcode == LoginUserManager.Instance.UserEntity.branchcode).Where(it => skucodelist.Contains(it.skucode)).OrderBy(p => p.createtime, OrderByType.Desc)
            .ToList();
            if (lsoStatus != null && lsoStatus.Count > 0)
            {
                var info = lsoStatus?.FirstOrDefault() ?? new StockLogEntity();

                return info;
            }
            return null;
        }

        /// <summary>
        /// 添加库存日志信息
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public int InsertStockLogEntity(StockLogEntity account)
        {
            return Db.Insertable(account).ExecuteCommand();
        }

        /// <summary>
        /// 添加库存日志信息
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public int InsertStockLogList(List<StockLogEntity> account)
        {
            // Inserts the whole list in one command and returns the total number of rows inserted.
            return Db.Insertable(account).ExecuteCommand();
        }
    }
}
