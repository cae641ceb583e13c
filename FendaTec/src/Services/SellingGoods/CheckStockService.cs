/*
 * Checks whether the sell-out (估清) stock left for each requested SKU covers the quantity being
 * sold. The dynamic request is round-tripped through JSON into a typed CheckList. The matching
 * stock rows are then loaded by SKU code through StockManager, and each row is compared with its
 * request entry. The first row whose remaining stock is below the sale quantity ends the check
 * with a failure result that carries both numbers. Otherwise, and also when CheckList is missing
 * or empty, a success result with code "1" is returned, and any exception becomes a SysError
 * result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using FendaTec.Actions;
using FendaTec.Config;
using FendaTec.Dao;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Services.SellingGoods
{
    [ServiceMapper(Mapper = "CheckStock")]
    public class CheckStockService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult CheckStock(dynamic req)
        {
            ServiceResult serviceResult = new ServiceResult();

            try
            {
                // Serializing the dynamic request and deserializing it again turns it into the
                // typed CheckStockReult; a request without CheckList leaves that property null.
                string para = JsonConvert.SerializeObject(req);
                CheckStockReult reqPara = JsonConvert.DeserializeObject<CheckStockReult>(para);
                LogHelper.Info($"SetStock请求参数： {para} ", "【估清库存校验】");

                StockManager stockManager = new StockManager();

                if (reqPara != null && reqPara.CheckList != null && reqPara.CheckList.Count > 0)
                {

                    List<string> skucodes = reqPara.CheckList.Select(sku => sku.skucode).ToList() ?? new List<string>();

                    // Only SKUs that come back as stock rows are checked, so a requested SKU with
                    // no stock row is not looked at.
                    List<StockEntity> list = stockManager.GetStockEntityBySkuCode(skucodes);

                    if (list != null)
                    {
                        foreach (StockEntity stock in list)
                        {
                            // If the same skucode appears more than once in CheckList, only its
                            // first entry is compared.
                            StockPayloadRequest thisReq = reqPara.CheckList.Where(p => p.skucode == stock.skucode)?.FirstOrDefault() ?? new StockPayloadRequest();

                            if (thisReq != null)
                            {
                                //判断  估清库存（告罄余量） < 销售数量
                                if (System.Convert.ToDecimal(stock.sellclearstorage) < System.Convert.ToDecimal(thisReq.salenums))
                                {
                                    serviceResult.ErrorMessge = $"估清库存不足";
                                    serviceResult.errorCode = ErrorCode.DbError.GetHashCode().ToString().ToString();
                                    serviceResult.Data = new
                                    {
                                        totalRemain_YY = stock.sellclearstorage,
                                        salenums = thisReq.salenums,
                                        skucode = stock.skucode,
                                        unitcode = thisReq.unitcode
                                    };
                                    serviceResult.IsSuccess = false;
                                    LogHelper.Info($"SetStock验证： {serviceResult.ErrorMessge} ", "【估清库存校验】");
                                    return serviceResult;
                                }
                            }
                        }
                    }
                    else
                    {
                        serviceResult.ErrorMessge = $"未找到符合条件记录";
                        serviceResult.errorCode = ErrorCode.DbError.GetHashCode().ToString();
                        serviceResult.IsSuccess = false;
                    }
                }

                serviceResult.ErrorMessge = "验证成功";
                serviceResult.errorCode = "1";
                serviceResult.IsSuccess = true;
                LogHelper.Info($"SetStock验证： {serviceResult.ErrorMessge} ", "【估清库存校验】");
                return serviceResult;
            }
            catch (Exception ex)
            {
                LogHelper.Error($"CheckStock异常： {JsonConvert.SerializeObject(ex)} ", "【估清库存校验】");
                serviceResult.ErrorMessge = "估清库存校验异常";
                serviceResult.errorCode = ErrorCode.SysError.GetHashCode().ToString();
                serviceResult.IsSuccess = false;
                return serviceResult;
            }
        }

        /// <summary>
        /// Typed shape of the request body; only CheckList is read from it.
        /// </summary>
        class CheckStockReult
        {
            public List<StockPayloadRequest> CheckList { get; set; } 
        }
    }
}
