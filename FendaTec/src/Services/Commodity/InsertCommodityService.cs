/*
 * Replaces stored commodities with those in the request: for each SPU, all SKUs stored under its
 * shop, branch and SPU code are deleted, the incoming SKUs are bulk-inserted, and the SPU itself
 * is saved or updated. Nothing is returned; any error is only logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Actions;
using FendaTec.Dao;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Services.Commodity
{
    [ServiceMapper(Mapper = "insertcommodity")]
    public class InsertCommodityService
    {
        [ServiceMethodExecuter]
        public void Action(dynamic value)
        {
            try
            {
                List<SPUEntity> spuList = value.ToObject<List<SPUEntity>>();
                foreach (SPUEntity spu in spuList){
                    List<string> skuuids = new List<string>();
                    spu.recskulist.ForEach(i => skuuids.Add(i.uid));

                    using (var db = SugarDao.Instance)
                    {
                        // Deleting first means SKUs missing from the incoming list disappear from
                        // the store.
                        var deleteSkus = db.Queryable<SKUEntity>().Where(m => m.shopcode == spu.shopcode && m.branchcode == spu.branchcode && m.spucode == spu.spucode).ToList();
                        foreach (var sku in deleteSkus) {
                            DBUtils.Instance.DbManager.Delete(sku);
                        }
                        // With an empty SKU list the SPU ends up with no stored SKUs.
                        if (skuuids.Any()) {
                            DBUtils.Instance.DbManager.BulkCopy(spu.recskulist, skuuids);
                        }
                        DBUtils.Instance.DbManager.SaveOrUpdate(spu);
                    }
                }
            }
            catch (Exception e)
            {
                // The try wraps the whole loop, so an error skips the remaining SPUs in the list.
                LogHelper.Error("InsertCommodity err",e);
            }
        }

    }
}
