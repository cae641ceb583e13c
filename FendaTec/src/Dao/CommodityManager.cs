/*
 * Looks up commodities of the stored user's shop and branch by code, mnemonic, keyword or SPU
 * code, and returns the matches serialized as a JSON array. Every lookup keeps only rows with
 * commoditystatus "0" and updownstatus "1". A null result becomes an empty list, so callers get
 * "[]" rather than "null" when nothing matches. The parameterless constructor neither creates a
 * table nor stores a user, so these lookups need the user-taking constructor.
 */
using Newtonsoft.Json;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Bean;
using FendaTec.Models;

namespace FendaTec.Dao
{
    /// <summary>
    /// 商品的dao
    /// </summary>
    public class CommodityManager : DbContext<CommodityEntity>
    {
        private UserEntity _UserEntity;

        public CommodityManager()
        {


        }
        public CommodityManager(UserEntity userEntity)
        {
            _UserEntity = userEntity;
        }

        /// <summary>
        /// 查找商品
        /// </summary>
        /// <param name="commoditycode"></param>
        /// <returns></returns>
        [Obsolete("过时")]
        public string GetCommodityByCommoditycodeJson(string commoditycode)
        {
            ResponseEntity responseEntity = new ResponseEntity();
            List<CommodityEntity> commodityEntities = null;
            try
            {
                // Exact match on commoditycode, so several rows come back only if that code
                // repeats within the branch.
                commodityEntities = Db.Queryable<CommodityEntity>()
                    .Where(i => i.shopcode == _UserEntity.shopcode && i.branchcode == _UserEntity.branchcode)
                        .Where(i => i.commoditystatus == "0" && i.updownstatus == "1")//- 删除标记 0：未删除，1：已删除
                    .Where(i => i.commoditycode == commoditycode)
                    .ToList();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            if (commodityEntities == null)
            {
                commodityEntities = new List<CommodityEntity>();
            }

            return JsonConvert.SerializeObject(commodityEntities);
        }

        /// <summary>
        /// 根据商品助记符查找商品
        /// </summary>
        /// <param name="mnemonic">助记符</param>
        /// <returns></returns>
        [Obsolete("过时")]
        public string GetCommodityByMnemonicJson(string mnemonic)
        {
            ResponseEntity responseEntity = new ResponseEntity();
            List<CommodityEntity> commodityEntities = null;
            try
            {
                // Mnemonic is matched as a substring, so short input can match many rows; all of
                // them are fetched and then cut to 100 below.
                commodityEntities = Db.Queryable<CommodityEntity>()
                    .Where(i => i.shopcode == _UserEntity.shopcode && i.branchcode == _UserEntity.branchcode)
                        .Where(i => i.commoditystatus == "0" && i.updownstatus == "1")//- 删除标记 0：未删除，1：已删除
                    .Where(i => i.mnemonic.Contains(mnemonic))
                    .ToList();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            if (commodityEntities == null)
            {
                commodityEntities = new List<CommodityEntity>();
            }
            // With 250 matches, GetRange keeps the first 100 in the order the database returned
            // them.
            if (commodityEntities.Count > 100)
            {
                commodityEntities = commodityEntities.GetRange(0, 100);
            }
            return JsonConvert.SerializeObject(commodityEntities);
        }

        /// <summary>
        /// 根据关键字查找商品
        /// </summary>
        [Obsolete("过时")]
        public string GetCommodityByKeywordJson(string keyword, int pageindex, int pagesize)
        {
            List<CommodityEntity> commodityEntities = null;
            try
            {
                // Receives the total match count from ToPageList; only the page itself is
                // serialized.
                int totalCount = 0;
                ShopConfigEntity favoriteconfig = Db.Queryable<ShopConfigEntity>().Where(it => it.id == int.Parse(_UserEntity.shopcode) + int.Parse(_UserEntity.branchcode)).First();

                // The left join lets a keyword hit a barcode as well as the name or mnemonic,
                // while commodities without barcodes still qualify; only level "2" commodities are
                // searched. Grouping by commodity id collapses a commodity with several barcodes
                // into one row. SqlSugar pages start at 1, so the zero-based pageindex is shifted:
                // pageindex 0 with pagesize 20 yields matches 1 to 20 in commoditycode order.
                commodityEntities = Db.Queryable<CommodityEntity, BarCodeEntity2>((c, bc) => new object[] {
                                                                                 JoinType.Left,c.commoditycode==bc.commoditycode&&bc.shopcode==_UserEntity.shopcode&&c.branchcode==_UserEntity.branchcode})
                        .Where((c, bc) => c.shopcode == _UserEntity.shopcode && c.branchcode == _UserEntity.branchcode && c.commoditystatus == "0" && c.commoditylevel == "2" && c.updownstatus == "1")
                        .Where((c, bc) => SqlFunc.Contains(c.commodityname, keyword) || SqlFunc.Contains(c.mnemonic, keyword) || SqlFunc.Contains(bc.barcode, keyword))
                        .OrderBy((c, bc) => c.commoditycode)
                        .GroupBy((c, bc) => c.id)
                        .ToPageList(pageindex + 1, pagesize, ref totalCount);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            if (commodityEntities == null)
            {
                commodityEntities = new List<CommodityEntity>();
            }
            return JsonConvert.SerializeObject(commodityEntities);
        }

        [Obsolete("过时")]
        public string GetSKUCommodityBySPUCodeJson(string code)
        {
            List<CommodityEntity> commodityEntities = null;
            try
            {
                // Returns every commodity in the branch that lists the given SPU code.
                commodityEntities = Db.Queryable<CommodityEntity>()
                    .Where(i => i.shopcode == _UserEntity.shopcode && i.branchcode == _UserEntity.branchcode)
                        .Where(i => i.commoditystatus == "0" && i.updownstatus == "1")//- 删除标记 0：未删除，1：已删除
                    .Where(i => i.spucode == code)
                    .ToList();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            if (commodityEntities == null)
            {
                commodityEntities = new List<CommodityEntity>();
            }
            return JsonConvert.SerializeObject(commodityEntities);
        }
    }
}
