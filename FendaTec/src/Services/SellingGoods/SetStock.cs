/*
 * Handles a SetStock request that adds a sell-out stock quantity to a SKU. The quantity is added
 * to the local stock record, or a new record is created if none exists. The quantity is also
 * pushed to the SPU search index. Only when the stock row was saved does it write a stock log row,
 * add the same quantity to the stock detail row (or create one) and call
 * EvderiaManager.CreateStock. The outcome is reported through ServiceResult, with errorCode "0" on
 * success and "1" on every failure path.
 */
using System;
using Newtonsoft.Json;
using FendaTec.Actions;
using FendaTec.Common;
using FendaTec.Dao;
using FendaTec.Dao.DbManagers;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Services.SellingGoods
{
    [ServiceMapper(Mapper = "SetStock")]
    public class SetStockService
    {
        [ServiceMethodExecuter]
        public ServiceResult SetStock(dynamic dyc)
        {
            ServiceResult serviceResult = new ServiceResult();
            try
            {
                //获取参数
                SetStockRequest setStockRequest = JsonConvert.DeserializeObject<SetStockRequest>(dyc.ToString());
                string stock = setStockRequest.sellclearstorage;
                decimal decStock = 0;
                // A quantity that cannot be parsed leaves decStock at 0, so the update runs but
                // adds nothing.
                decimal.TryParse(stock, out decStock);

                // The commodity is parsed from its own JSON text. A null commodity throws here and
                // ends up in the outer catch.
                var commodity = JsonConvert.DeserializeObject<BillCommodityEntity>(setStockRequest.commodity.ToString());
                // The ?? fallbacks turn fields of a missing or partial commodity into empty
                // strings rather than nulls.
                string spucode = commodity?.spucode??"";
                string skucode = commodity?.skucode ?? "";
                string unitname = commodity?.unitname ?? "";
                string commodityname = commodity?.commodityname ?? "";
                string speclevel = commodity?.speclevel ?? "";
                string specname01 = commodity?.specname01 ?? "";
                string specname02 = commodity?.specname02 ?? "";
                string specname03 = commodity?.specname03 ?? "";
                string specvalue01 = commodity?.specvalue01 ?? "";
                string specvalue02 = commodity?.specvalue02 ?? "";
                string specvalue03 = commodity?.specvalue03 ?? "";
                string pricing = commodity?.pricing ?? "";

                // The raw commodity JSON is kept for the log and is forwarded unchanged to
                // CreateStock.
                string skucodes = setStockRequest.commodity.ToString();
                LogHelper.Info("SetStock请求参数： " + skucodes + " ", "【商品沽清设置库存】");

                //商品库存业务
                StockManager stockManager = new StockManager();
                // The stock row is found by skucode alone, with no shop or branch filter in this
                // call.
                StockEntity stockEntity = stockManager.GetStockEntity(skucode);
                //根据库存时间戳业务记录上传沽清列表时间戳主键ID
                int resultNum = 0;
                int resultDetailNum = 0;
                string timestamp = DateUtils.ConvertDataTimeToLong(DateTime.Now).ToString();
                if (stockEntity == null)
                {
                    StockEntity addstockEntity = new StockEntity();
                    addstockEntity.shopcode = LoginUserManager.Instance.UserEntity.shopcode;
                    addstockEntity.branchcode = LoginUserManager.Instance.UserEntity.branchcode;
                    addstockEntity.spucode = spucode;
                    addstockEntity.skucode = skucode;
                    // A new row starts at the requested quantity and is marked status "1".
                    addstockEntity.sellclearstorage = decStock.ToString();
                    addstockEntity.stockstatus = "1";
                    addstockEntity.createtime = DateTime.Now;
                    addstockEntity.updatetime = DateTime.Now;
                    addstockEntity.timestamp = timestamp;
                    //新增估清商品
                    resultNum = stockManager.AddStockEntity(addstockEntity);
                }
                else
                {
                    stockEntity.stockstatus = "1";
                    // The quantity accumulates, so an existing "5" plus a request of "3" is stored
                    // as "8". Convert.ToDecimal returns 0 for a null string.
                    stockEntity.sellclearstorage = (Convert.ToDecimal(stockEntity.sellclearstorage) + decStock).ToString();
                    stockEntity.updatetime = DateTime.Now;
                    stockEntity.timestamp = timestamp;
                    resultNum = stockManager.UpdateStockEntity(stockEntity);
                }
                //更新估清搜索索引中库存数量
                try
                {
                    // The index receives the requested quantity, not the accumulated total. Its
                    // failures are only logged and do not change the result.
                    new SPUIndexManager().UpdateSellOutNum(skucode, decStock.ToString());
                }
                catch (Exception ex)
                {
                    LogHelper.Error("估清库存检索表修改失败:" + ex?.ToString());
                }

                // A positive affected-row count from the add or update is the only gate for the
                // log, detail and remote steps.
                if (resultNum > 0)
                {
                    //本地记录日志处理
                    StockLogManager stockLogManager = new StockLogManager();
                    StockLogEntity stockLogEntity = new StockLogEntity();
                    stockLogEntity.shopcode = LoginUserManager.Instance.UserEntity.shopcode;
                    stockLogEntity.branchcode = LoginUserManager.Instance.UserEntity.branchcode;
                    stockLogEntity.spucode = spucode;
                    stockLogEntity.skucode = skucode;
                    stockLogEntity.sellclearstorage = decStock.ToString();
                    stockLogEntity.usestatus = "1";
                    stockLogEntity.createtime = DateTime.Now;
                    stockLogEntity.updatetime = DateTime.Now;
                    stockLogEntity.remarks = "";
                    //记录商品库存日志
                    stockLogManager.InsertStockLogEntity(stockLogEntity);

                    //商品库存详情
                    StockDetailManager stockDetailManager = new StockDetailManager();
                    StockDetailEntity stockDetail = stockDetailManager.GetStockEntityBySkucode(skucode);
                    // A detail with id 0 or below is treated as absent, and a new detail row is
                    // inserted.
                    if (stockDetail == null || stockDetail.id <= 0)
                    {
                        StockDetailEntity addstockDetailEntity = new StockDetailEntity();
                        addstockDetailEntity.shopcode = LoginUserManager.Instance.UserEntity.shopcode;
                        addstockDetailEntity.branchcode = LoginUserManager.Instance.UserEntity.branchcode;
                        addstockDetailEntity.spucode = spucode;
                        addstockDetailEntity.skucode = skucode;
                        addstockDetailEntity.sellclearstorage = decStock.ToString();
                        addstockDetailEntity.stockstatus = "1";
                        addstockDetailEntity.unitname = unitname;
                        addstockDetailEntity.commodityname = commodityname;
                        addstockDetailEntity.speclevel = speclevel;
                        addstockDetailEntity.createtime = DateTime.Now;
                        addstockDetailEntity.updatetime = DateTime.Now;
                        addstockDetailEntity.specname01 = specname01;
                        addstockDetailEntity.specname02 = specname02;
                        addstockDetailEntity.specname03 = specname03;
                        addstockDetailEntity.specvalue01 = specvalue01;
                        addstockDetailEntity.specvalue02 = specvalue02;
                        addstockDetailEntity.specvalue03 = specvalue03;
                        addstockDetailEntity.pricing = pricing;
                        //新增商品库存详情
                        resultDetailNum = stockDetailManager.AddStockDetailEntity(addstockDetailEntity);
                    }
                    else
                    {
                        stockDetail.unitname = unitname;
                        stockDetail.commodityname = commodityname;
                        stockDetail.speclevel = speclevel;
                        stockDetail.specname01 = specname01;
                        stockDetail.specname02 = specname02;
                        stockDetail.specname03 = specname03;
                        stockDetail.specvalue01 = specvalue01;
                        stockDetail.specvalue02 = specvalue02;
                        stockDetail.specvalue03 = specvalue03;
                        stockDetail.pricing = pricing;
                        //更新商品库存详情
                        stockDetail.stockstatus = "1";
                        // The detail quantity accumulates the same way as the stock row. Its
                        // descriptive fields are overwritten with the incoming values.
                        stockDetail.sellclearstorage = (Convert.ToDecimal(stockDetail.sellclearstorage) + Convert.ToDecimal(decStock)).ToString();
                        stockDetail.updatetime = DateTime.Now;
                        resultDetailNum = stockDetailManager.UpdateStockDetailEntity(stockDetail);
                    }
                    //设置估清库存调用南京接口
                    EvderiaManager evderiaManager = new EvderiaManager();
                    // The remote call receives the original quantity string, not decStock, so an
                    // unparsable value is sent as typed.
                    CommonHttpResponse commonHttpResponse = evderiaManager.CreateStock(stock, skucodes);
                    LogHelper.Info("SetStock  调用南京接口CreateStock响应： " + JsonConvert.SerializeObject(commonHttpResponse) + " ", "【商品沽清设置库存】");
                    // On a failed or null response, the method returns early and skips the summary
                    // log below. The local rows written above stay changed.
                    if (commonHttpResponse == null || commonHttpResponse.IsSuccess == false)
                    {
                        serviceResult.ErrorMessge = "设置估清库存调用接口失败";
                        serviceResult.errorCode = "1";
                        serviceResult.IsSuccess = false;
                        return serviceResult;
                    }
                    else
                    {
                        serviceResult.ErrorMessge = "设置估清库存成功";
                        serviceResult.errorCode = "0";
                        serviceResult.IsSuccess = true;
                    }
                }
                else
                {
                    // This branch is reached when the stock add or update reported no affected
                    // rows.
                    serviceResult.ErrorMessge = "设置估清库存失败";
                    serviceResult.errorCode = "1";
                    serviceResult.IsSuccess = false;
                }
                LogHelper.Info($"设置估清库存保存表响应 {JsonConvert.SerializeObject(serviceResult)} resultNum:{resultNum} resultDetailNum:{resultDetailNum} ", "【商品沽清设置库存】");
                return serviceResult;
            }
            catch (Exception ex)
            {
                // Any exception, including a missing login user or commodity, is logged as
                // serialized JSON and returned as errorCode "1".
                LogHelper.Error("SetStock Ex： " + JsonConvert.SerializeObject(ex) + " ", "【商品沽清设置库存】");
                serviceResult.ErrorMessge = "设置估清库存异常";
                serviceResult.errorCode = "1";
                serviceResult.IsSuccess = false;
                return serviceResult;
            }
        }

    }

    /// <summary>
    /// The commodity is typed as object so it can be both deserialized into BillCommodityEntity and
    /// passed on as raw JSON text.
    /// </summary>
    public class SetStockRequest
    {
        /// <summary>
        /// 估清库存数量
        /// </summary>
        public string sellclearstorage { get; set; }
        /// <summary>
        /// SKU详情
        /// </summary>
        public object commodity { get; set; }

    }
}
