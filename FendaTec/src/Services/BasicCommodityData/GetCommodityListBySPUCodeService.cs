/*
 * Looks up the SPU entries under the given spuCode and returns their commodity details, but only
 * for a logged-in user. Entries with commoditytype "20" are fetched as group goods and the others
 * as ordinary commodities, through two separate SPUManager calls, and the two results are joined
 * into one list. Entries of type "7" are left out of both calls. Any exception is logged and
 * reported through errorCode, and IsSuccess is not set in that case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Actions;
using FendaTec.Models;
using FendaTec.Config;
using FendaTec.Dao;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Utils;

namespace FendaTec.Services.BasicCommodityData
{
   /// <summary>
   /// 通过spucode取商品列表
   /// </summary>
    [ServiceMapper(Mapper = "getcommoditylistbyspucode")]
    public  class GetCommodityListBySPUCodeService:ServiceSupplyLogic
    {
        /// <summary>
        /// spu dao
        /// </summary>
        SPUManager _spu = new SPUManager(LoginUserManager.Instance.UserEntity);

        /// <summary>
        /// 执行方法
        /// </summary>
        [ServiceMethodExecuter]
        public ServiceResult Action(dynamic dyc)
        {
            var result = new ServiceResult();
            try
            {
                // When no user is logged in, the method still sets IsSuccess to true but leaves
                // Data unset.
                if (LoginUserManager.Instance.Login)
                {
                   var spuCode= (string)dyc.spuCode;
                   LogHelper.Info("spuCode:" + spuCode,"getcommoditylistbyspucode");
                   
                   var spuList = _spu.GetCommodityBySPUCodeInnerList(spuCode);

                   if (spuList.Count > 0)
                   {
                       var rest = new List<SPUEntity>();
                       // Selects only the type "20" codes, which are the group goods.
                       var GroupGoodsSPUCodeList =spuList.Where(p => p.commoditytype != "7" &&
                                                                     p.commoditytype == "20").Select(t => t.spucode).ToList();
                       if (GroupGoodsSPUCodeList.Count > 0)
                       {
                           rest.AddRange(_spu.GetGroupGoodsListBySPUCodeJson(GroupGoodsSPUCodeList));
                       }

                       // Every remaining type except "7" and "20" goes through the ordinary
                       // commodity query.
                       var CommodityListSPUCode = spuList.Where(p => p.commoditytype != "7" &&
                                                                     p.commoditytype != "20").Select(t => t.spucode).ToList();

                       if (CommodityListSPUCode.Count > 0)
                       {
                           rest.AddRange(_spu.GetCommodityListBySPUCodeJson(CommodityListSPUCode));
                       }
                       // Group goods come first in the list, followed by the ordinary commodities.
                       // When spuList is empty, Data stays unset.
                       result.Data = rest;
                   }
                }
                result.IsSuccess = true;
            }
            catch (Exception e)
            {
                result.errorCode = ErrorCode.SysError.GetHashCode().ToString();
                LogHelper.Error("getcommoditylistbyspucode err",e);
            }
            return result;
        }
    }
}
