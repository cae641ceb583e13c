/*
 * Fetches the store's full and incremental SPU and SKU uid lists from the server and keeps them on
 * _LoginUserManager for later use. Action builds the request from the logged-in user in
 * _LoginUserManager.UserEntityOld and uses the stored requesttime of this shop and branch as the
 * incremental cursor. It then sends the request through RequestData and parses the JSON reply
 * dynamically. The incremental lists are rebuilt from comma-separated chunks and checked against
 * the server's counts before anything is stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using FendaTec.Dao;
using FendaTec.ModelsOld;
using FendaTec.Utils;
using Newtonsoft.Json;
using System.Data;
using System.Web;
using FendaTec.Manager;
using Aliyun.OSS;
using System.Net.NetworkInformation;
using SqlSugar;

namespace FendaTec.Core.LoadDataImplements
{
    class LoadingCommodityUIDSOld : ILoadDataFactory
    {
        public override void Action(object state)
        {
            // A null state falls back to the default endpoint, formatted into EnvUrlHead.
            if (state == null)
            {
                //默认加载商品
                state = string.Format(EnvironmentCache.Instance.EnvUrlHead,"newestData/getLoadingCommodityUIDS");
            }
            MemoryCache.Instance.BuildVMOld();
            UserEntity newestData = _LoginUserManager.UserEntityOld;
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("access_code", newestData.access_code);
            dic.Add("branchcode", newestData.branchcode);
            dic.Add("breaksize", "1000");
            //拿到本店铺最后一条记录
            using (SqlSugarClient sugarDao = SugarDao.Instance)
            {
                string requesttime = "";
                string shopcode = newestData.shopcode;
                string branchcode = newestData.branchcode;
                List<CommodityInfoVM> commodityInfos = sugarDao.Queryable<CommodityInfoVM>().Where(it => it.shopcode == shopcode && it.branchcode == branchcode).ToList();
                if (commodityInfos!= null && commodityInfos.Count > 0)
                {
                    // The requesttime of the last row returned becomes the incremental cursor;
                    // with no rows it stays an empty string.
                    CommodityInfoVM commodityInfo = commodityInfos[commodityInfos.Count - 1];
                    if (commodityInfo != null)
                    {
                        requesttime = commodityInfo.requesttime;
                    }
                }
                // An isall value of 1 sends an empty lastrequesttime, which asks for the full set
                // regardless of the stored rows.
                if (_LoginUserManager.isall == 1)
                {
                    //表示需要请求全量时间都为空
                    dic.Add("lastrequesttime", "");
                }
                else
                {
                    dic.Add("lastrequesttime", requesttime);
                }

            }
            string str = RequestData(state as string, dic);
            //有无增量uids集合
            List<string> inCreaseSpuuids = new List<string>();
            List<string> inCreaseSkuuids = new List<string>();
            dynamic obj = JsonConvert.DeserializeObject(str);
            if ("1".Equals(obj.success.ToString()))
            {
                string allSpuuids = obj.data.allspuuids.ToString();
                string allSkuuids = obj.data.allskuuids.ToString();
                string requesttime = obj.data.requesttime;
                // The new requesttime is written to the in-memory view model before the count
                // check, so it is kept even when that check returns early.
                MemoryCache.Instance.vmold.requesttime = requesttime;
                string spuuidsnum = obj.data.increasespuuids.uidnum;
                List<Dictionary<string, string>> spuuidsArray = obj.data.increasespuuids.uidsArray.ToObject<List<Dictionary<string, string>>>();
                spuuidsArray.ForEach(i =>
                {
                    // Each chunk is a comma-separated string, so chunks "a,b" and "c" give three
                    // uids. An empty chunk string still adds one empty entry.
                    inCreaseSpuuids.AddRange(i["spuuids"].Split(','));
                }
                );
                string increaseskuuidsnum = obj.data.increaseskuuids.uidnum;
                List<Dictionary<string, string>> skuuidsArray = obj.data.increaseskuuids.uidsArray.ToObject<List<Dictionary<string, string>>>();
                skuuidsArray.ForEach(i =>
                {
                    inCreaseSkuuids.AddRange(i["skuuids"].Split(','));
                }
                );
                // Each uidnum arrives as a string, and int.Parse throws if it is not numeric. With
                // "3" and the three uids above, the check passes.
                if (int.Parse(spuuidsnum) != inCreaseSpuuids.Count || int.Parse(increaseskuuidsnum) != inCreaseSkuuids.Count)
                {
                    ResponseBlz.logger.Error("增量商品uids与实际商品uids数量不匹配");
                    return;
                }
                // These lines run only when both counts match; on a mismatch the earlier values on
                // _LoginUserManager are left unchanged.
                _LoginUserManager.allSpuuids = allSpuuids;
                _LoginUserManager.inCreaseSpuuids = inCreaseSpuuids;
                _LoginUserManager.allSkuuids = allSkuuids;
                _LoginUserManager.inCreaseSkuuids = inCreaseSkuuids;
                _LoginUserManager.requesttime = requesttime;
                _LoginUserManager.spuuidsArray = spuuidsArray;
                _LoginUserManager.skuuidsArray = skuuidsArray;
            }
            else
            {
                // A reply whose success is not "1" throws instead of returning, so the caller
                // receives the server's errorMsg.
                throw new Exception(obj.errorMsg.ToString());
            }
        }
    }
}
