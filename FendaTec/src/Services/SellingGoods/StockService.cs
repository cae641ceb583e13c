using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using FendaTec.Actions;
using FendaTec.Dao;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Services.SellingGoods
{
    /// <summary>
    /// 同步估清库存:下载本门店全部估清商品(storagesellout.queryall),替换本地的估清库存和库存明细
    /// </summary>
    public class StockService
    {
        /// <summary>
        /// data.list的一项,字段同推送的估清变更
        /// </summary>
        private class SellOutStock
        {
            public string spucode { get; set; }
            public string skucode { get; set; }
            public string selloutstorage { get; set; }
            public string timestamp { get; set; }
        }

        [MicroMethod]
        public void Func()
        {
            try
            {
                dynamic result = JsonConvert.DeserializeObject(new EvderiaManager().QueryAllSku().Result);
                if (!"1".Equals(result.success.ToString()))
                {
                    throw new Exception(result.errorMsg.ToString());
                }
                List<SellOutStock> list = result.data == null || result.data.list == null ? new List<SellOutStock>() : result.data.list.ToObject<List<SellOutStock>>();
                var user = LoginUserManager.Instance.UserEntity;
                var stockManager = new StockManager();
                var stockDetailManager = new StockDetailManager();
                stockManager.DeleteStockEntity();
                stockDetailManager.DeleteStockDetailEntity();
                if (list.Count > 0)
                {
                    var now = DateTime.Now;
                    string timestamp = DateUtils.ConvertDataTimeToLong(now).ToString();
                    stockManager.InsertStockEntityList(list.Select(i => new StockEntity
                    {
                        shopcode = user.shopcode,
                        branchcode = user.branchcode,
                        spucode = i.spucode,
                        skucode = i.skucode,
                        sellclearstorage = i.selloutstorage,
                        stockstatus = "1",
                        createtime = now,
                        updatetime = now,
                        timestamp = i.timestamp ?? timestamp
                    }).ToList());
                    // 名称、规格、计价方式取自已下载的商品
                    var specs = new SPUManager().GetBasicCommoditySPUAndSKU(list.Select(i => i.skucode).ToList());
                    stockDetailManager.InsertStockListEntityList(list.Select(i =>
                    {
                        var detail = specs.FirstOrDefault(s => s.skucode == i.skucode) ?? new StockDetailEntity();
                        detail.shopcode = user.shopcode;
                        detail.branchcode = user.branchcode;
                        detail.spucode = i.spucode;
                        detail.skucode = i.skucode;
                        detail.sellclearstorage = i.selloutstorage;
                        detail.stockstatus = "1";
                        detail.createtime = now;
                        detail.updatetime = now;
                        return detail;
                    }).ToList());
                }
                LogHelper.Info("加载估清库存成功:" + list.Count);
            }
            catch (Exception ex)
            {
                LogHelper.Error("加载估清库存异常", ex);
            }
        }
    }
}
