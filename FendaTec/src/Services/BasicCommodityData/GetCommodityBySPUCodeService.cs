/*
 * Answers the "GetCommodityBySPUCode" call with commodity details for one SPU code, and only while
 * a user is logged in. It first loads the commodity record, then uses its commoditytype to choose
 * the detail query. Type "20" goes to the group-goods query and type "7" returns no data. Every
 * other type, or a missing record, goes to the ordinary commodity query.
 */
using System;
using SqlSugar;
using FendaTec.Config;
using FendaTec.Actions;
using FendaTec.Bizlogic;
using FendaTec.Dao;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Utils;
using Newtonsoft.Json;

namespace FendaTec.Services.BasicCommodityData
{
     /// <summary>
     /// 从POS端本地数据库获取商品数据
     /// </summary>
    [ServiceMapper(Mapper = "GetCommodityBySPUCode")]
    public class GetCommodityBySPUCodeService : ServiceSupplyLogic
    {
        /// <summary>
        /// Built together with the service object, so it receives the user entity current at
        /// construction, not the one current when Action runs.
        /// </summary>
        private SPUManager _spu=new SPUManager(LoginUserManager.Instance.UserEntity);
        [ServiceMethodExecuter]
        public ServiceResult Action(dynamic dyc)
        {
            ServiceResult result = new ServiceResult();
            try
            {
                if (LoginUserManager.Instance.Login)
                {
                    var valueRequest=  JsonConvert.DeserializeObject<GetCommodityBySPUCodeRequest>(dyc.ToString());
                    var spuCode = valueRequest.spuCode;
                    var commodityResult = _spu.GetCommodityBySPUCodeInner(spuCode);
                    if (commodityResult!=null)
                    {
                        switch (commodityResult.commoditytype)
                        {
                            case "7"://套餐
                                break;
                            case "20":
                                result.Data = _spu.GetGroupGoodsBySPUCodeJson(spuCode);
                                break;
                            case "0":
                            case "??":
                                result.Data = _spu.GetCommodityBySPUCodeJson(spuCode);
                                break;
                            default:
                                result.Data = _spu.GetCommodityBySPUCodeJson(spuCode);
                                break;
                        }
                    }
                    else
                    {
                        result.Data = _spu.GetCommodityBySPUCodeJson(spuCode);
                    }
                    
                }
                // Also reached when nobody is logged in, so that case reports success with no
                // data.
                result.IsSuccess = true;
            }
            catch (Exception ex)
            {
                result.errorCode = ErrorCode.SysError.GetHashCode().ToString();
                LogHelper.Error("GetCommodityBySPUCode err", ex);
            }
            return result;
        }
    }
    public class GetCommodityBySPUCodeRequest
    {
        public string spuCode;
    }
}
