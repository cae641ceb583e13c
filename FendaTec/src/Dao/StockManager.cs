/*
 * Reads and changes stock rows, mostly scoped to the shop and branch of
 * LoginUserManager.Instance.UserEntity. Several list queries keep only rows whose stockstatus is
 * "1". UpdateStockStatusColumns sets a branch's rows to "2", which drops them from those queries,
 * while GetStockEntity and GetStockEntityAllBySkuCode still return them. Inserts add rows, updates
 * write whole entities by primary key, and DeleteStockEntity clears the current shop and branch.
 */
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Manager;
using FendaTec.Models;

namespace FendaTec.Dao
{
    public class StockManager : DbContext<StockEntity>
    {
        private StockEntity _StockEntity;

        public StockManager()
        {
            // Table creation happens only here; the other constructor skips it.
            if (!Db.DbMaintenance.IsAnyTable(typeof(StockEntity).Name, false))
            {
                Db.CodeFirst.InitTables<StockEntity>();
            }
        }

        public StockManager(StockEntity StockEntity)
        {
            this._StockEntity = StockEntity;
        }

        /// <summary>
        /// 查询库存商品信息
        /// </summary>
        /// <param name="skucode"></param>
        /// <returns></returns>
        public StockEntity GetStockEntity(string skucode)
        {
            // There is no stockstatus filter here, so a row set to "2" can still be returned. Rows
            // come back newest first and only the first is kept, or null is returned when none
            // match.
            List<StockEntity> lsoStatus = Db.Queryable<StockEntity>().Where(it => it.shopcode == LoginUserManager.Instance.UserEntity.shopcode).Where(it => it.branchcode == LoginUserManager.Instance.UserEntity.branchcode).Where(it => it.skucode == skucode).OrderBy(p => p.createtime, OrderByType.Desc)
            .ToList();
            if (lsoStatus != null && lsoStatus.Count > 0)
            {
                var info = lsoStatus?.FirstOrDefault() ?? new StockEntity();

                return info;
            }
            return null;
        }

        /// <summary>
        /// 查询库存商品信息
        /// </summary>
        /// <param name="skucodelist"></param>
        /// <returns></returns>
        public List<StockEntity> GetStockEntityBySkuCode(List<string> skucodelist)
        {
            // Returns every matching row, newest first, not just one per sku, so the list may hold
            // several rows for the same sku.
            return Db.Queryable<StockEntity>().Where(it => it.shopcode == LoginUserManager.Instance.UserEntity.shopcode).Where(it => it.branchcode == LoginUserManager.Instance.UserEntity.branchcode).Where(it => skucodelist.Contains(it.skucode)).Where(it => it.stockstatus == "1").OrderBy(p => p.createtime, OrderByType.Desc)
            .ToList() ?? new List<StockEntity>();
        }

        /// <summary>
        /// 查询库存商品信息
        /// </summary>
        /// <param name="skucodelist"></param>
        /// <returns></returns>
        public List<StockEntity> GetStockEntityAllBySkuCode(List<string> skucodelist)
        {
            // Same as GetStockEntityBySkuCode but without the stockstatus filter, so rows set to
            // "2" are included.
            return Db.Queryable<StockEntity>().Where(it => it.shopcode == LoginUserManager.Instance.UserEntity.shopcode).Where(it => it.branchcode == LoginUserManager.Instance.UserEntity.branchcode).Where(it => skucodelist.Contains(it.skucode)).OrderBy(p => p.createtime, OrderByType.Desc)
            .ToList() ?? new List<StockEntity>();
        }

        /// <summary>
        /// 查询库存商品信息
        /// </summary>
        /// <param name="branchcode"></param>
        /// <returns></returns>
        public List<StockEntity> GetStockEntityByBranchcode(string branchcode)
        {
            // Filters on the given branchcode only, not on the logged-in shop, so rows from every
            // shop with that branch code are returned.
            return Db.Queryable<StockEntity>().Where(it => it.branchcode == branchcode).Where(it => it.stockstatus == "1").OrderBy(p => p.createtime, OrderByType.Desc)
            .ToList() ?? new List<StockEntity>();
        }

        /// <summary>
        /// 查询库存商品信息
        /// </summary>
        /// <param name="skucodelist"></param>
        /// <returns></returns>
        public List<StockEntity> GetAllStockList(List<string> skucodelist)
        {
            // Uses the same filters as GetStockEntityBySkuCode but orders by id descending instead
            // of createtime.
            return Db.Queryable<StockEntity>().Where(it => it.stockstatus == "1").Where(it => it.shopcode == LoginUserManager.Instance.UserEntity.shopcode).Where(it => it.branchcode == LoginUserManager.Instance.UserEntity.branchcode).Where(it => skucodelist.Contains(it.skucode)).OrderBy(p => p.id, OrderByType.Desc)
            .ToList() ?? new List<StockEntity>();
        }

        /// <summary>
        /// 查询库存商品信息
        /// </summary>
        /// <returns></returns>
        public List<StockEntity> GetAllStockList()
        {
            // No ordering is requested, so rows come back in whatever order the database returns
            // them.
            return Db.Queryable<StockEntity>().Where(it => it.stockstatus == "1").Where(it => it.shopcode == LoginUserManager.Instance.UserEntity.shopcode).Where(it => it.branchcode == LoginUserManager.Instance.UserEntity.branchcode)
            .ToList() ?? new List<StockEntity>();
        }

        /// <summary>
        /// 添加库存商品信息
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public int AddStockEntity(StockEntity account)
        {
            return Db.Insertable(account).ExecuteCommand();
        }

        /// <summary>
        /// 添加库存商品信息
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public int InsertStockEntityList(List<StockEntity> account)
        {
            return Db.Insertable(account).ExecuteCommand();
        }

        /// <summary>
        /// 取消门店库存商品信息
        /// </summary>
        /// <param name="branchcode"></param>
        /// <returns></returns>
        public int UpdateStockStatusColumns(string branchcode)
        {
            // Applies to every row with this branchcode regardless of shop. For example, a branch
            // with three rows gets all three set to stockstatus "2", sellclearstorage "0" and the
            // current time, and the method returns 3.
            return Db.Updateable<StockEntity>()
                   .Where(b => b.branchcode == branchcode)
                   .SetColumns(b => new StockEntity()
                   {
                       stockstatus = "2",
                       sellclearstorage = "0",
                       updatetime = DateTime.Now
                   })
                   .ExecuteCommand();
        }

        /// <summary>
        /// 更新库存商品信息
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public int UpdateStockList(List<StockEntity> account)
        {
            // Each entity is updated by its primary key with all its columns, so every field must
            // hold the value to keep; the return value is the total number of affected rows.
            return Db.Updateable(account).ExecuteCommand();
        }

        /// <summary>
        /// 跟新库存商品信息
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public int UpdateStockEntity(StockEntity account)
        {
            return Db.Updateable(account).ExecuteCommand();
        }

        /// <summary>
        /// 删除库存商品信息
        /// </summary>
        /// <returns></returns>
        public int DeleteStockEntity()
        {
            // Deletes every row of the current shop and branch whatever its stockstatus, and
            // returns the number of rows removed.
            return Db.Deleteable<StockEntity>().Where(it => it.shopcode == LoginUserManager.Instance.UserEntity.shopcode && it.branchcode == LoginUserManager.Instance.UserEntity.branchcode).ExecuteCommand();
        }
    }
}
