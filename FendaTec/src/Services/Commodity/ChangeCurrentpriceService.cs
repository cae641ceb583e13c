/*
 * Changes the sale price of a commodity from a request carrying SPU code, SKU code, price, unit
 * code and unit level. The SPU record's price is set first. Then the SKU record is loaded and,
 * depending on the unit level, either its own price or the price inside entries of its JSON
 * unit-code list is changed. Any exception is logged and turned into a system-error result.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using FendaTec.Actions;
using FendaTec.Config;
using FendaTec.Dao;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Services.SellingGoods;
using FendaTec.Utils;

namespace FendaTec.Services.Commodity
{
    [ServiceMapper(Mapper = "changecurrentprice")]
    public class ChangeCurrentpriceService
    {
        [ServiceMethodExecuter]
        public ServiceResult Action(dynamic param)
        {
            ServiceResult result = new ServiceResult();
            try
            {
                // The SPU is looked up by the spucode field although the local is named skuid.
                string skuid = param.spucode;
                string skucode = param.skucode;
                string nowPrice = param.price;
                string unitcode = param.unitcode;
                string unitLevel = param.unitlevel;
                SPUManager dao = new SPUManager(LoginUserManager.Instance.UserEntity);
                SPUEntity entity = dao.GetspuEntity(skuid);
                if (entity != null)
                {
                    entity.saleprice = nowPrice;
                    // When the SKU is found below, its update overwrites this IsSuccess, so the
                    // SKU save decides the result in that case.
                    result.IsSuccess = dao.UpdateOneSPU(entity);
                }
                SKUManager skuDao = new SKUManager(LoginUserManager.Instance.UserEntity);
                SKUEntity skuEntity = skuDao.GetskuEntity(skucode);
                if (skuEntity != null)
                {
                    // The SKU's own price is changed only when the price is not for a unit code.
                    if (unitLevel != "1")
                    {
                        skuEntity.saleprice = nowPrice;
                    }
                    //如果改价的商品是单位码类型的，则先查询出当前单位码的信息，修改该单位码的销售价格并保存
                    if (skuEntity != null && 
                        unitLevel=="1" && //判断是单位码
                        !string.IsNullOrEmpty(skuEntity.unitcodesconfig) //存放单位码的字段不为空 
                        ) 
                    {

                        // For example, a list holding unit codes A and B with unitcode B changes
                        // only B's saleprice, and the whole list is then serialized back into the
                        // field.
                        List<UnitCodesConfigModel> nowUnitCodesConfig = Newtonsoft.Json.JsonConvert.DeserializeObject<List<UnitCodesConfigModel>>(skuEntity.unitcodesconfig);
                        if (nowUnitCodesConfig!=null && nowUnitCodesConfig.Count > 0)
                        {
                            foreach (var item in nowUnitCodesConfig)
                            {
                                if (item.unitcode == unitcode)
                                {
                                    item.saleprice = nowPrice;
                                }
                            }
                            skuEntity.unitcodesconfig = Newtonsoft.Json.JsonConvert.SerializeObject(nowUnitCodesConfig);
                        }
                    }
                    // The SKU is saved even when its unit-code list was empty or had no matching
                    // entry.
                    result.IsSuccess = skuDao.UpdateOneSKU(skuEntity);
                }
            }
            catch (Exception ex)
            {
                // Errors from the lookups, JSON parsing or saving all end here with the system
                // error code.
                result.errorCode = ErrorCode.SysError.GetHashCode().ToString();
                result.IsSuccess = false;
                LogHelper.Error("changecurrentprice err:", ex);
            }
            return result;
        }
    }
}
