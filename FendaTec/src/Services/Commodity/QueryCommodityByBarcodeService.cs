/*
 * Resolves a scanned barcode into commodity data for the service mapped as
 * "querycommoditybybarcode". The barcode is first split by the configured barcode styles from
 * ILinkMaps through BarcodeResolver. Each resolved entry that carries a code and an amount or
 * count is looked up with QueryCommodityInfoByBarcode, then QueryCommodityByBarcodePricing. One
 * SkuPrice row is built per matched SKU, and the result is returned with iscoupon "0". Otherwise
 * the raw barcode is tried directly: first only an exact single match, then
 * QueryCommodityByBarcode, both returning iscoupon "1". If nothing matches, a bare success is
 * returned, and each lookup stage logs its elapsed milliseconds.
 */
using System.Collections.Generic;
using System.Linq;
using FendaTec.Actions;
using FendaTec.Dao;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Utils;
using FendaTec.Dao.DbManagers;
using Newtonsoft.Json;
using System.Diagnostics;
using FendaTec.Core;
using FendaTec.Core.Container;
using FendaTec.Core.InterFaces;

namespace FendaTec.Services.Commodity
{
    [ServiceMapper(Mapper = "querycommoditybybarcode")]
    class QueryCommodityByBarcodeService : ServiceSupplyLogic
    {
        /// <summary>
        /// One priced line per matched SKU, where weight carries either the scanned weight or the
        /// scanned count, depending on the SKU's pricing flag.
        /// </summary>
        public class SkuPrice
        {
            public string spucode { get; set; }
            public string skucode { get; set; }
            public string weight { get; set; }
            public string amount { get; set; }
        }
        public class CommodityModel
        {
            private dynamic prepackagedCommodity { get; set; }
            private dynamic commodity { get; set; }
            public List<SkuPrice> skuPricelist { get; set; }
        }
        private PrepackagedSKUManager _PrepackagedSKUManager;

