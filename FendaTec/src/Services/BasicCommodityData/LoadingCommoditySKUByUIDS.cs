/*
 * Downloads SKU records for a comma-separated list of UIDs and replaces them in the local
 * database. GetLoadingCommoditySKUByUIDS reads the list from the "skuuids" key and asks
 * EvderiaManager for the SKUs. It deserializes the JSON reply into SKUModelResponse and
 * CommoditySkusModel, checks the success flag, then hands the returned SKUs and the requested UIDs
 * to BulkCopy.
 */
using FendaTec.Actions;
using FendaTec.Dao;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Utils;

namespace FendaTec.Services.BasicCommodityData
{
    /// <summary>
    /// SKU下载模块
    /// </summary>
    public class LoadingCommoditySKUByUIDS :ServiceSupplyLogic 
    {
        /// <summary>
        /// Any failure, including a reply whose success is not "1", is logged and rethrown, so the
        /// load fails and is tried again.
        /// </summary>
        [ServiceMethodExecuter]
        public void GetLoadingCommoditySKUByUIDS(Dictionary<string, string> skuuid, int isall) 
        {

            try
            {
                // Joining a single string returns it unchanged, so p is the UID list exactly as
                // received, e.g. "a1,b2".
                string p = string.Join(",", skuuid["skuuids"]);
                var skus = this.GetInstance<EvderiaManager>().GetSkus(p);
                if (isall==0)
                {
                    LogHelper.Info("inCreaseSkuuids：" + p +" ; result: "+skus.Result+" ", "增量SKU数据变更", false);
                }

                SKUModelResponse res = JsonConvert.DeserializeObject<SKUModelResponse>(skus.Result);
               
                if (!"1".Equals(res.success.ToString()))
                {
                    throw new Exception(res.errorMsg.ToString());
                }

                // The requested UIDs go to BulkCopy, not UIDs taken from the reply, e.g. "a1,b2"
                // becomes ["a1","b2"] even if the reply holds only one SKU.
                List<string> newUids = skuuid["skuuids"].Split(',').ToList();

                //新更新方式（改成删除sku，并插入sku）
                DBUtils.Instance.DbManager.BulkCopy(res.data.commodityskus, newUids);
            }
            catch (Exception err)
            {
                LogHelper.Error("GetLoadingCommoditySKUByUIDS Error:", err, "", false);
                throw;
            }
         
        }
        public class SKUModelResponse
        {

            public CommoditySkusModel data { get; set; }
            public string success { get; set; }
            public string errorCode { get; set; }
            public string errorMsg { get; set; }

        }

        public class CommoditySkusModel
        {
            public List<SKUEntity> commodityskus { get; set; }
        }
    }
}
