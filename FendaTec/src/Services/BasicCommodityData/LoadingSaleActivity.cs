/*
 * Synchronizes the local store of sale-activity snapshots with a remote source. Func asks the
 * remote manager for activity ids changed since the last saved request time (or for all ids when
 * full is set), fetches their content in pages of 100, and writes them through
 * SaleActivityBasicShotContext. An incremental run replaces only the returned ids and then prunes
 * local rows absent from the server's initids list, while a full run wipes the table first. The
 * server's reqtime is stored under config key 2 only after every step succeeds, so a failed run is
 * retried from the earlier time.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Actions;
using FendaTec.Dao.ConfigDbManagers;
using FendaTec.Dao.DbContexts;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Services.SellingGoods;
using FendaTec.Utils;

namespace FendaTec.Services.BasicCommodityData
{
    [ServiceMapper(Mapper = "PushActivity")]
    public class LoadingSaleActivity : ServiceSupplyLogic
    {
        EvderiaManager zlbManager = new EvderiaManager();
        DataDownloadConfigManager dataDownloadConfigManager = new DataDownloadConfigManager();

        SaleActivityBasicShotContext saleActivityBasicShotContext = new SaleActivityBasicShotContext();
        [ServiceMethodExecuter]
        public void Func(dynamic param)
        {
            try
            {
                string msg = param.msg;
                bool full = param.full != null ? (bool)param.full : false;

                DataDownloadConfig dataDownloadConfig = dataDownloadConfigManager.GetDataDownloadConfig(2);
                // An empty reqtime requests everything; a missing config record also falls back to
                // empty, so a first run fetches ids without a time filter.
                string reqtime = full ? "" : dataDownloadConfig?.datadownloadtime ?? "";
                CommonHttpResponse redays = zlbManager.GetSaleActivityIds(reqtime);
                if (!redays.IsSuccess || string.IsNullOrEmpty(redays.Result))
                {
                    // Thrown errors land in the catch below, which only logs, so the stored
                    // request time stays unchanged.
                    throw new Exception(redays.ErrorMessge.ToString());
                }

                ActivityIdResult obj = JsonConvert.DeserializeObject<ActivityIdResult>(redays.Result) ?? new ActivityIdResult();
                // Full runs page through initids and incremental runs through incrementids;
                // initids is still used afterwards to prune stale rows.
                List<string> ids = full ? obj.data.initids : obj.data.incrementids;
                if (obj.data.initids.Count <= 0 || obj.data.incrementids.Count <= 0)
                {
                    LogHelper.Info(string.Format("促销活动是否是全量：{0}  ActivityId initids.Count:{1} incrementids.Count:{2}", full, obj.data.initids.Count, obj.data.incrementids.Count), "", false);
                }
                int pageSize = 100;
                // Example: 250 ids give Ceiling(2.5) = 3 pages of 100, 100 and 50; zero ids give
                // no pages and no content requests.
                double pagcount = Math.Ceiling(ids.Count / (double)pageSize);

                // An incremental run with an empty initids list also clears the whole table, and
                // the later pruning step is skipped in that case.
                if (full || obj.data.initids.Count <= 0)
                {
                    saleActivityBasicShotContext.DeleteActivity();//删除所有
                    LogHelper.Info("删除本地所有促销活动", "", false);
                }

                var userEntity = LoginUserManager.Instance.UserEntity;
                // One timestamp is shared by every row written in this run.
                var time = DateTime.Now;
                for (int i = 0; i < pagcount; i++)
                {
                    List<string> skus = ids.Skip(i * pageSize).Take(pageSize)?.ToList() ?? new List<string>();
                    // The page ids are sent as a JSON array string, such as ["a","b"].
                    string skuString = string.Join(",", JsonConvert.SerializeObject(skus));
                    // Result blocks until the remote content call completes.
                    string getLoadingResult = zlbManager.GetLoadingSaleActivityData(skuString).Result;
                    ActivityDataResult dataResult = JsonConvert.DeserializeObject<ActivityDataResult>(getLoadingResult) ?? new ActivityDataResult();
                    List<SaleActivityBasicShotEntity> lst = new List<SaleActivityBasicShotEntity>();
                    if (!full)
                    {
                        // Deleting the page's ids first lets the saved rows replace existing ones
                        // instead of duplicating them.
                        saleActivityBasicShotContext.DeleteActivityById(skus);
                    }
                    foreach (var data in dataResult.data)
                    {
                        SaleActivityBasicShotEntity shotEntity = new SaleActivityBasicShotEntity()
                        {
                            actid = data.id,
                            shopcode = userEntity.shopcode,
                            branchcode = userEntity.branchcode,
                            saleactivitybasicshot = data.content.ToString(),
                            createtime = time,
                            updatetime = time
                        };
                        lst.Add(shotEntity);
                    }
                    // Pages whose response holds no data save nothing.
                    if (lst.Any())
                    {
                        saleActivityBasicShotContext.SaveSaleActivityBasicShot(lst);
                        LogHelper.Info(string.Format("促销活动 新增{0} ", (lst?.Count ?? 0)), "", false);
                    }
                }
                if (!full)
                {
                    var datalst = saleActivityBasicShotContext.GetSaleActivityBasicShotList();
                    if (datalst != null)
                    {
                        // Null entries or null ids become empty strings in this list.
                        List<string> idList = datalst.Select(p => p?.actid ?? "".ToString())?.ToList() ?? new List<string>();
                        if (obj.data.initids.Any())
                        {
                            // Local ids missing from initids are deleted; for example, local
                            // {A,B,C} with initids {A,C} removes B.
                            var exceptSkus = idList.Except(obj.data.initids).ToList();
                            var del = saleActivityBasicShotContext.DeleteActivityById(exceptSkus);
                            LogHelper.Info(string.Format("促销活动 本地 idList:{0}  差异数量exceptSkus: {1} del:{2}", (idList?.Count ?? 0), (exceptSkus?.Count ?? 0), del), "", false);
                        }
                    }
                }

                // The server's reqtime becomes the start point for the next incremental request.
                dataDownloadConfigManager.SaveOrUpdate(dataDownloadConfig, obj.data.reqtime, 2);
                // Notifies the front end that activities changed and the cash register should be
                // refreshed.
                Call<PushFrontMessageService>(new { pushactivityinfo = "促销活动更新成功请刷新收银机" });
                LogHelper.Info("加载促销活动成功", "", false);
            }
            catch (Exception ex)
            {
                LogHelper.Error("PushActivity ex:"+ex?.ToString(), "PushActivity");
            }
        }

        /// <summary>
        /// Shape of the data part of the id-list response; both lists default to empty when absent
        /// from the JSON.
        /// </summary>
        public class ActivityIdModel
        {
            public string reqtime { get; set; }
            public List<string> initids { get; set; } = new List<string>();

            public List<string> incrementids { get; set; } = new List<string>();


        }
        public class ActivityIdResult
        {
            public ActivityIdModel data { get; set; }
            public string success { get; set; }
            public string errorCode { get; set; }
            public string errorMsg { get; set; }
        }
        public class ActivityDataResult
        {
            public string success { get; set; }
            public string errorCode { get; set; }
            public string errorMsg { get; set; }
            
            public List<ActivityData> data { get; set; } = new List<ActivityData>();
        }
        public class ActivityData
        {
            public string id { get; set; }
            /// <summary>
            /// Kept as an untyped object and stored through ToString(), so the row holds the JSON
            /// text the server sent.
            /// </summary>
            public object content { get; set; }


        }
    }
}
