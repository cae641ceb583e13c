/*
 * Deducts sold quantities from the locally stored sell-out stock (sellclearstorage) for an order.
 * DeductStock merges the incoming lines and loads the matching StockEntity rows in one query.
 * Lines with unitlevel "1" have their quantity multiplied by the unitrule from the SKU's
 * unitcodesconfig JSON. For each line it then subtracts the quantity, saves the stock row, writes
 * a StockLogEntity and copies the new value into the stock detail row. A front-end push follows,
 * and any exception becomes a failed ServiceResult with errorCode "1".
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Actions;
using FendaTec.Dao;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Services.SellingGoods
{
    /// <summary>
    /// 扣除库存存储修改 
    /// </summary>
    public class DeductStockService : ServiceSupplyLogic
    {

        /// <summary>
        /// Returns IsSuccess true once the loop finishes, even when lines were skipped for missing
        /// stock rows or non-positive values, so success does not mean every line was deducted.
        /// </summary>
        [ServiceMethodExecuter]
        public ServiceResult DeductStock(List<StockPayloadRequest> stockListInfo)
        {
            ServiceResult result = new ServiceResult();//返回结果给中台

            try
            {
                LogHelper.Info($"DeductStock请求参数： {  JsonConvert.SerializeObject(stockListInfo)} ", "【下单扣除库存】");

                StockManager stockDal = new StockManager();

                // A null or empty list returns failure with errorCode "1" before any query, write
                // or push.
                if (stockListInfo == null || stockListInfo.Count <= 0)
                {
                    result.ErrorMessge = "扣除估清库存记录为空";
                    result.errorCode = "1";
                    result.IsSuccess = false;
                    LogHelper.Info($"扣除估清库存记录为空", "【下单扣除库存】");
                    return result;
                }

                //处理返回的skucode 相同的商品数据
                stockListInfo = stockListInfo.GroupBy(x => new { x.skucode, x.unitcode}).Select(m => new StockPayloadRequest() { skucode = m.FirstOrDefault().skucode, salenums = m.Sum(x => Convert.ToDecimal(x.salenums)).ToString(), unitlevel = m.FirstOrDefault().unitlevel, unitcode = m.FirstOrDefault().unitcode })?.ToList() ?? new List<StockPayloadRequest>();

                // The list was just merged by skucode plus unitcode, with salenums summed as
                // decimals: lines "1" and "2" for the same pair become one line "3". Only skucode,
                // salenums, unitlevel and unitcode survive the merge, and one skucode can still
                // appear on several lines with different unitcodes.
                List<string> skuCodeList = stockListInfo?.Select(sku => sku.skucode)?.ToList() ?? new List<string>();

                List<StockEntity> stockEntityList = stockDal.GetStockEntityBySkuCode(skuCodeList);
                foreach (StockPayloadRequest stockModelFrommap in stockListInfo)
                {
                  
                  
                    string latersellclearstorage = string.Empty;
                    string previoussellclearstorage = string.Empty;

                    // A missing stock row yields an empty StockEntity whose blank skucode makes
                    // the check below skip the line without a log entry. The object returned is
                    // the list's own, so a deduction made earlier in this loop is seen by a later
                    // line with the same skucode.
                    StockEntity stockModel = stockEntityList.Where(p => p.skucode == stockModelFrommap.skucode)?.FirstOrDefault()??new StockEntity() ;
                    // Example: salenums "2" whose config entry (same unitcode, unittype "2") has
                    // unitrule "6" becomes "12". A missing SKU, config or entry leaves the
                    // quantity unchanged, and a non-numeric unitrule throws into the catch.
                    if (stockModelFrommap.unitlevel == "1")
                    {
                        SKUManager skuManager = new SKUManager(LoginUserManager.Instance.UserEntity);
                        SKUEntity sKUEntity = skuManager.GetskuEntity(stockModelFrommap.skucode);

                        if (sKUEntity != null && !string.IsNullOrEmpty(sKUEntity.unitcodesconfig))
                        {
                            List<UnitCodesConfigModel> unitCodesConfigList = JsonConvert.DeserializeObject<List<UnitCodesConfigModel>>(sKUEntity.unitcodesconfig);
                            if (unitCodesConfigList != null && unitCodesConfigList.Count > 0)
                            {
                              
                                UnitCodesConfigModel unitCodeconfig = unitCodesConfigList.Where(p => p.unitcode == stockModelFrommap.unitcode && p.unittype == "2")?.FirstOrDefault();
                                if (unitCodeconfig != null)
                                {
                                    stockModelFrommap.salenums = (Convert.ToDecimal(stockModelFrommap.salenums) * Convert.ToDecimal(unitCodeconfig.unitrule)).ToString();
                                }

                            }
                        }


                    }


                    if (stockModel != null && !string.IsNullOrEmpty(stockModel.skucode))
                    {

                        previoussellclearstorage = stockModel.sellclearstorage;
                        // Such lines are logged and skipped with nothing written.
                        // Convert.ToDecimal reads a null string as 0, while non-numeric text
                        // throws and ends the whole call in the catch.
                        if (Convert.ToDecimal(stockModel.sellclearstorage) <=0 || Convert.ToDecimal(stockModelFrommap.salenums)<=0)
                        {
                            LogHelper.Info("【库存不足】skucode" + stockModelFrommap.skucode + "本机库存" + stockModel.sellclearstorage + " 南京库存" + stockModelFrommap.salenums + "  ", "【下单扣除库存】");
                            continue;
                        }

                        stockModel.stockstatus = "1";
                        // Example: stored "10" minus salenums "4" stores "6", and the same string
                        // is written to the detail row below.
                        latersellclearstorage = (Convert.ToDecimal(stockModel.sellclearstorage) - Convert.ToDecimal(stockModelFrommap.salenums)).ToString();
                        stockModel.sellclearstorage = latersellclearstorage;
                        stockModel.updatetime = System.DateTime.Now;
                        stockDal.UpdateStockEntity(stockModel);

                        // c.记录库存操作表
                        StockLogManager stockLogDal = new StockLogManager();
                        StockLogEntity stockLogModel = new StockLogEntity();
                        stockLogModel.shopcode = LoginUserManager.Instance.UserEntity.shopcode;
                        stockLogModel.branchcode = LoginUserManager.Instance.UserEntity.branchcode;
                        stockLogModel.spucode = stockModel.spucode;
                        stockLogModel.skucode = stockModel.skucode;
                        // The log keeps the quantity after any unit rescaling, and remarks record
                        // the before, requested and after values.
                        stockLogModel.sellclearstorage = stockModelFrommap.salenums;
                        stockLogModel.remarks = "原来的沽清的数量:" + previoussellclearstorage + " 请求扣减库存" + stockModelFrommap.salenums + " 修改的新的沽清的数量:" + latersellclearstorage;
                        stockLogModel.usestatus = "2";
                        stockLogModel.createtime = System.DateTime.Now;
                        stockLogModel.updatetime = System.DateTime.Now;
                        stockLogDal.InsertStockLogEntity(stockLogModel);


                        StockDetailManager stockDetailDal = new StockDetailManager();
                        var stockdetailModel = stockDetailDal.GetStockEntityBySkucode(stockModel.skucode);
                        // The detail row is updated only when found with a positive id; without
                        // one, the stock update and log still stand.
                        if (stockdetailModel != null && stockdetailModel.id > 0)
                        {
                            stockdetailModel.stockstatus = "1";
                            stockdetailModel.sellclearstorage = latersellclearstorage;
                            stockdetailModel.updatetime = System.DateTime.Now;

                            stockDetailDal.UpdateStockDetailEntity(stockdetailModel);
                        }

                    }
                }
                result.ErrorMessge = "扣减库存成功";
                result.IsSuccess = true;

                //修改 代表有的商品估清 提示收银机刷新
                if (stockEntityList != null && stockEntityList.Count > 0)
                {
                    // Blocks the calling thread for 500 ms before the push.
                    System.Threading.Thread.Sleep(500);
                    this.Call<PushFrontMessageService>(new
                    {
                        operate = "pushfront",
                        message = "扣减库存成功请刷新收银机"
                    });

                     LogHelper.Info("下单扣除库存成功推送前端刷新收银商品列表", "【下单扣除库存】");
                }






                LogHelper.Info($"扣除库存成功", "【下单扣除库存】");


                return result;
            }
            catch (System.Exception ex)
            {
                // Rows already updated and logged for earlier lines are not undone here; the
                // caller only receives the failure message.
                LogHelper.Error($"UpdateStock响应： {JsonConvert.SerializeObject(ex )} ", "【下单扣除库存】");
                result.ErrorMessge = "商品估清修改库存异常";
                result.errorCode = "1";
                result.IsSuccess = false;
                return result;
            }
        }

    }

    /// <summary>
    /// Element of the JSON array in an SKU's unitcodesconfig; DeductStock reads only unitcode,
    /// unittype and unitrule. Every property starts as an empty string, so a field absent from the
    /// JSON stays "" rather than null.
    /// </summary>
    public class UnitCodesConfigModel
    {
        public string memberpricelv5 { get; set; } = "";
        public string memberpricelv6 { get; set; } = "";
        public string unittype { get; set; } = "";
        public string unitcode { get; set; } = "";
        public string memberpricelv1 { get; set; } = "";
        public string memberpricelv2 { get; set; } = "";
        public string unitflag { get; set; } = "";
        public string memberpricelv3 { get; set; } = "";
        public string memberpricelv4 { get; set; } = "";
        public string saleprice { get; set; } = "";
        public string paymemberpricelv1 { get; set; } = "";
        public string paymemberpricelv2 { get; set; } = "";
        public string paymemberpricelv3 { get; set; } = "";
        public string paymemberpricelv4 { get; set; } = "";
        public string paymemberpricelv5 { get; set; } = "";
        public string paymemberpricelv6 { get; set; } = "";
        public string minsku { get; set; } = "";
        public string shopcode { get; set; } = "";
        public string shardshopcode { get; set; } = "";
        public string unitname { get; set; } = "";
        public string minsaleprice { get; set; } = "";
        public string unitrule { get; set; } = "";
        public string maxsaleprice { get; set; } = "";
        public string barcode { get; set; } = "";
        public string itemIndex { get; set; } = "";
        public string buyprice { get; set; } = "";
        public string wholesaleprice { get; set; } = "";
        public string wholesaleprice2 { get; set; } = "";
        public string wholesaleprice3 { get; set; } = "";
        public string wholesaleprice4 { get; set; } = "";
        public string wholesaleprice5 { get; set; } = "";

        public string discount { get; set; } = "";
        public string discountprice { get; set; } = "";

    }
}
