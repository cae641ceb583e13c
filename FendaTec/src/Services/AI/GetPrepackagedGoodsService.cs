/*
 * Answers a paged search for prepackaged goods. It logs the raw request and reads the paging,
 * keyword, category, group, pricing and batch values from the dynamic payload. It then passes them
 * to an SPUManager built for the logged-in user. The searchtype value picks one of four manager
 * queries, and that query's return becomes the result data. Any exception, including a payload
 * field that cannot convert to int, is logged and turned into a system error code.
 */
using System;

using Newtonsoft.Json;
using FendaTec.Actions;
using FendaTec.Bizlogic;
using FendaTec.Config;
using FendaTec.Dao;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Utils;

namespace FendaTec.Services.AI
{
    [ServiceMapper(Mapper = "getprepackagedgoods")]
    public class GetPrepackagedGoodsService: ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult GetPrepackagedGoods(dynamic dyc)
        {
            LogHelper.Info("GetPrepackagedGoods:" + JsonConvert.SerializeObject(dyc));

            var result = new ServiceResult();

            try
            {
                // A searchtype that matches no case below, including null, runs no query, so Data
                // stays unset while IsSuccess is still set true.
                string searchtype = dyc.searchtype;
                int pageIndex = dyc.pageindex;
                int pageSize = dyc.pagesize;
                string keyWord = dyc.keyword;
                int level = dyc.level;
                // These optional fields fall back to an empty string when null, or to "0" for
                // transmaingoods.
                string categoryCode = dyc?.categorycode??"";
                // This fixed group code goes only to the SPU and SKU queries; the fuzzy and exact
                // queries take pricing in its place.
                var groupCode = "1";
                string groupCode1 = dyc?.groupcode??"";
                string pricing = dyc?.pricing??"";
                string piliangDysc = dyc?.transmaingoods??"0";

                var manger = new SPUManager(LoginUserManager.Instance.UserEntity);

                switch (searchtype)
                {
                    case "":
                    case "spucode":
                    case "commodityname":
                    case "mnemonic":
                    case "saleprice":
                        result.Data = manger.GetPrepackagedCommodity(pageIndex, pageSize, keyWord, searchtype, level, categoryCode, groupCode, "", groupCode1, piliangDysc);
                        break;
                    case "barcode":
                    case "all":
                    case "accuratebarcode":
                        result.Data = manger.GetPrepackagedCommoditySKU(pageIndex, pageSize, keyWord, searchtype, level, categoryCode, groupCode, "", groupCode1, piliangDysc);
                        break;
                    case "fuzzymatching":
                        result.Data = manger.GetPrepackagedCommodityFuzzy(pageIndex, pageSize, keyWord, level, categoryCode, "", groupCode1, pricing, piliangDysc);
                        break;
                    case "exactmatching":
                        result.Data = manger.GetPrepackagedCommodityExact(pageIndex, pageSize, keyWord, level, categoryCode, "", groupCode1, pricing, piliangDysc);
                        break;
                }

                result.IsSuccess = true;
                
            }
            catch (Exception ex)
            {
                // The error code is the hash code of ErrorCode.SysError, written as a string.
                result.errorCode = ErrorCode.SysError.GetHashCode().ToString().ToString();
                LogHelper.Error("GetSellingGoods err", ex);
            }

            return result;
        }
    }
}
