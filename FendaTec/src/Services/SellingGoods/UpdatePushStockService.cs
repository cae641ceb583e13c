/*
 * Applies pushed sell-out stock messages to the local stock, stock detail and stock log tables.
 * The raw request is parsed as a message envelope whose messageextras field holds a JSON array of
 * stock entries. Entries are handled one at a time and each is written before the next is read.
 * Type "99" zeroes every stock row of the logged-in user's branch, along with matching detail rows
 * and new log rows. Any other type updates the sku's stock row, or creates it if missing, unless
 * the stored timestamp is newer. A stale timestamp, an empty branch or an exception ends the whole
 * call, and the writes made for earlier entries stay in place.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec;
using FendaTec.Actions;
using FendaTec.Config;
using FendaTec.Dao;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Services.SellingGoods
{
    [ServiceMapper(Mapper = "UpdatePushStock")]
    public class UpdatePushStockService
    {

        /// <summary>
        /// Main managers for lookups and most writes; the create and clear paths below also make
        /// extra StockManager, StockLogManager and StockDetailManager instances of their own.
        /// </summary>
        private StockManager stockManager = new StockManager();
        private StockDetailManager stockDetailMgr = new StockDetailManager();
        private StockLogManager stockLogMgr = new StockLogManager();

        /// <summary>
        /// One entry of the JSON array in messageInfo.messageextras; all values arrive as strings,
        /// and timestamp must be numeric because it is parsed with Convert.ToInt64.
        /// </summary>
        private class PusStock
        {
            public string spucode { get; set; }

            public string skucode { get; set; }

            public string nums { get; set; }
           // 更新类型,1修改,2删除,3新增,99清空
            public string type { get; set; }  
            public string timestamp { get; set; }

            /// <summary>
            /// Quantity copied into sellclearstorage on the stock, detail and log rows, except on
            /// type "4", where those rows get "0" instead.
            /// </summary>
            public string selloutstorage { get; set; }
            
        }


        /// <summary>
        /// Envelope of a pushed message; the handler reads only messageextras, while the rest
        /// appears only in the raw request log.
        /// </summary>
        private class messageInfo
        {
            public string messageservicename { get; set; }
            public string platformtype { get; set; }
            public string messagetitle { get; set; }
            public string deviceno { get; set; }
            public string userid { get; set; }
            public string messageservicecode { get; set; }
            public string messageextras { get; set; }
        }

        /// <summary>
        /// Returns a ServiceResult for the whole push. It stops at the first entry that is stale,
        /// or at a type "99" entry whose branch has no rows, so the outcome reflects only where
        /// processing stopped.
        /// </summary>
        [ServiceMethodExecuter()]
        public ServiceResult UpdatePushStock(string req)
        {
            ServiceResult result = new ServiceResult();
            try
            {
                // A request of "null" deserializes to null, so the messageextras check below
                // throws and the catch block returns a system-error result.
                var receiveMessageInfo = JsonConvert.DeserializeObject<messageInfo>(req);

                LogHelper.Info("UpdatePushStock请求参数： " + req + " ", "【推送更新估清库存】");

                // An empty or missing payload fails before any database access.
                if (string.IsNullOrEmpty(receiveMessageInfo.messageextras))
                {
                    result.ErrorMessge = "库存更新或修改消息为空";
                    result.errorCode = "1";
                    result.IsSuccess = false;
                    LogHelper.Info("UpdatePushStock消息为空 ： " + JsonConvert.SerializeObject(result) + " ", "【推送更新估清库存】");

                    return result;
                }
                // Deserializing "null" yields a null list and "[]" an empty one; both skip the
                // loop and reach the success result.
                var stockList = JsonConvert.DeserializeObject<List<PusStock>>(receiveMessageInfo.messageextras);
                if (stockList != null && stockList != null && stockList.Count>0)
                {
                    // Sku codes of the whole push, built once, used to fetch SPU/SKU basics when a
                    // detail row must be created.
                    var skuList =
                        stockList.Select(sku => sku.skucode).ToList() ?? new List<string>();
                   
                    // Each entry is committed as soon as it is handled, so an early return for a
                    // later entry cannot undo what was already written.
                    foreach (var itemreult in stockList)
                    {
                        // stockResult decides between the update path and the create path;
                        // stockDetailResult is only used on the update path.
                        var stockResult = stockManager.GetStockEntity(itemreult.skucode);
                        var stockDetailResult = stockDetailMgr.GetStockEntityBySkucode(itemreult.skucode);
                        // Row counts returned by the managers; they only feed the summary log
                        // line.
                        int resultNum = 0;
                        int resultNumlog = 0;
                        int resultDetailNum = 0;
                        // These lists are fresh for every entry and only the "99" branch fills
                        // them, so each "99" entry saves its own batch.
                        List<StockEntity> updateList = new List<StockEntity>();
                        List<StockLogEntity> updateloglist = new List<StockLogEntity>();
                        List<StockDetailEntity> stockDetailEntityList = new List<StockDetailEntity>();
                        // A null timestamp converts to 0 and a non-numeric one throws, which ends
                        // the call in the catch block.
                        DateTime requesttimestamp = DateUtils.ConvertLongToDateTime(Convert.ToInt64(itemreult.timestamp));
                        if (itemreult.type != "99")
                        {
                            // A row counts as existing only when it is found and has a positive
                            // id.
                            if (stockResult != null && stockResult.id>0)
                            {
                                #region 逐条修改商品沽清 修改库存
                                //当前商品沽清数据库的时间戳
                                var stockTimestamp = DateUtils.ConvertLongToDateTime(Convert.ToInt64(stockResult.timestamp));
                                //如果数据库时间戳大于当前时间戳 则跳出
                                 if (stockTimestamp > requesttimestamp && itemreult.type != "4")
                                {
                                    // Returning here skips every remaining entry; equal timestamps
                                    // are not rejected because the test is strictly greater.
                                    result.ErrorMessge = "库存更新失败";
                                    result.errorCode = "1";
                                    result.IsSuccess = false;
                                    LogHelper.Info(string.Format("UpdatePushStock更新失败： 数据库时间{0}大于请求时间 {1}", stockTimestamp, requesttimestamp), "【推送更新估清库存】");
                                    return result;
                                }
                                 // Type "4" forces quantity "0" and status "2"; any other type
                                 // stores selloutstorage with status "1". The push's timestamp is
                                 // stored unless it is older than the stored one, so any later push
                                 // stamped earlier than it is rejected by the check above.
                                 stockResult.updatetime = DateTime.Now;
                                 stockResult.sellclearstorage = itemreult.type=="4"? "0":itemreult.selloutstorage;
                                 stockResult.stockstatus = itemreult.type == "4" ? "2" : "1";
                                 if (requesttimestamp >= stockTimestamp)
                                     stockResult.timestamp = itemreult.timestamp;
                                 resultNum = stockManager.UpdateStockEntity(stockResult);
                                StockLogEntity stockLogEntity = new StockLogEntity();
                                // Shop and branch come from the logged-in user, not from the stock
                                // row; a missing user entity throws and ends in the catch block.
                                stockLogEntity.shopcode = LoginUserManager.Instance.UserEntity.shopcode;
                                stockLogEntity.branchcode = LoginUserManager.Instance.UserEntity.branchcode;
                                stockLogEntity.spucode = itemreult.spucode;
                                stockLogEntity.skucode = itemreult.skucode;
                                stockLogEntity.sellclearstorage = itemreult.type == "4" ? "0" : itemreult.selloutstorage;
                                // usestatus "3" marks an update log; the create path below writes
                                // "1".
                                stockLogEntity.usestatus = "3";
                                stockLogEntity.createtime = DateTime.Now;
                                stockLogEntity.updatetime = DateTime.Now;
                                // The remark always quotes the pushed selloutstorage; for a type
                                // "4" push carrying "5", the row stores "0" but the remark still
                                // says 5.
                                stockLogEntity.remarks = "推送库存修改为" + itemreult.selloutstorage;
                                 resultNumlog = stockLogMgr.InsertStockLogEntity(stockLogEntity);

                                // The update path only updates an existing detail row and never
                                // creates one.
                                if (stockDetailResult !=null && stockDetailResult.id>0)
                                {
                                    stockDetailResult.stockstatus = itemreult.type == "4" ? "2" : "1";
                                    stockDetailResult.sellclearstorage = itemreult.type == "4" ? "0" : itemreult.selloutstorage;
                                    stockDetailResult.updatetime = DateTime.Now;
                                     resultDetailNum = stockDetailMgr.UpdateStockDetailEntity(stockDetailResult);
                                }
                                #endregion
                            }
                            else
                            {
                                // A type "4" entry for a sku with no stock row writes nothing; all
                                // three counters stay 0, the summary logs three failures, and the
                                // loop continues.
                                if (itemreult.type != "4")
                                {
                                    // Re-reads the sku; if a row is now found it is overwritten
                                    // with the pushed timestamp without the stale check, otherwise
                                    // a new row is inserted.
                                    var itemstock = stockManager.GetStockEntity(itemreult.skucode);
                                    if (itemstock != null && itemstock.id > 0)
                                    {
                                        itemstock.updatetime = DateTime.Now;
                                        itemstock.sellclearstorage = itemreult.selloutstorage;
                                        itemstock.stockstatus = "1";
                                        itemstock.timestamp = itemreult.timestamp;
                                        resultNum = stockManager.UpdateStockEntity(itemstock);
                                    }
                                    else
                                    {
                                        StockEntity stockEntityAdd = new StockEntity();
                                        stockEntityAdd.shopcode = LoginUserManager.Instance.UserEntity.shopcode;
                                        stockEntityAdd.branchcode = LoginUserManager.Instance.UserEntity.branchcode;
                                        stockEntityAdd.spucode = itemreult.spucode;
                                        stockEntityAdd.skucode = itemreult.skucode;
                                        stockEntityAdd.sellclearstorage = itemreult.selloutstorage;
                                        stockEntityAdd.stockstatus = "1";
                                        stockEntityAdd.createtime = DateTime.Now;
                                        stockEntityAdd.updatetime = DateTime.Now;
                                        // A new row takes the push's timestamp, so later pushes
                                        // for this sku are compared against it.
                                        stockEntityAdd.timestamp = itemreult.timestamp;
                                        resultNum = stockManager.AddStockEntity(stockEntityAdd);
                                    }

                                    // This log uses usestatus "1" even when the re-read above
                                    // found and updated a row instead of inserting one.
                                    StockLogManager logMGr = new StockLogManager();
                                    StockLogEntity stockLogEntity = new StockLogEntity();
                                    stockLogEntity.shopcode = LoginUserManager.Instance.UserEntity.shopcode;
                                    stockLogEntity.branchcode = LoginUserManager.Instance.UserEntity.branchcode;
                                    stockLogEntity.spucode = itemreult.spucode;
                                    stockLogEntity.skucode = itemreult.skucode;
                                    stockLogEntity.sellclearstorage = itemreult.selloutstorage;
                                    stockLogEntity.usestatus = "1";
                                    stockLogEntity.createtime = DateTime.Now;
                                    stockLogEntity.updatetime = DateTime.Now;
                                    stockLogEntity.remarks = "推送修改暂无记录新增库存";

                                    resultNumlog = logMGr.InsertStockLogEntity(stockLogEntity);

                                    #region
                                    // Reads the detail row for this sku to decide between updating
                                    // it and inserting a new one.
                                    var stockDetailEntity = stockDetailMgr.GetStockEntityBySkucode(itemreult.skucode);
                                    StockDetailManager stockDetailManagerSPUManager = new StockDetailManager();
                                    var stockDetailEntityresult = stockDetailManagerSPUManager.GetStockEntityBySkucode(itemreult.skucode);

                                    // Basics for the whole batch are fetched each time this path
                                    // runs and then filtered to the current sku; an unmatched sku
                                    // falls back to an empty entity, so the descriptive fields
                                    // copied below stay at their defaults.
                                    var speclist = new SPUManager().GetBasicCommoditySPUAndSKU(skuList)
                                        .Where(p => p.skucode == itemreult.skucode).FirstOrDefault() ?? new StockDetailEntity(); //获取已经下载的 
                                    var specinterface = speclist;

                                    // An existing detail row only gets status "1", the new
                                    // quantity and a new update time; its descriptive fields are
                                    // left alone.
                                    if (stockDetailEntity !=null && stockDetailEntity.id>0)
                                    {
                                        stockDetailEntity.stockstatus = "1";
                                        stockDetailEntity.sellclearstorage = itemreult.selloutstorage;
                                        stockDetailEntity.updatetime = DateTime.Now;
                                        resultDetailNum = stockDetailMgr.UpdateStockDetailEntity(stockDetailEntity);
                                    }
                                    else
                                    {
                                        // A new detail row copies unit, commodity name, spec
                                        // level, three spec name/value pairs and pricing from the
                                        // matched basics.
                                        StockDetailEntity stockDetails = new StockDetailEntity();

                                        stockDetails.shopcode = LoginUserManager.Instance.UserEntity.shopcode;
                                        stockDetails.branchcode = LoginUserManager.Instance.UserEntity.branchcode;
                                        stockDetails.spucode = itemreult.spucode;
                                        stockDetails.skucode = itemreult.skucode;
                                        stockDetails.sellclearstorage = itemreult.selloutstorage;
                                        stockDetails.stockstatus = "1";
                                        stockDetails.unitname = specinterface.unitname;
                                        stockDetails.commodityname = specinterface.commodityname;
                                        stockDetails.speclevel = specinterface.speclevel;
                                        stockDetails.createtime = DateTime.Now;
                                        stockDetails.updatetime = DateTime.Now;
                                        stockDetails.specname01 = specinterface.specname01;
                                        stockDetails.specname02 = specinterface.specname02;
                                        stockDetails.specname03 = specinterface.specname03;
                                        stockDetails.specvalue01 = specinterface.specvalue01;
                                        stockDetails.specvalue02 = specinterface.specvalue02;
                                        stockDetails.specvalue03 = specinterface.specvalue03;
                                        stockDetails.pricing = specinterface.pricing;

                                        resultDetailNum = stockDetailManagerSPUManager.AddStockDetailEntity(stockDetails);


                                    }
                                    #endregion
                                }
                            }
                            string resultStr = string.Empty;

                            // Example: stock updated (1), log inserted (1), no detail row (0)
                            // gives "库存更新成功 库存日志更新成功 库存明细更新失败".
                            resultStr = resultNum > 0 ? "库存更新成功" : "库存更新失败";
                            resultStr += resultNumlog > 0 ? " 库存日志更新成功" : " 库存日志更新失败";
                            resultStr += resultDetailNum > 0 ? " 库存明细更新成功" : " 库存明细更新失败";
                            LogHelper.Info("本地库存冗余表 " + resultStr, "【推送更新估清库存】");
                        }
                        else//清空商品估清数据
                        {
                            //更新类型*1修改*2删除*3新增*99清空
                            {
                                // Always true here, because the outer else is reached only for
                                // type "99".
                                if (itemreult.type == "99")
                                {
                                    #region 
                                    // Clearing covers the whole branch of the logged-in user; the
                                    // entry's spucode and skucode are not used.
                                    var userInfo = LoginUserManager.Instance.UserEntity;
                                    StockManager stockManagers = new StockManager();
                                    var deleteResult = stockManagers.GetStockEntityByBranchcode(userInfo.branchcode);
                                    // An empty branch fails the call and skips the remaining
                                    // entries, while earlier entries stay written.
                                    if(deleteResult == null || deleteResult.Count <= 0)
                                    {
                                        result.ErrorMessge = "未获取到符合条件的估清记录";
                                        result.errorCode = "1";
                                        result.IsSuccess = false;
                                        return result;
                                    }
                                    List<string> skuLis = deleteResult.Select(sku => sku.skucode).ToList() ?? new List<string>();

                                    // Detail rows for all the branch's skus are fetched in one
                                    // query and matched in memory inside the loop.
                                    var deleteDetailResult = stockDetailMgr.GetStockListInfo(skuLis);

                                    foreach (var deleteItem in deleteResult)
                                    {

                                        // Quantity goes to "0" and status to "2", but timestamp is
                                        // not touched, so later pushes are still checked against
                                        // the last stored push time.
                                        deleteItem.sellclearstorage = "0";
                                        deleteItem.stockstatus = "2";
                                        deleteItem.updatetime = DateTime.Now;
                                        updateList.Add(deleteItem);

                                        StockLogManager deleteLogMgr = new StockLogManager();
                                        StockLogEntity stockLogEntity = new StockLogEntity();
                                        // Unlike the single-entry paths, shop and branch here come
                                        // from the stock row itself.
                                        stockLogEntity.shopcode = deleteItem.shopcode;
                                        stockLogEntity.branchcode = deleteItem.branchcode;
                                        stockLogEntity.spucode = deleteItem.spucode;
                                        stockLogEntity.skucode = deleteItem.skucode;
                                        stockLogEntity.sellclearstorage = "0";
                                        stockLogEntity.remarks = "删除沽清商品成功,将原有库存清零";
                                        stockLogEntity.usestatus = "3";
                                        stockLogEntity.createtime = DateTime.Now;
                                        stockLogEntity.updatetime = DateTime.Now;
                                        updateloglist.Add(stockLogEntity);

                                        // The fallback entity has no skucode, so the check below
                                        // skips skus that have no detail row.
                                        var updateDetailList = deleteDetailResult.Where(p => p.skucode == deleteItem.skucode).FirstOrDefault() ?? new StockDetailEntity();
                                        if (updateDetailList !=null && !string.IsNullOrEmpty(updateDetailList.skucode))
                                        {
                                            updateDetailList.stockstatus = "2";
                                            updateDetailList.sellclearstorage = "0";
                                            updateDetailList.updatetime = DateTime.Now;
                                            stockDetailEntityList.Add(updateDetailList);
                                        }

                                    }
                                    #endregion  
                                }

                                #region 保存
                                string resultStr = string.Empty;

                                // Each batch is saved only when it holds rows; if nothing was
                                // collected, resultStr stays empty in the log.
                                if (updateList != null && updateList.Count > 0)
                                {
                                    int r = stockManager.UpdateStockList(updateList);
                                    resultStr = r > 0 ? "库存更新成功" : "库存更新失败";
                                }
                                if (updateloglist != null && updateloglist.Count > 0)
                                {

                                    int rslog = stockLogMgr.InsertStockLogList(updateloglist);

                                    resultStr += rslog > 0 ? " 库存日志更新成功" : " 库存日志更新失败";
                                }
                                if (stockDetailEntityList != null && stockDetailEntityList.Count > 0)
                                {
                                    int rsDetail = stockDetailMgr.UpdateStockListEntity(stockDetailEntityList);
                                    resultStr += rsDetail > 0 ? " 库存明细更新成功" : " 库存明细更新失败";
                                }

                                LogHelper.Info("本地库存冗余表 " + resultStr, "【推送更新估清库存】");
                                #endregion
                            }
                        }
                    }
                    
                }
                // Reached after the loop completes or when the list is null or empty; errorCode
                // "1" matches the failure results, so only IsSuccess tells them apart.
                result.ErrorMessge = "库存更新成功";
                result.errorCode = "1";
                result.IsSuccess = true;
                LogHelper.Info("UpdatePushStock最终响应： " + JsonConvert.SerializeObject(result) + " ", "【推送更新估清库存】");


                return result;
            }
            catch (System.Exception ex)
            {
                // Any exception (parse errors, a missing user entity, a manager failure) lands
                // here, after earlier entries have already been written.
                LogHelper.Error("UpdatePushStock异常： " + JsonConvert.SerializeObject(ex) + " ", "【推送更新估清库存】");

                result.ErrorMessge = "推送更新估清库存异常";
                // The error code is the hash code of ErrorCode.SysError converted to a string.
                result.errorCode = ErrorCode.SysError.GetHashCode().ToString().ToString();
                result.IsSuccess = false;

                return result;
            }

        }
    }
}
