/*
 * Returns the cutlery commodity fee read through CutleryCommodityFeeManager, without reading any
 * request input.
 */
using FendaTec.Actions;
using FendaTec.Dao.DbManagers;
using FendaTec.Entity;
using FendaTec.Models;

namespace FendaTec.Services.BasicCommodityData
{
    [ServiceMapper(Mapper = "querycutlerycommodityfee")]
    public class CutleryCommodityFeeService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult Fun(dynamic dyc)
        {
            var result = new ServiceResult();
            var manager = new CutleryCommodityFeeManager();
            var model = manager.QueryCutleryCommodityFee();
            // Only a null record counts as failure; this service reports errorCode "1" on success
            // and "0" when nothing was found.
            if (model != null)
            {
                result.Data = model;
                result.IsSuccess = true;
                result.errorCode = "1";
                result.ErrorMessge = "查询成功";
                return result;
            }
            else
            {
                result.errorCode = "0";
                result.ErrorMessge = "未获取到符合条件的记录";
                result.IsSuccess = false;
                return result;
            }
        }
    }
}
