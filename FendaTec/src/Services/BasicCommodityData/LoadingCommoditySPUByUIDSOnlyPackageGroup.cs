/*
 * Requests SPU records for a comma-separated UID list from the remote service and bulk-copies them
 * into the local database together with the split UID list.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Actions;
using FendaTec.Dao;
using FendaTec.Manager;

namespace FendaTec.Services.BasicCommodityData
{
    /// <summary>
    /// 根据UID获取SPU信息
    /// </summary>
    public class LoadingCommoditySPUByUIDSOnlyPackageGroup : ServiceSupplyLogic
    {
        /// <summary>
        /// The argument must contain the key "spuuids".
        /// </summary>
        [ServiceMethodExecuter()]

        public void GetLoadingCommoditySPUByUIDS(Dictionary<string, string> spuuid)
        {
            string spuUIDSStr = string.Join(",", new string[] { spuuid["spuuids"] });
            SPUModelResponse retData = JsonConvert.DeserializeObject<SPUModelResponse>(GetInstance<EvderiaManager>().GetSpus(spuUIDSStr).Result);
            // A success value other than "1" throws with the service's error message.
            if ("1" != retData.success.ToString())
            {
                throw new Exception(retData.errorMsg.ToString());
            }
            if (retData != null && retData.data != null && retData.data.commodityspus != null)
            {
                // For example, "a,b" splits into ["a","b"].
                DBUtils.Instance.DbManager.BulkCopy(retData.data.commodityspus, spuuid["spuuids"].Split(',').ToList());
            }
        }
    }
}
