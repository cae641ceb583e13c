/*
 * Stores and reads per-shop commodity info snapshots, each carrying a category tree kept as a JSON
 * string. Reads are scoped by the stored user's shop, and by branch for the list and the delete.
 * The shop code listing spans all rows. Only the parameterless constructor creates the table when
 * it is missing.
 */
using Newtonsoft.Json;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Models;

namespace FendaTec.Dao
{
    public class CommodityInfoVMManager : DbContext<CommodityInfoVM>
    {
        private UserEntity _UserEntity;

        public CommodityInfoVMManager()
        {
            if (!Db.DbMaintenance.IsAnyTable(typeof(CommodityInfoVM).Name, false))
            {
                Db.CodeFirst.InitTables<CommodityInfoVM>();
            }
        }

        public CommodityInfoVMManager(UserEntity userEntity)
        {
            _UserEntity = userEntity;
        }

        public CommodityInfoVM GetCommodityInfo()
        {
            try
            {
                // Takes the newest row by id for the user's shop. The mapper then attaches the
                // shop's pay types and suppliers, using empty lists instead of null, and parses
                // categorytrees into categoryTree.
                return Db.Queryable<CommodityInfoVM>()
                .Where(it => it.shopcode == _UserEntity.shopcode)
                .Mapper((i, cache) =>
                {
                    var paytypes = Db.Queryable<PayTypeEntity>().Where(it => it.shopcode == _UserEntity.shopcode).ToList();
                    var suppliers = Db.Queryable<SupplierEntity>().Where(it => it.shopcode == _UserEntity.shopcode).ToList();
                    i.paytypes = paytypes == null ? new List<PayTypeEntity>() : paytypes;
                    i.suppliers = suppliers == null ? new List<SupplierEntity>() : suppliers;
                    i.categoryTree = JsonConvert.DeserializeObject<List<CategoryEntity>>(i.categorytrees);//转类目树
                })
                .OrderBy(i => i.id, OrderByType.Desc)
                .First();
            }
            catch (Exception ex)
            {
                throw ex;
                
            }
        }

        /// <summary>
        /// 查询当前门店的信息
        /// </summary>
        public List<CommodityInfoVM> GetCommodityInfoList()
        {
            return Db.Queryable<CommodityInfoVM>()
                 .Where(it => it.shopcode == _UserEntity.shopcode && it.branchcode == _UserEntity.branchcode).ToList();
        }

        /// <summary>
        /// 获取保存的门店code
        /// </summary>
        public List<string> GetShopcodeList()
        {
            try
            {
                // Covers every stored row, not just the current user's shop, and returns each shop
                // code once.
                return Db.Queryable<CommodityInfoVM>().Distinct().Select(i => i.shopcode).ToList();
            }
            catch (Exception ex)
            {
                throw ex;

            }
        }

        /// <summary>
        /// 保存或修改
        /// </summary>
        public int SaveOrUpdate(CommodityInfoVM vm)
        {
            // Inserts or updates by primary key and returns the affected row count.
            return Db.Saveable(vm).ExecuteCommand();
        }

        public bool Insert(CommodityInfoVM vm)
        {
            return CurrentDb.Insert(vm);
        }

        public void DeleteCommodityInfoVM(string shopcode,string branchcode,long dt)
        {
            // Removes the branch's snapshots whose requesttime, read as a number, is at or before
            // dt. With dt 1000, rows stamped "999" and "1000" are removed and "1001" stays.
            Db.Deleteable<CommodityInfoVM>().Where(it => it.shopcode == shopcode && it.branchcode == branchcode && Convert.ToInt64(it.requesttime) <= dt).ExecuteCommand();
        }
    }
}
