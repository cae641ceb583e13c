/*
 * Looks up a commodity from a scanned code, first reading it as a structured barcode by the
 * configured barcode styles and then falling back to the raw code. A structured code that yields
 * an inner barcode plus an amount or count returns the commodity with count and amount taken from
 * the code, marked barcodeType "0". Otherwise the raw code is looked up and returned with count
 * "1", marked barcodeType "1". An empty code fails, and an unknown code succeeds with no data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Actions;
using FendaTec.Core;
using FendaTec.Core.Container;
using FendaTec.Core.InterFaces;
using FendaTec.Dao;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Services.Commodity
{    
    [ServiceMapper(Mapper = "getCommodityByBarcode")]
    class GetCommodityByBarcodeService: ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult GetCommodityByBarcode(dynamic obj)
        {
            string skucode = obj.barcode;
            // When transmaingoods is absent the shop code defaults to "0" for both lookups.
            string shopCode = obj.transmaingoods??"0";
            if (string.IsNullOrEmpty(skucode))
            {
                return new ServiceResult() { IsSuccess = false, ErrorMessge = "条码为空或不存在" };
            }
            LogHelper.Info("GetCommodityByBarcode:" + skucode,"",false);      
            //商品码
            List<BarcodeStyleEntity> barcodeStyleEntities = RootFac.Root.GetService<ILinkMaps>().GetBarcodeStyles();
            BarcodeEntity be = BarcodeResolver.Resolvebarcode(skucode, barcodeStyleEntities);            
            SKUManager skuDao = new SKUManager(LoginUserManager.Instance.UserEntity);
            if(be!=null&&!string.IsNullOrEmpty(be.barcode))
            {
                // A parsed code with neither amount nor count, or whose inner barcode finds no
                // commodity, falls through to the raw-code lookup below.
                if(!string.IsNullOrEmpty(be.amount)||!string.IsNullOrEmpty(be.count))
                {
                       var commodityentity = skuDao.GetCommodityByBarcode(be.barcode, shopCode);
                       if (commodityentity != null)
                       {
                           LogHelper.Info(string.Format("条码：{0}，金额：{1}，重量：{2}，数量：{3},单价：{4}", be.barcode, be.amount, be.weight, be.count, be.unitprice));
 
                           // Pricing "1" on the first SKU means the embedded weight is returned as
                           // the count; other pricing values return the embedded count field
                           // instead.
                           if ("1".Equals(commodityentity.recskulist.First().pricing))
                           {
                               if (string.IsNullOrEmpty(be.amount)&&!string.IsNullOrEmpty(be.unitprice))
                                   be.amount = (float.Parse(be.unitprice) * float.Parse(be.weight))+"";
                               return new ServiceResult()
                               {
                                   Data = new { spu = commodityentity, count = be.weight, amount = be.amount,barcodeType="0" }
                               };
                           }
                           else
                           {
                               if (string.IsNullOrEmpty(be.amount) && !string.IsNullOrEmpty(be.unitprice))
                                   be.amount = (float.Parse(be.unitprice) * float.Parse(be.count)) + "";
                               return new ServiceResult()
                               {
                                   Data = new { spu = commodityentity, count = be.count, amount = be.amount , barcodeType = "0" }
                               };
                           }
                       }
                    
                }
            }
            var spuEntity = skuDao.GetCommodityByBarcode(skucode, shopCode);
            if (spuEntity!=null )
            {
                // With several SKUs no single price applies, so amount is left out; a single SKU
                // supplies its own saleprice.
                if(spuEntity.recskulist.Count>1)
                {
                    return new ServiceResult()
                        {
                            Data = new { spu = spuEntity, count="1" ,barcodeType = "1" }
                        };
                }
                else
                    return new ServiceResult()
                    {
                        Data = new { spu = spuEntity, count = "1", amount = spuEntity.recskulist.First().saleprice , barcodeType = "1" }
                    };
                
            }
            else
            {
                LogHelper.Info("未找到商品");
                return new ServiceResult() {IsSuccess = true};
            }
        }
    }
}
