/*
 * Looks up, updates and saves SKU rows in the local SQLite store through SqlSugar, always scoped
 * to the shop and branch of the UserEntity passed to the constructor. Barcode lookups match either
 * the main barcode or one entry in the comma-separated extbarcodes column. The matched SKUs are
 * then grouped under their SPU records by spucode and attached as recskulist. Several lookups also
 * copy a sell-clear value from the stock list into each SKU. Instances that query or update must
 * be built with the UserEntity constructor, because every filter reads _UserEntity.
 */
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Dao
{
    /// <summary>SKU,SKU  </summary>
    public class SKUManager : DbContext<SKUEntity>
    {

        /// <summary>
        /// Supplies the shopcode and branchcode that every query and update filters on; only the
        /// UserEntity constructor sets it.
        /// </summary>
        private UserEntity _UserEntity;

        /// <summary>
        /// Creates the SKUEntity table on first use if it does not exist yet, but leaves
        /// _UserEntity unset, so this form only suits table setup.
        /// </summary>
        public SKUManager()
        {
            if (!Db.DbMaintenance.IsAnyTable(typeof(SKUEntity).Name, false))
            {
                Db.CodeFirst.InitTables<SKUEntity>();
            }
        }

        /// <summary>
        /// Sets the shop and branch scope for lookups, but does not check for or create the table.
        /// </summary>
        public SKUManager(UserEntity userEntity)
        {
            _UserEntity = userEntity;
        }

        /// <summary>SPUSKU</summary>
        /// <param name="transmaingoods">1:,0:</param>
        public SPUEntity GetCommodityByBarcode(string barcode, string transmaingoods = "0")
        {
            // The three patterns find the barcode as a whole entry in the comma list: for barcode
            // 690, extbarcodes "111,690,222" matches the middle pattern, "111,690" the end
            // pattern, "690,222" the start pattern and "690" the equality test.
            string containsStr = $",{barcode},";
            string endswithStr = $",{barcode}";
            string startswithStr = $"{barcode},";


            // Items of commodityclassify "3" are already excluded here, so the WhereIF below
            // repeats that condition when transmaingoods is not "1".
            List<SKUEntity> skuList = Db.Queryable<SKUEntity>().Where(k => k.shopcode == _UserEntity.shopcode && k.branchcode == _UserEntity.branchcode && k.commodityclassify != "3" && (k.barcode == barcode || k.extbarcodes.Contains(containsStr) ||
            SqlFunc.EndsWith(k.extbarcodes, endswithStr) ||
            SqlFunc.StartsWith(k.extbarcodes, startswithStr) ||
            k.extbarcodes == barcode)).WhereIF(transmaingoods != "1", k => k.commodityclassify != "3").ToList();
            if (skuList == null || skuList.Count == 0)
            {
                return null;
            }


            // A single SPU is returned only when every matched SKU shares one spucode; if the
            // barcode hits SKUs of two SPUs, the result is null.
            List<string> spucodes = skuList.Select(i => i.spucode).Distinct().ToList();
            if (spucodes.Count == 0)
            {
                LogHelper.Info($"getCommodityByBarcode err spucode 0", "");
                return null;
            }
            if (spucodes.Count == 1)
            {
                // The SPU record may be missing, in which case null is returned and the matched
                // SKUs are dropped.
                SPUEntity spuList = Db.Queryable<SPUEntity>().Where(k => k.shopcode == _UserEntity.shopcode && k.branchcode == _UserEntity.branchcode && k.spucode == spucodes[0]).First();
                if (spuList != null)
                    spuList.recskulist = skuList;

                return spuList;
            }
            LogHelper.Info($"getCommodityByBarcode err spucode more than one", "");
            return null;
        }

        /// <summary> skuSPUSKU( ) </summary>
        /// <param name="transmaingoods">1:,0:</param>
        public List<SPUEntity> QueryCommodityByBarcodePricing(string barcode, string transmaingoods = "0")
        {
            string containsStr = $",{barcode},";
            string endswithStr = $",{barcode}";
            string startswithStr = $"{barcode},";

            // Same barcode matching as GetCommodityByBarcode, limited to SKUs whose pricing is "1"
            // or "2"; class "3" is only excluded when transmaingoods is not "1".
            List<SKUEntity> skuList = Db.Queryable<SKUEntity>().Where(k => k.shopcode == _UserEntity.shopcode && k.branchcode == _UserEntity.branchcode && (k.pricing == "1" || k.pricing == "2") && (k.barcode == barcode || k.extbarcodes.Contains(containsStr) ||
            SqlFunc.EndsWith(k.extbarcodes, endswithStr) ||
            SqlFunc.StartsWith(k.extbarcodes, startswithStr) ||
            k.extbarcodes == barcode)).WhereIF(transmaingoods != "1", k => k.commodityclassify != "3").ToList();

            if (skuList == null || skuList.Count == 0)
            {
                return null;
            }

            List<string> spucodes = skuList.Select(i => i.spucode).Distinct().ToList();
            if (spucodes.Count <= 0)
            {
                LogHelper.Info($"getCommodityByBarcode err spucode 0", "");
                return null;
            }


            // Loads all matched SPUs in one query, using the distinct spucodes as an IN list.
            List<SPUEntity> spuList = Db.Queryable<SPUEntity>().Where(k => k.shopcode == _UserEntity.shopcode && k.branchcode == _UserEntity.branchcode && spucodes.Contains(k.spucode)).ToList();
            if (spuList == null)
            {
                LogHelper.Info($"getCommodityByBarcode err spu 0", "");
                return null;
            }
            foreach (SPUEntity item in spuList)
            {
                // Attaches to each SPU only the barcode-matched SKUs with its spucode; an SPU with
                // none keeps whatever recskulist it was loaded with.
                List<SKUEntity> templi = skuList.Where(p => p.spucode == item.spucode)?.ToList() ?? new List<SKUEntity>();
                if (templi.Count > 0)
                    item.recskulist = templi.Where(sku => sku.spucode == item.spucode && sku.shopcode == _UserEntity.shopcode && sku.branchcode == _UserEntity.branchcode).ToList();
            }
            // The whole stock list is loaded once and then searched per SKU, so the cost grows
            // with SKUs times stock rows.
            List<StockEntity> stockList = new StockManager().GetAllStockList();
            if (stockList != null && stockList.Count > 0)
            {
                foreach (SPUEntity spu in spuList)
                {
                    if (spu.recskulist != null && spu.recskulist.Count > 0)
                    {
                        foreach (SKUEntity sku in spu.recskulist)
                        {
                            StockEntity stock = stockList.Where(k => k.skucode == sku.skucode).FirstOrDefault();
                            // selloutnum is overwritten only when a stock row with a positive id
                            // exists for the skucode; otherwise the SKU keeps its stored value.
                            if (stock != null && stock.id > 0)
                            {
                                sku.selloutnum = stock.sellclearstorage;
                            }
                        }
                    }

                }
            }
            return spuList;
        }

        /// <summary> skuSPUSKUStock</summary>
        /// <param name="transmaingoods">1:,0:</param>
        public List<SPUEntity> QueryCommodityByBarcode(string barcode, string transmaingoods = "0")
        {
            string containsStr = $",{barcode},";
            string endswithStr = $",{barcode}";
            string startswithStr = $"{barcode},";

            // Unlike the pricing variant, there is no pricing filter here, and with transmaingoods
            // "1" the items of class "3" are included too.
            List<SKUEntity> skuList = Db.Queryable<SKUEntity>().Where(k => k.shopcode == _UserEntity.shopcode && k.branchcode == _UserEntity.branchcode && (k.barcode == barcode || k.extbarcodes.Contains(containsStr) ||
            SqlFunc.EndsWith(k.extbarcodes, endswithStr) ||
            SqlFunc.StartsWith(k.extbarcodes, startswithStr) ||
            k.extbarcodes == barcode)).WhereIF(transmaingoods != "1", k => k.commodityclassify != "3").ToList();

            if (skuList == null || skuList.Count == 0)
            {
                return null;
            }

            List<string> spucodes = skuList.Select(i => i.spucode).Distinct().ToList();
            if (spucodes.Count <= 0)
            {
                LogHelper.Info($"getCommodityByBarcode err spucode 0", "");
                return null;
            }


            // The SPU lookup, SKU grouping and stock copy below follow the same steps as
            // QueryCommodityByBarcodePricing.
            List<SPUEntity> spuList = Db.Queryable<SPUEntity>().Where(k => k.shopcode == _UserEntity.shopcode && k.branchcode == _UserEntity.branchcode && spucodes.Contains(k.spucode)).ToList();
            if (spuList == null)
            {
                LogHelper.Info($"getCommodityByBarcode err spu 0", "");
                return null;
            }
            foreach (SPUEntity item in spuList)
            {
                List<SKUEntity> templi = skuList.Where(p => p.spucode == item.spucode)?.ToList() ?? new List<SKUEntity>();
                if (templi.Count > 0)
                    item.recskulist = templi.Where(sku => sku.spucode == item.spucode && sku.shopcode == _UserEntity.shopcode && sku.branchcode == _UserEntity.branchcode).ToList();
            }
            List<StockEntity> stockList = new StockManager().GetAllStockList();
            if (stockList != null && stockList.Count > 0)
            {
                foreach (SPUEntity spu in spuList)
                {
                    if (spu.recskulist != null && spu.recskulist.Count > 0)
                    {
                        foreach (SKUEntity sku in spu.recskulist)
                        {
                            StockEntity stock = stockList.Where(k => k.skucode == sku.skucode).FirstOrDefault();
                            if (stock != null && stock.id > 0)
                            {
                                sku.selloutnum = stock.sellclearstorage;
                            }
                        }
                    }

                }
            }
            return spuList;
        }

        /// <summary> SKU </summary>
        /// <param name="transmaingoods">1:,0:</param>
        public List<SPUEntity> QueryCommodityInfoByBarcode(string barcode, string transmaingoods = "0")
        {
            string containsStr = $",{barcode},";
            string endswithStr = $",{barcode}";
            string startswithStr = $"{barcode},";

            // Matches only the main barcode column; the extbarcodes patterns above are not used in
            // this query.
            List<SKUEntity> skuList = Db.Queryable<SKUEntity>().Where(k => k.shopcode == _UserEntity.shopcode && k.branchcode == _UserEntity.branchcode && (k.barcode == barcode))
                .WhereIF(transmaingoods != "1", k => k.commodityclassify != "3" || k.combineexptype == "2").ToList();
            if (skuList == null || skuList.Count == 0)
            {
                return null;
            }

            List<string> spucodes = skuList.Select(i => i.spucode).Distinct().ToList();
            if (spucodes.Count <= 0)
            {
                LogHelper.Info($"getCommodityByBarcode err spucode 0", "");
                return null;
            }


            List<SPUEntity> spuList = Db.Queryable<SPUEntity>().Where(k => k.shopcode == _UserEntity.shopcode && k.branchcode == _UserEntity.branchcode && spucodes.Contains(k.spucode)).ToList();
            if (spuList == null)
            {
                LogHelper.Info($"getCommodityByBarcode err spu 0", "");
                return null;
            }
            foreach (SPUEntity item in spuList)
            {
                List<SKUEntity> templi = skuList.Where(p => p.spucode == item.spucode)?.ToList() ?? new List<SKUEntity>();
                if (templi.Count > 0)
                    item.recskulist = templi.Where(sku => sku.spucode == item.spucode && sku.shopcode == _UserEntity.shopcode && sku.branchcode == _UserEntity.branchcode).ToList();
            }
            List<StockEntity> stockList = new StockManager().GetAllStockList();
            if (stockList != null && stockList.Count > 0)
            {
                foreach (SPUEntity spu in spuList)
                {
                    if (spu.recskulist != null && spu.recskulist.Count > 0)
                    {
                        foreach (SKUEntity sku in spu.recskulist)
                        {
                            StockEntity stock = stockList.Where(k => k.skucode == sku.skucode).FirstOrDefault();
                            if (stock != null && stock.id > 0)
                            {
                                sku.selloutnum = stock.sellclearstorage;
                            }
                        }
                    }

                }
            }
            return spuList;
        }

        /// <summary>skucodeSPUSKU</summary>
        public SPUEntity QueryCommodityBySku(string skucode)
        {
            // Limits the lookup to SKUs whose pricing is "1" or "2" and whose class is not "3", so
            // a skucode outside these rules yields null.
            List<SKUEntity> skuList = Db.Queryable<SKUEntity>().Where(k => k.shopcode == _UserEntity.shopcode && k.branchcode == _UserEntity.branchcode && (k.pricing == "1" || k.pricing == "2") && k.commodityclassify != "3" && k.skucode == skucode
            ).ToList();
            if (skuList == null || skuList.Count == 0)
            {
                return null;
            }

            List<string> spucodes = skuList.Select(i => i.spucode).Distinct().ToList();
            if (spucodes.Count <= 0)
            {
                LogHelper.Info($"getCommodityByBarcode err spucode 0", "");
                return null;
            }


            List<SPUEntity> spuList = Db.Queryable<SPUEntity>().Where(k => k.shopcode == _UserEntity.shopcode && k.branchcode == _UserEntity.branchcode && spucodes.Contains(k.spucode)).ToList();
            if (spuList == null)
            {
                LogHelper.Info($"getCommodityByBarcode err spu 0", "");
                return null;
            }
            // Only the first SPU found is returned, with the matched SKUs of that spucode attached
            // and no stock values copied.
            SPUEntity spuModel = spuList.FirstOrDefault();
            if (spuModel == null)
                return null;

            List<SKUEntity> templi = skuList.Where(p => p.spucode == spuModel.spucode)?.ToList() ?? new List<SKUEntity>();

            spuModel.recskulist = templi;

            return spuModel;
        }

        /// <summary> skuSPUSKUStock</summary>
        public List<SPUEntity> QueryCommodityByBarcode2(string barcode)
        {
            string containsStr = $",{barcode},";
            string endswithStr = $",{barcode}";
            string startswithStr = $"{barcode},";

            // Left-joins SPUs to SKUs on spucode and SPU shopcode, then filters on the SKU side
            // with the same barcode rules as GetCommodityByBarcode; the join yields a row per
            // matching SPU-SKU pair.
            List<SPUEntity> rest = Db.Queryable<SPUEntity, SKUEntity>((p, k) => new object[] {
                JoinType.Left,p.spucode == k.spucode&&p.shopcode == _UserEntity.shopcode
            }).Where((p, k) => k.shopcode == _UserEntity.shopcode && k.branchcode == _UserEntity.branchcode && k.commodityclassify != "3" && (k.barcode == barcode || k.extbarcodes.Contains(containsStr) ||
            SqlFunc.EndsWith(k.extbarcodes, endswithStr) ||
            SqlFunc.StartsWith(k.extbarcodes, startswithStr) ||
            k.extbarcodes == barcode))
            .Mapper((i, cache) =>
            {
                // Runs one more query for each returned SPU row and attaches every SKU of that SPU
                // in the shop and branch, not just the barcode matches.
                i.recskulist = Db.Queryable<SKUEntity>().Where(sku => sku.spucode == i.spucode && sku.shopcode == _UserEntity.shopcode && sku.branchcode == _UserEntity.branchcode).ToList();
            }
            ).ToList();
            List<StockEntity> stockList = new StockManager().GetAllStockList();
            if (stockList != null && stockList.Count > 0)
            {
                foreach (SPUEntity spu in rest)
                {
                    if (spu.recskulist != null && spu.recskulist.Count > 0)
                    {
                        foreach (SKUEntity sku in spu.recskulist)
                        {
                            StockEntity stock = stockList.Where(k => k.skucode == sku.skucode).FirstOrDefault();
                            if (stock != null && stock.id > 0)
                            {
                                sku.selloutnum = stock.sellclearstorage;
                            }
                        }
                    }

                }
            }
            return rest;
        }

        /// <summary>SKU</summary>
        public string GetCommodityBySkucodes(string json)
        {
            // The input is a comma-separated skucode string, not JSON: "A,B" becomes ["A","B"],
            // and the matching SKUs are returned serialized as a JSON array.
            List<string> skucodeList = json.Split(',').ToList();
            string list = Newtonsoft.Json.JsonConvert.SerializeObject(Db.Queryable<SKUEntity>().Where(i => i.shopcode == _UserEntity.shopcode && i.branchcode == _UserEntity.branchcode).In(i => i.skucode, skucodeList).ToList());
            return list;
        }



        /// <summary>skucodeSkuEntity</summary>
        public SKUEntity GetskuEntity(string skucode)
        {
            // Filters on shopcode and skucode only, so a SKU from another branch of the same shop
            // can be returned.
            SKUEntity temp = Db.Queryable<SKUEntity>().Where(k => k.shopcode == _UserEntity.shopcode && k.skucode == skucode).First();
            return temp;
        }


        /// <summary>
        /// Updates every SKU of the given spucode in the shop and branch and returns the affected
        /// row count.
        /// </summary>
        public int UpdateColumnsBySpuCode(Dictionary<string, string> columns, string spucode)
        {
            // A "memberprice" key writes the same value into all six member price levels, and a
            // "saleprice" key sets saleprice; keys not present leave those columns alone.
            return Db.Updateable<SKUEntity>()
                .SetColumnsIF(columns.ContainsKey("memberprice"), i => new SKUEntity() { memberpricelv1 = columns["memberprice"], memberpricelv2 = columns["memberprice"], memberpricelv3 = columns["memberprice"], memberpricelv4 = columns["memberprice"], memberpricelv5 = columns["memberprice"], memberpricelv6 = columns["memberprice"] })
                .SetColumnsIF(columns.ContainsKey("saleprice"), t => new SKUEntity() { saleprice = columns["saleprice"] })
                .Where(i => i.shopcode == this._UserEntity.shopcode && i.branchcode == this._UserEntity.branchcode && i.spucode == spucode)
                .ExecuteCommand();
        }

        /// <summary>SKU</summary>
        public bool UpdateOneSKU(SKUEntity sku)
        {
            // Delegates to the CurrentDb of the base context and returns its success flag.
            bool temp = this.CurrentDb.Update(sku);
            return temp;
        }


        /// <summary>SKUSQLite</summary>
        public int SaveOrUpdateSKU(List<SKUEntity> list)
        {
            // Saveable inserts the rows whose primary key is not stored yet and updates the rest,
            // returning the affected row count.
            return Db.Saveable<SKUEntity>(list).ExecuteCommand();
        }

        /// <summary>SKUSQLite</summary>
        public int SaveOrUpdateSKU(SKUEntity sku)
        {
            return Db.Saveable<SKUEntity>(sku).ExecuteCommand();
        }

        public void DeleteAndInsertByUids(List<SKUEntity> lst, List<string> uids)
        {
            // Deleting by uid first keeps the re-inserted rows from sitting next to old copies;
            // the two commands run separately, so if the insert fails the deleted rows stay gone.
            Db.Deleteable<SKUEntity>().Where(t => uids.Contains(t.uid)).ExecuteCommand();
            Db.Insertable<SKUEntity>(lst).ExecuteCommand();
        }


        /// <summary>skucodesSKU</summary>
        public List<SKUEntity> GetCommodityBySkucodes(List<string> skucodes)
        {
            // Returns only SKUs whose pricing is "1" or "2"; codes that match nothing are simply
            // missing from the list.
            List<SKUEntity> skuList = Db.Queryable<SKUEntity>()
                .Where(i => i.shopcode == _UserEntity.shopcode && i.branchcode == _UserEntity.branchcode && (i.pricing == "1" || i.pricing == "2"))
                .In(i => i.skucode, skucodes).ToList();
            return skuList;
        }

        /// <summary>SKU</summary>
        public List<SKUEntity> GetSkuList()
        {
            // Keeps SKUs with commoditystatus "0" and updownstatus "1" in the current shop and
            // branch.
            List<SKUEntity> skuList = Db.Queryable<SKUEntity>()
                .Where(i => i.shopcode == _UserEntity.shopcode && i.branchcode == _UserEntity.branchcode && i.commoditystatus == "0" && i.updownstatus == "1")
                .ToList();
            return skuList;
        }

        /// <summary>SKU</summary>
        public List<SKUEntity> GetSkuListBySkucodes(List<string> skucodes)
        {
            // Same as the list overload of GetCommodityBySkucodes but without the pricing filter.
            List<SKUEntity> skuList = Db.Queryable<SKUEntity>()
                .Where(i => i.shopcode == _UserEntity.shopcode && i.branchcode == _UserEntity.branchcode)
                .In(i => i.skucode, skucodes).ToList();
            return skuList;
        }

        /// <summary>spucode</summary>
        public void CreateSKUEntityIndex()
        {
            // Checks sqlite_master for an existing index of this name and drops it, so the CREATE
            // below does not fail on a name that already exists.
            System.Data.DataTable dt = Db.Ado.GetDataTable("SELECT * FROM sqlite_master WHERE name = 'idx_spucode'");
            if (dt != null && dt.Rows.Count > 0)
            {
                Db.Ado.ExecuteCommand("DROP INDEX idx_spucode;");
            }
            Db.Ado.ExecuteCommand($"CREATE INDEX idx_spucode ON SKUEntity ('spucode' ASC );");
        }

        /// <summary>barcode</summary>
        public void CreateSKUEntityBarcodeIndex()
        {
            // Drops any existing idx_barcode before recreating it, for the same reason as the
            // spucode index.
            System.Data.DataTable dt = Db.Ado.GetDataTable("SELECT * FROM sqlite_master WHERE name = 'idx_barcode'");
            if (dt != null && dt.Rows.Count > 0)
            {
                Db.Ado.ExecuteCommand("DROP INDEX idx_barcode;");
            }
            Db.Ado.ExecuteCommand($"CREATE INDEX idx_barcode ON SKUEntity ('barcode' ASC );");
        }
    }
}
