/*
 * Reads and writes stock detail rows through the SqlSugar client inherited from DbContext. A
 * stockstatus of "1" marks a row as active for the active-only queries, and UpdateStockListColumns
 * sets it to "2". The parameterless constructor creates the table when it is absent; the
 * constructor that takes an entity only stores it. Lookups by skucode return the newest row by
 * createtime, or a new empty entity when nothing matches, so callers never get null and must check
 * fields instead. List queries return an empty list rather than null.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using SqlSugar;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Dao
{
    public class StockDetailManager : DbContext<StockDetailEntity>
    {
        private StockDetailEntity _StockListEntity;
        public StockDetailManager()
        {
            if (!Db.DbMaintenance.IsAnyTable(typeof(StockDetailEntity).Name))
            {
                Db.CodeFirst.InitTables<StockDetailEntity>();
            }
        }

        public StockDetailManager(StockDetailEntity StockListEntity)
        {
            this._StockListEntity = StockListEntity;
        }

        /// <summary>
        /// 获取最新的一条有效库存明细记录
        /// </summary>
        /// <returns></returns>
        public StockDetailEntity GetStockListEntityBySkucode(string skucode)
        {
            // Because only active rows count, a SKU whose rows all have status "2" yields an empty
            // entity here, while GetStockEntityBySkucode still returns its newest row.
            var StockListEntityList = this.Db.Queryable<StockDetailEntity>()
                .Where(it => it.skucode == skucode)
                .Where(it => it.stockstatus == "1")
                .OrderBy(p => p.createtime, OrderByType.Desc)?.ToList();
            if(StockListEntityList != null && StockListEntityList.Count > 0)
            {
                var StockListItem = StockListEntityList?.FirstOrDefault();

                if (StockListItem == null)
                {
                    StockListItem = new StockDetailEntity();
                }
                return StockListItem;
            }
            return new StockDetailEntity();
        }

        /// <summary>
        /// 获取最新的一条库存明细记录
        /// </summary>
        /// <returns></returns>
        public StockDetailEntity GetStockEntityBySkucode(string skucode)
        {
            var StockListEntityList = this.Db.Queryable<StockDetailEntity>()
                .Where(it => it.skucode == skucode)
                .OrderBy(p => p.createtime, OrderByType.Desc)?.ToList();
            if (StockListEntityList != null && StockListEntityList.Count > 0)
            {
                var StockListItem = StockListEntityList?.FirstOrDefault();

                if (StockListItem == null)
                {
                    StockListItem = new StockDetailEntity();
                }
                return StockListItem;
            }
            return new StockDetailEntity();
        }


        /// <summary>
        /// 获取门店有效库存明细列表
        /// </summary>
        /// <returns></returns>
        public List<StockDetailEntity> GetStockListEntity(string shopcode,string branchcode)
        {
            // Sorted oldest first, unlike the parameterless overload, which uses the logged-in
            // user's shop and branch and sorts newest first.
            return this.Db.Queryable<StockDetailEntity>()
               .Where(it => it.shopcode == shopcode)
                .Where(it => it.branchcode == branchcode)
                .Where(it => it.stockstatus == "1")
               .OrderBy(p => p.createtime, OrderByType.Asc)
               ?.ToList()??new List<StockDetailEntity>();
        }

        /// <summary>
        /// 获取当前门店有效库存明细列表
        /// </summary>
        /// <returns></returns>
        public List<StockDetailEntity> GetStockListEntity()
        {
            return this.Db.Queryable<StockDetailEntity>()
                .Where(it => it.shopcode == LoginUserManager.Instance.UserEntity.shopcode)
                .Where(it => it.branchcode == LoginUserManager.Instance.UserEntity.branchcode)
                .Where(it => it.stockstatus == "1")
               .OrderBy(p => p.createtime, OrderByType.Desc)
               ?.ToList()?? new List<StockDetailEntity>();
        }

        public List<StockDetailEntity> GetStockListInfo(List<string> skucodelist)
        {
            // SqlSugar turns Contains on the list into an IN condition on skucode. Rows of every
            // status, shop and branch are returned.
            return this.Db.Queryable<StockDetailEntity>()
                .Where(it => skucodelist.Contains(it.skucode))
               .OrderBy(p => p.createtime, OrderByType.Desc)
               ?.ToList() ?? new List<StockDetailEntity>();
        }

        /// <summary>
        /// 插入库存明细记录
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public int AddStockDetailEntity(StockDetailEntity account)
        {
            return this.Db.Insertable(account).ExecuteCommand();
        }

        /// <summary>
        /// 批量插入库存明细记录
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public int InsertStockListEntityList(List<StockDetailEntity> account)
        {
            // Inserts the whole list in one Insertable call and returns the total affected-row
            // count.
            return this.Db.Insertable(account).ExecuteCommand();
        }


        public int UpdateStockListColumns(string skucode)
        {
            // Marks every row of the SKU, in any shop, as status "2", sets sellclearstorage to "0"
            // and stamps updatetime with local time. It writes only these three columns.
            return this.Db.Updateable<StockDetailEntity>()
                .Where(b => b.skucode == skucode)
                .SetColumns(b => new StockDetailEntity()
                {
                    stockstatus = "2",
                    sellclearstorage = "0",
                    updatetime = DateTime.Now
                }).ExecuteCommand();
        }

        public int UpdateStockListEntity(List<StockDetailEntity> account)
        {
            // Updateable on entities matches rows by the primary key declared on StockDetailEntity
            // and writes all of their columns.
            return this.Db.Updateable(account).ExecuteCommand();
        }

        public int UpdateStockDetailEntity(StockDetailEntity account)
        {
            return this.Db.Updateable(account).ExecuteCommand();
        }
        /// <summary>
        /// 删除当前门店库存明细记录
        /// </summary>
        /// <returns></returns>
        public int DeleteStockDetailEntity()
        {
            // Deletes all rows of the logged-in user's shop and branch, whatever their status.
            return this.Db.Deleteable<StockDetailEntity>()
                .Where(it => it.shopcode == LoginUserManager.Instance.UserEntity.shopcode
                 && it.branchcode == LoginUserManager.Instance.UserEntity.branchcode)
                .ExecuteCommand();
        }

    }
}
