/*
 * Downloads SPU records for the comma-separated UID list under the "spuuids" key through
 * EvderiaManager. It deserializes the JSON reply into SPUModelResponse and CommoditySpusModel,
 * then passes the returned SPUs with the requested UIDs to BulkCopy.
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
    /// SPU下载模块
    /// </summary>
    public class LoadingCommoditySPUByUIDS : ServiceSupplyLogic
    {
        /// <summary>
        /// Same flow as the SKU download but without incremental logging; any error, including a
        /// success other than "1", is logged and rethrown.
        /// </summary>
        [ServiceMethodExecuter]
        public void GetLoadingCommoditySPUByUIDS(Dictionary<string, string> spuuid)
        {
            try
            {


                // As in the SKU download, joining one string returns it as is, so p is the raw UID
                // list.
                string p = string.Join(",", spuuid["spuuids"]);
                var spus = this.GetInstance<EvderiaManager>().GetSpus(p);


                SPUModelResponse res = JsonConvert.DeserializeObject<SPUModelResponse>(spus.Result);

                // Because success is compared as text, only the exact string "1" passes; "true" or
                // "01" would raise an exception carrying errorMsg.
                if (!"1".Equals(res.success.ToString()))
                {
                    throw new Exception(res.errorMsg.ToString());
                }

                //新更新方式（改成删除spu，并插入spu）
                DBUtils.Instance.DbManager.BulkCopy(res.data.commodityspus, spuuid["spuuids"].Split(',').ToList());
            }
            catch (Exception err)
            {
                LogHelper.Error("GetLoadingCommoditySPUByUIDS Error:", err, "", false);
                throw;
            }
            return;



        }
    }


    /// <summary>
    /// SPU下载任务：请求返回
    /// </summary>
    public class SPUModelResponse
    {

        /// <summary>
        /// Json.NET binds these properties to the reply's keys without regard to case; data holds
        /// the SPU list under commodityspus.
        /// </summary>
        public CommoditySpusModel data { get; set; }
        public string success { get; set; }
        public string errorCode { get; set; }
        public string errorMsg { get; set; }

    }

    public class CommoditySpusModel
    {
        public List<SPUEntity> commodityspus { get; set; }
    }
}
