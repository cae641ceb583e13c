/*
 * Handles a manual sell-out quantity change for one sku. It sets the stock row to the new quantity
 * with status "1" and a timestamp built from the current time. It then updates the search index,
 * with failures only logged, and writes a log row and the detail row if the stock update touched
 * rows. Last, it forwards the old and new quantity to a remote interface through EvderiaManager.
 * Local writes are done before the remote call and remain when that call fails.
 */
using Newtonsoft.Json;
using System;
using FendaTec;
using FendaTec.Actions;
using FendaTec.Dao;
using FendaTec.Dao.DbManagers;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Services.SellingGoods
{
    [ServiceMapper(Mapper = "UpdateStock")]
    public class UpdateStockService
    {
        /// <summary>
        /// Request body; any missing value falls back to "0" for the quantities and "" for the
        /// codes.
        /// </summary>
        public class UpdateStockRequest
        {
            public string oldselloutstorage { get; set; }


            public string newselloutstorage { get; set; }

            public string branchcode { get; set; }
          
            public string skucode { get; set; }
     
            public string spucode { get; set; }
        }


        /// <summary>
        /// Returns failure when the sku has no stock row, when the local update affects no rows, or
        /// when the remote call fails; a remote failure leaves the local changes in place.
        /// </summary>
        [ServiceMethodExecuter()]
        public ServiceResult UpdateStock(dynamic dyc)
        {
            ServiceResult result = new ServiceResult();
            try
            {
                #region  获取参数
                var userInfo = LoginUserManager.Instance.UserEntity;
                // dyc.ToString() must produce JSON for this type; a null dyc throws and ends in
                // the catch block.
                UpdateStockRequest reqPlanUpdate = JsonConvert.DeserializeObject<UpdateStockRequest>(dyc.ToString());
                     
                // Example: a request without newselloutstorage sets the stored quantity to "0".
                string oldselloutstorage = reqPlanUpdate?.oldselloutstorage ?? "0";
                string newselloutstorage = reqPlanUpdate?.newselloutstorage ?? "0";
                string branchcode = reqPlanUpdate?.branchcode ?? "";//门店编码    
                string skucode = reqPlanUpdate?.skucode ?? "";//SKU编码
                string spucode = reqPlanUpdate?.spucode ?? "";//SPU编码
                #endregion
                #region 获取估清记录
                StockManager stockManager = new StockManager();
                // The row is looked up by sku alone; the request's branchcode is only passed to
                // the remote call.
                var newstock = stockManager.GetStockEntity(skucode);
                if (newstock ==null)
                {
                    result.ErrorMessge = "未查询到符合条件的估清记录";
                    result.errorCode = "1";
                    result.IsSuccess = false;
                    LogHelper.Info("未查询到符合条件的估清记录", "【商品沽清修改库存】");
                    return result;
                }
                #endregion
                int resultNum = 0;
                int resultNumDetail = 0;

                // This current-time stamp is stored on the row, so a later push of any type other
                // than "4" whose timestamp is earlier than this edit is rejected by the push
                // handler.
                var newTimestamp =Convert.ToString(DateUtils.ConvertDataTimeToLong(DateTime.Now));
                if (newstock != null)
                {
                    newstock.stockstatus = "1";
                    newstock.sellclearstorage = newselloutstorage;
                    newstock.updatetime = DateTime.Now;
                    newstock.timestamp = newTimestamp;
                    resultNum= stockManager.UpdateStockEntity(newstock);
                }

                // The search-index update has its own try block, so its failure is only logged; it
                // runs even when the stock update affected no rows.
                try
                {
                    SPUIndexManager spIndexManager = new SPUIndexManager();
                    spIndexManager.UpdateSellOutNum(skucode, newselloutstorage);
                }
                catch (Exception ex)
                {
                    LogHelper.Error("估清库存检索表修改失败:" + ex?.ToString(), "");
                }

                // The log row, the detail update and the remote call happen only when the stock
                // update reported affected rows.
                if (resultNum>0)
                {
                    StockLogManager stockLogManager = new StockLogManager();
                    StockLogEntity stockLogEntity = new StockLogEntity();
                    // Shop and branch for the log come from the logged-in user, not from the
                    // request.
                    stockLogEntity.shopcode = LoginUserManager.Instance.UserEntity.shopcode;
                    stockLogEntity.branchcode = LoginUserManager.Instance.UserEntity.branchcode;
                    stockLogEntity.spucode = spucode;
                    stockLogEntity.skucode = skucode;
                    stockLogEntity.sellclearstorage = newselloutstorage;
                    stockLogEntity.remarks = "原来的沽清的数量:" + oldselloutstorage + " 修改的新的沽清的数量:" + newselloutstorage;
                    stockLogEntity.usestatus = "3";
                    stockLogEntity.createtime = DateTime.Now;
                    stockLogEntity.updatetime = DateTime.Now;
                    // The insert's row count is not checked and does not affect the result.
                    stockLogManager.InsertStockLogEntity(stockLogEntity);
                    //StockDetailEntity
                    StockDetailManager stockDetailManager = new StockDetailManager();
                    var stockDetailEntity = stockDetailManager.GetStockEntityBySkucode(skucode);
                    // A detail row is only updated when it exists; this method never creates one.
                    if (stockDetailEntity !=null && stockDetailEntity.id>0)
                    {

                        stockDetailEntity.stockstatus = "1";
                        stockDetailEntity.sellclearstorage = newselloutstorage;
                        stockDetailEntity.updatetime = DateTime.Now;
                        resultNumDetail= stockDetailManager.UpdateStockDetailEntity(stockDetailEntity);
                    }
                    #region

                    LogHelper.Info("UpdateStock请求参数： " + JsonConvert.SerializeObject(reqPlanUpdate) + " ", "【商品沽清修改库存】");

                    EvderiaManager comManager = new EvderiaManager();
                    // Sends old and new quantity, the request's branchcode and the sku to the
                    // remote interface after the local tables were already changed.
                    var commResult = comManager.UpdateStock(oldselloutstorage, newselloutstorage, branchcode, skucode);

                    LogHelper.Info("UpdateStock 调用南京接口响应： " + JsonConvert.SerializeObject(commResult) + " ", "【商品沽清修改库存】");

                    // On a null or unsuccessful remote result this returns early and skips the
                    // final summary log.
                    if (commResult ==null || !commResult.IsSuccess)
                    {
                        result.ErrorMessge = "修改估清库存调用接口失败";
                        result.errorCode = "1";
                        result.IsSuccess = false;
                        return result;
                    }
                    #endregion

                    result.ErrorMessge = "商品估清修改库存成功";
                    // Success uses errorCode "0", unlike the push handler, which also uses "1" on
                    // success.
                    result.errorCode = "0";
                    result.IsSuccess = true;
                }
                else
                {
                    result.ErrorMessge = "商品估清修改库存失败";
                    result.errorCode = "1";
                    result.IsSuccess = false;
                }
                // Logs the outcome with both row counts; resultNumDetail stays 0 when the detail
                // row is missing.
                LogHelper.Info(string.Format("商品估清修改库存保存表响应 {0}  resultNum:{1} resultDetailNum:{2}", JsonConvert.SerializeObject(result), resultNum, resultNumDetail), "【商品沽清修改库存】");

                return result;
            }
            catch (Exception ex)
            {
                LogHelper.Error("UpdateStock响应： " + JsonConvert.SerializeObject(ex) + " ", "【商品沽清修改库存】");

                result.ErrorMessge = "商品估清修改库存异常";
                // Any exception, including a failed request parse or a manager error, returns
                // errorCode "1".
                result.errorCode = "1";
                result.IsSuccess = false;

                return result;
            }

        }
    }
 }
