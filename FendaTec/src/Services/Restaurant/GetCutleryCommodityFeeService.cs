/*
 * Looks up the stored cutlery fee configuration and returns its JSON text parsed into a generic
 * object. Both outcomes set errorCode as well as IsSuccess: "1" when a record is found and "0"
 * when the query returns null.
 */
using FendaTec.Actions;
using FendaTec.Dao.DbManagers;
using FendaTec.Services.Restaurant.Request;
using FendaTec.Services.Restaurant.Response;
using FendaTec.Utils;
using Newtonsoft.Json;
using FendaTec.Entity;
using FendaTec.Models;

namespace FendaTec.Services.Restaurant
{
    [ServiceMapper(Mapper = "getCutleryCommodityFee")]
    /// <summary>
    /// 获取固定餐具配置信息
    /// </summary>
    public class GetCutleryCommodityFeeService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult Fun(object dyc)
        {
            ServiceResult serviceResult = new ServiceResult();
            CutleryCommodityFeeManager cutleryCommodityFeeManager = new CutleryCommodityFeeManager();
            CutleryCommodityFeeEntity cutleryCommodityFeeEntity = cutleryCommodityFeeManager.QueryCutleryCommodityFee();
            if (cutleryCommodityFeeEntity!=null)
            {
                // Deserializing without a target type yields a JSON token tree, so the stored
                // fields pass through unchanged. No try block surrounds this, so invalid stored
                // JSON throws out of Fun.
                object data = JsonConvert.DeserializeObject(cutleryCommodityFeeEntity.cutlerycommodityfeejson);
                serviceResult.Data = data;
                serviceResult.IsSuccess = true;
                serviceResult.errorCode = "1";
                serviceResult.ErrorMessge = "查询成功";
                return serviceResult;
            }
            serviceResult.errorCode = "0";
            serviceResult.ErrorMessge = "未获取到符合条件的记录";
            serviceResult.IsSuccess = false;
            return serviceResult;
        }
    }
}
