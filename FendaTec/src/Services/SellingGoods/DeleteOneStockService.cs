/*
 * Clears the sell-out stock of one SKU. DeleteOneStock sets the local stock row to "0" with
 * stockstatus "2" and a fresh timestamp. Only if that update reports affected rows does it write a
 * log entry, clear the detail row and call the remote DeleteOneStock through EvderiaManager. The
 * local writes come first, so a failed or null remote response returns failure while the rows stay
 * cleared. A missing stock row, or an update affecting no rows, returns failure with no further
 * step.
 */
using Newtonsoft.Json;
using System;
using FendaTec.Actions;
using FendaTec.Dao;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Services.SellingGoods
{
    /// <summary>
    /// 商品沽清修改 
    /// </summary>
    [ServiceMapper(Mapper = "DeleteOneStock")]
    public class DeleteOneStockService
    {

        [ServiceMethodExecuter]
        public ServiceResult DeleteOneStock(dynamic dyc)
        {
            ServiceResult result = new ServiceResult();//返回结果给中台

            try
            {
               
                //请求参数解析
                DeleteOneStockRequest DelReqest = JsonConvert.DeserializeObject<DeleteOneStockRequest>(dyc.ToString());
                // A request of JSON null deserializes to null; every field then falls back to an
                // empty string instead of throwing.
                string branchCode = DelReqest?.branchcode ?? "";
                string spuCode = DelReqest?.spucode ?? "";
                string skuCode = DelReqest?.skucode ?? "";
                string operate = DelReqest?.operate ?? "";


                //a.修改沽清表 先预先写入沽清数量0--写入到沽清数量



         

                StockManager stockDal = new StockManager();

                // The row is looked up by skucode only; spucode and branchcode from the request do
                // not take part in finding it.
                StockEntity stockEntity = stockDal.GetStockEntity(skuCode);

                int resultNum = 0;
                int resultDetailNum = 0;

                // Taken once from DateUtils and stored as text on the stock row only, not on the
                // detail row.
                string timestamp = DateUtils.ConvertDataTimeToLong(System.DateTime.Now).ToString();


                if (stockEntity != null)
                {
                    stockEntity.sellclearstorage = "0";
                    stockEntity.stockstatus = "2";
                    stockEntity.updatetime = System.DateTime.Now;
                    stockEntity.timestamp = timestamp;

                    resultNum = stockDal.UpdateStockEntity(stockEntity);

                }

              



                if (resultNum > 0)
                {

               
                    //c.记录库存操作表
                    StockLogManager stockLogDal = new StockLogManager();
                    StockLogEntity stockLogModel = new StockLogEntity();
                    stockLogModel.shopcode = LoginUserManager.Instance.UserEntity.shopcode;
                    stockLogModel.branchcode = LoginUserManager.Instance.UserEntity.branchcode;
                    stockLogModel.spucode = spuCode;
                    stockLogModel.skucode = skuCode;
                    stockLogModel.sellclearstorage = "0";
                    stockLogModel.remarks = "删除单个沽清商品成功,将原有库存清零";
                    // spucode and skucode here come from the request, not from the stored row.
                    stockLogModel.usestatus = "3";
                    stockLogModel.createtime = System.DateTime.Now;
                    stockLogModel.updatetime = System.DateTime.Now;
                    stockLogDal.InsertStockLogEntity(stockLogModel);



                    //d.修改沽清详情表

                    StockDetailManager stockDetailDal = new StockDetailManager();
                    // The detail row is cleared only when found with a positive id; otherwise
                    // resultDetailNum stays 0 and only shows up in the final log line.
                    var stockdetailModel = stockDetailDal.GetStockEntityBySkucode(skuCode);
                    if (stockdetailModel != null && stockdetailModel.id > 0)
                    {
                        stockdetailModel.sellclearstorage = "0";
                        stockdetailModel.stockstatus = "2";
                        stockdetailModel.updatetime = System.DateTime.Now;
                        resultDetailNum = stockDetailDal.UpdateStockDetailEntity(stockdetailModel);
                    }

                    //e.请求中台接口--接口成功提示成功保存数据库便于数据对碰 失败提示失败

                    //1.调用接口
                    CommonHttpResponse deleteOneResultJson = new EvderiaManager().DeleteOneStock(branchCode,skuCode,operate);
                    LogHelper.Info($"DeleteOneStock 请求{JsonConvert.SerializeObject(DelReqest)} 响应： {JsonConvert.SerializeObject(deleteOneResultJson)} ", "【删除单个沽清商品】");

                    // This path returns before the final log line, so only the request/response
                    // log above records the failure.
                    if (deleteOneResultJson == null || !deleteOneResultJson.IsSuccess)
                    {
                        result.ErrorMessge = "删除单个沽清商品调用接口返回失败";
                        result.errorCode = "1";
                        result.IsSuccess = false;
                        return result;

                    }

                    result.ErrorMessge = "删除单个沽清商品成功";
                    result.errorCode = "0";
                    result.IsSuccess = true;
                }
                else {
                    result.ErrorMessge = "删除单个沽清商品失败";
                    result.errorCode = "1";
                    result.IsSuccess = false;
                }

                LogHelper.Info($"删除单个沽清商品保存表响应 {  JsonConvert.SerializeObject(result)} resultNum{resultNum} resultDetailNum:{resultDetailNum}", "【删除单个沽清商品】");


                return result;
            }
            catch (System.Exception ex)
            {
                // Any exception, including one from turning dyc into JSON, ends here with
                // errorCode "1".
                LogHelper.Error($"DeleteOneStock响应： {JsonConvert.SerializeObject(ex )} ", "【删除单个沽清商品】");
                result.ErrorMessge = "删除单个沽清商品异常";
                result.errorCode = "1";
                result.IsSuccess = false;
                return result;
            }
        }
    }


    /// <summary>
    /// Shape of the incoming JSON; operate and branchcode are only forwarded to the remote call.
    /// </summary>
    public class DeleteOneStockRequest
    {
        public string operate { get; set; }
        public string branchcode { get; set; }
        public string skucode { get; set; }
        public string spucode { get; set; }


    }
}
