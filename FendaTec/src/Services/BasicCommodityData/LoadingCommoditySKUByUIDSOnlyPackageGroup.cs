/*
 * Requests SKU records for a comma-separated UID list from the remote service and bulk-copies them
 * into the local database together with the split UID list.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Actions;
using FendaTec.Common;
using FendaTec.Dao;
using FendaTec.Manager;

namespace FendaTec.Services.BasicCommodityData
{
    public class LoadingCommoditySKUByUIDSOnlyPackageGroup : ServiceSupplyLogic
    {
        /// <summary>
        /// The argument must contain the key "skuuids".
        /// </summary>
        [ServiceMethodExecuter()]

        public void GetLoadingCommoditySKUByUIDS(Dictionary<string, string> skuuid)
        {
            // Joining a one-element array returns the value as is, e.g. "a,b" stays "a,b".
            string skuUIDSStr = string.Join(",", new string[] { skuuid["skuuids"] });
            LoadingCommoditySKUByUIDS.SKUModelResponse retData = JsonConvert.DeserializeObject<LoadingCommoditySKUByUIDS.SKUModelResponse>(GetInstance<EvderiaManager>().GetSkus(skuUIDSStr).Result);
            // retData is dereferenced here before the null check below.
            if ("1" != retData.success.ToString())
            {
                throw new Exception(retData.errorMsg.ToString());
            }
            if (retData != null && retData.data != null && retData.data.commodityskus != null)
            {
                // For example, "a,b" becomes ["a","b"].
                DBUtils.Instance.DbManager.BulkCopy(retData.data.commodityskus, skuuid["skuuids"].Split(',').ToList());
            }
        }
    }
}