        [ServiceMethodExecuter]
        public ServiceResult QueryCommodityByBarcode(dynamic obj)
        {
            var barcode = (string)obj.barcode;
            // A missing transmaingoods value becomes "0" before it is passed to every SKUManager
            // query below.
            var transmaingoods = (string)obj.transmaingoods ?? "0";//0返回json字符串，1返回主项商品列表

            // An empty barcode is rejected before any logging or lookup, and it is the only
            // failure result this method returns.
            if (string.IsNullOrEmpty(barcode))
            {
                return new ServiceResult { IsSuccess = false, ErrorMessge = "条码为空或不存在" };
            }

            LogHelper.Info("QueryCommodityByBarcode:" + barcode, "", false);


            var skuManager = new SKUManager(LoginUserManager.Instance.UserEntity);

            Stopwatch sw = new Stopwatch();
            sw.Restart();

            // A null barcodeList means no style applied, so control skips straight to the plain
            // barcode lookup block below.
            List<BarcodeStyleEntity> barcodeStyles = RootFac.Root.GetService<ILinkMaps>().GetBarcodeStyles();
            var barcodeList = BarcodeResolver.ResolvebarcodeList(barcode, barcodeStyles);

            sw.Stop();
            LogHelper.Info(string.Format("扫码规则解析总耗时： {0}", sw.ElapsedMilliseconds));

            var skuPricelist = new List<SkuPrice>();
            var spuList = new List<SPUEntity>();

            Stopwatch sw1 = new Stopwatch();
            sw1.Restart();

            //查询到条码规则，按规则查询多个商品
            if (barcodeList != null)
            {
                LogHelper.Info("条码解析规则:" + JsonConvert.SerializeObject(barcodeList), "QueryCommodityByBarcode", false);
                // Only entries with a code and at least one of amount or count take the priced
                // path; if none qualify, the else branch retries the whole barcode.
                var barcodeEntityList = barcodeList.Where(p => !string.IsNullOrEmpty(p.barcode) && (!string.IsNullOrEmpty(p.amount) || !string.IsNullOrEmpty(p.count)))?.ToList();
                if (barcodeEntityList.Count > 0)
                {
                    foreach (var barcodeEntity in barcodeEntityList)
                    {
                        var code = barcodeEntity.barcode;
                        //根据sku或扩展码查询，如查不到，再查询新扩展码
                        var spuModels = skuManager.QueryCommodityInfoByBarcode(code, transmaingoods);

                        // The pricing lookup is a fallback, used only when the first query returns
                        // null or an empty list.
                        if (spuModels == null || spuModels.Count == 0)
                        {
                            spuModels = skuManager.QueryCommodityByBarcodePricing(code, transmaingoods);
                        }

                        // An entry whose code matches nothing in either query is skipped silently,
                        // so the response can hold empty lists yet still carry iscoupon "0".
                        if (spuModels != null && spuModels.Count > 0)
                        {
                            //这里面分为称重和计费两种状况，因为此处用的是同一个skucode，一个barcode可能也是多个sku码，需要一个个匹配。
                            foreach (var spu in spuModels)
                            {
                                //可能是sku
                                foreach (var sku in spu.recskulist)
                                {
                                    // The scanned amount is the default; it is replaced below only
                                    // when amount is empty and a unit price exists.
                                    var log = new SkuPrice
                                    {
                                        spucode = spu.spucode,
                                        skucode = sku.skucode,
                                        amount = barcodeEntity.amount
                                    };

                                    //称重见，计费件 如果配置的有单价，那么使用配置的单价更新金额
                                    if (sku.pricing == "1")
                                    {
                                        // Weighed SKU (pricing "1"): unitprice "3" and weight
                                        // "1.5" give amount "4.5"; a non-numeric or missing weight
                                        // makes decimal.Parse throw here.
                                        if (string.IsNullOrEmpty(barcodeEntity.amount) && !string.IsNullOrEmpty(barcodeEntity.unitprice))
                                        {
                                            log.amount = (decimal.Parse(barcodeEntity.unitprice) * decimal.Parse(barcodeEntity.weight)) + "";
                                        }
                                        log.weight = barcodeEntity.weight;
                                    }
                                    else
                                    {
                                        // Counted SKU: unitprice "2" and count "3" give amount
                                        // "6", and the count is then stored in the weight field.
                                        if (string.IsNullOrEmpty(barcodeEntity.amount) && !string.IsNullOrEmpty(barcodeEntity.unitprice))
                                        {
                                            log.amount = (decimal.Parse(barcodeEntity.unitprice) * decimal.Parse(barcodeEntity.count)) + "";
                                        }
                                        log.weight = barcodeEntity.count;
                                    }
                                    skuPricelist.Add(log);
                                }
                            }
                            // SPUs from every entry are appended, so two entries resolving to the
                            // same SPU put it in the list twice.
                            spuList.AddRange(spuModels);
                        }
                    }
                    sw1.Stop();
                    LogHelper.Info(string.Format("扫码解析查询总耗时： {0}", sw1.ElapsedMilliseconds));

                    // The full result is also persisted through LoginContext.SaveLog before
                    // returning.
                    new Dao.LogDbContexts.LoginContext().SaveLog("1", "spuList:" + JsonConvert.SerializeObject(spuList) + "  skuPricelist:" + JsonConvert.SerializeObject(skuPricelist), "QueryCommodityByBarcode");

                    return new ServiceResult
                    {
                        Data = new { spuList, skuPricelist, iscoupon = "0" }
                    };
                }
                else
                {
                    var sw2 = new System.Diagnostics.Stopwatch();
                    sw2.Restart();
                    //尝试直接查询数据库
                    var spuEntities = skuManager.QueryCommodityInfoByBarcode(barcode, transmaingoods);
                    sw2.Stop();
                    LogHelper.Info(string.Format("扫码查询普通商品总耗时： {0}", sw2.ElapsedMilliseconds));

                    // Only exactly one match returns here; zero or several matches fall through to
                    // the broader QueryCommodityByBarcode lookup below.
                    if (spuEntities != null && spuEntities.Count == 1)
                    {
                        return new ServiceResult
                        {
                            Data = new { spuList = spuEntities, iscoupon = "1" }
                        };
                    }
                }
            }
            {
                // Reached when no style matched, or when the direct query did not give exactly one
                // SPU.
                var sw3 = new System.Diagnostics.Stopwatch();
                sw3.Restart();

                var spuEntities = skuManager.QueryCommodityByBarcode(barcode, transmaingoods);

                sw3.Stop();
                LogHelper.Info(string.Format("扫码查询普通商品查条码和拓展条码总耗时： {0}", sw3.ElapsedMilliseconds));


                if (spuEntities != null && spuEntities.Count > 0)
                {
                    return new ServiceResult
                    {
                        Data = new { spuList = spuEntities, iscoupon = "1" }
                    };
                }
            }
            // Not finding a commodity still counts as success with no Data, so callers must check
            // Data rather than IsSuccess.
            LogHelper.Info("未找到商品", "", false);
            return new ServiceResult
            {
                IsSuccess = true
            };
        }
    }
}
