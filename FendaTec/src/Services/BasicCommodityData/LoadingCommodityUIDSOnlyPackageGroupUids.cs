/*
 * Fetches product SPU and SKU uid lists from a remote service and returns them as one result
 * object. A full request sends an empty last-request time, and an incremental request sends the
 * caller's time. The JSON response is checked at two levels: the HTTP call must succeed and the
 * payload's "success" must be "1". For operation types 2 and 3, the incremental SPU and SKU uid
 * arrays are parsed in parallel and checked against the counts the server declares.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FendaTec.Actions;
using Newtonsoft.Json;
using FendaTec;
using System.Web;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Services.BasicCommodityData
{
    public class LoadingCommodityUIDSOnlyPackageGroupUids
    {
        [ServiceMethodExecuter()]
        public IResultLoadingCommodityUIDS RequestLoadingCommodityUIDS(bool full, string lastRequestTime)
        {
            UserEntity loginUser = LoginUserManager.Instance.UserEntity;
            // When full is true the caller's time is discarded, so the service gets an empty
            // string.
            lastRequestTime = full == true ? "" : lastRequestTime;
            CommonHttpResponse zlbsrs = new EvderiaManager().GetuidsOnlyPackageGroup(lastRequestTime);
            if (!zlbsrs.IsSuccess)
            {
                throw new Exception(zlbsrs.ErrorMessge);
            }
            dynamic jsonObj = Newtonsoft.Json.JsonConvert.DeserializeObject(zlbsrs.Result);

            List<string> inCreaseSpuuids = new List<string>() ;
            List<string> inCreaseSkuuids = new List<string>();

            // Compared as a string, so a success value that serializes to anything other than "1"
            // is treated as failure.
            if (!"1".Equals(jsonObj["success"].ToString()))
            {
                throw new Exception(jsonObj["errorMsg"].ToString());
            }

            int operatetype = jsonObj["data"]["operatetype"];
            string allSpuuids = jsonObj["data"]["allspuuids"].ToString();
            string allSkuuids = jsonObj["data"]["allskuuids"].ToString();
            string requestTime = jsonObj["data"]["requesttime"];
            string fileurl = jsonObj["data"]["fileurl"];
            // The type falls back to "0" when the field is absent.
            string filetype = jsonObj["data"]?["filetype"] ?? "0";
            
            var spuuidsArray = new List<Dictionary<string, string>>();
            var skuuidsArray = new List<Dictionary<string, string>>();

            
            // For any other operation type the increment lists stay empty and no count check runs.
            if (operatetype == 2 ||operatetype == 3)
            {
                string spuuidNum = jsonObj["data"]["increasespuuids"]["uidnum"];
                // The SPU and SKU tasks each write only their own list, so they do not share
                // mutable state.
                var spTask = Task.Factory.StartNew(() =>
                {
                    spuuidsArray =
                        jsonObj["data"]["increasespuuids"]["uidsarray"]
                        .ToObject<List<Dictionary<string, string>>>();
                    // Each entry's "spuuids" is a comma-joined string; entries "a,b" and "c" add
                    // three uids.
                    spuuidsArray.ForEach(i => { inCreaseSpuuids.AddRange(i["spuuids"].Split(',')); });
                });

                string skuuidNum = jsonObj["data"]["increaseskuuids"]["uidnum"];
                var skTask = Task.Factory.StartNew(() =>
                {
                    skuuidsArray =
                        jsonObj["data"]["increaseskuuids"]["uidsarray"]
                        .ToObject<List<Dictionary<string, string>>>();
                    skuuidsArray.ForEach(i => { inCreaseSkuuids.AddRange(i["skuuids"].Split(',')); });

                });
                // Both tasks must finish before the counts are compared below.
                Task.WaitAll(spTask, skTask);
                // int.Parse throws if the declared count is not numeric.
                if (int.Parse(spuuidNum) != inCreaseSpuuids.Count ||
                    int.Parse(skuuidNum) != inCreaseSkuuids.Count)
                {
                    LogHelper.Error("增量商品uids与实际商品uids数量不匹配");
                    throw new Exception("增量商品uids与实际商品uids数量不匹配");
                }
            }
            
            return new
                ResultLoadingCommodityUIDS()
                {
                    allSpuuids = allSpuuids,
                    inCreaseSpuuids = inCreaseSpuuids,
                    allSkuuids = allSkuuids,
                    inCreaseSkuuids = inCreaseSkuuids,
                    requesttime = requestTime,
                    spuuidsArray = spuuidsArray,
                    skuuidsArray = skuuidsArray,
                    operatetype = operatetype,
                    fileurl = fileurl,
                    filetype = filetype
                };
        }
    }
}
