/*
 * Fetches commodity SPU and SKU uid lists from a remote service and packs them into a result
 * object. The caller chooses a full or an incremental pull, and the request time is sent to the
 * service. The call's duration is logged, and any transport or service failure becomes an
 * exception. For operatetype 2 or 3, the comma-separated uid chunks of both incremental arrays are
 * split in parallel, and their totals are checked against the counts the service reports.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Utils;

namespace FendaTec.Services.BasicCommodityData
{
    public class LoadingCommodityUIDS
    {

        [Actions.MicroMethod]
        public ResultLoadingCommodityUIDS RequestLoadingCommodityUIDS(bool full, string lastRequestTime)
        {

            var userEntity = LoginUserManager.Instance.UserEntity;
            //全量重新拉取
            if (full)
            {
                // A full pull sends an empty request time instead of the caller's value.
                lastRequestTime = "";
            }
            else
            {
                lastRequestTime = lastRequestTime;
            }

            // Times only the Getuids call, which is logged in milliseconds below.
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            sw.Restart();
            CommonHttpResponse commonHttpResponse = new EvderiaManager().Getuids(lastRequestTime);
            sw.Stop();
            LogHelper.Info(string.Format($" Getuids 耗时{sw.ElapsedMilliseconds}"),"RequestLoadingCommodityUIDS");

            // This is the transport-level result, checked before the body is parsed. The service's
            // own success flag is checked separately below.
            if (commonHttpResponse.IsSuccess == false)

            {
                throw new Exception(commonHttpResponse.ErrorMessge.ToString());
            }

            dynamic decResult = Newtonsoft.Json.JsonConvert.DeserializeObject(commonHttpResponse.Result);

            List<string> inCreaseSpuuids = new List<string>();
            List<string> inCreaseSkuuids = new List<string>();

            // The body's success field must read "1". Any other value throws the body's errorMsg.
            if ("1".Equals(decResult.success.ToString()))
            {
                int operatetype = decResult.data.operatetype;

                //计算出最近一次拉取的商品 uids

                string allSpuuids = decResult.data.allspuuids.ToString();
                string allSkuuids = decResult.data.allskuuids.ToString();
                string requesttime = decResult.data.requesttime;
                string fileurl = decResult.data.fileurl;

                // When data carries no filetype, "0" is returned instead.
                string filetype = decResult.data?.filetype ?? "0";

                //全量返回 数组的uid

                List<Dictionary<string, string>> spuuidsArray = new List<Dictionary<string, string>>();
                List<Dictionary<string, string>> skuuidsArray = new List<Dictionary<string, string>>();
                // Only these two types fill the incremental lists and arrays. Other types return
                // them empty, next to the allspuuids and allskuuids strings.
                if (operatetype == 2 || operatetype == 3)
                {
                    //增量
                    string increaseSpuuidsNum = decResult.data.increasespuuids.uidnum;
                    string inCreaseSkuuidsNum = decResult.data.increaseskuuids.uidnum;


                    // Each task writes only its own list and array, so the two share no state.
                    // WaitAll blocks until both finish and rethrows any failure wrapped in an
                    // AggregateException.
                    Task t1 = Task.Factory.StartNew(() =>
                    {
                        spuuidsArray = decResult.data.increasespuuids.uidsarray.ToObject<List<Dictionary<string, string>>>();

                        spuuidsArray.ForEach(i =>
                        {
                            // Each element's "spuuids" value holds comma-separated uids. For
                            // example, chunks "a,b" and "c" add three entries.
                            inCreaseSpuuids.AddRange(i["spuuids"].Split(','));

                        });
                    });

                    Task t2 = Task.Factory.StartNew(() =>
                    {
                        skuuidsArray = decResult.data.increaseskuuids.uidsarray.ToObject<List<Dictionary<string, string>>>();

                        skuuidsArray.ForEach(i =>
                        {
                            inCreaseSkuuids.AddRange(i["skuuids"].Split(','));

                        });
                    });

                    Task.WaitAll(t1, t2);
                    // If uidnum is "3", the chunks "a,b" and "c" pass the check, while "a,b" alone
                    // gives 2 and throws. A non-numeric uidnum makes int.Parse throw.
                    if (int.Parse(increaseSpuuidsNum) != inCreaseSpuuids.Count || int.Parse(inCreaseSkuuidsNum) != inCreaseSkuuids.Count)
                    {
                        LogHelper.Error("增量商品uids与实际商品uids数量不匹配");
                        throw new Exception("增量商品uids与实际商品uids数量不匹配");
                    }
                }

                return new ResultLoadingCommodityUIDS()
                {
                    allSpuuids = allSpuuids,
                    inCreaseSpuuids = inCreaseSpuuids,
                    allSkuuids = allSkuuids,
                    inCreaseSkuuids = inCreaseSkuuids,
                    requesttime = requesttime,
                    spuuidsArray = spuuidsArray,
                    skuuidsArray = skuuidsArray,
                    operatetype = operatetype,
                    fileurl = fileurl,
                    filetype = filetype,
                };


            }
            else
            {
                throw new Exception(decResult.errorMsg.ToString());
            }

        }


    }
}
