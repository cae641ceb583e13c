/*
 * Serves the "GetSalePaydetailsByParams" call by serializing the incoming parameter back to JSON.
 * It passes that JSON to PayRecordDetailEntityManager for the logged-in user and returns its
 * payment details as Data.
 */
using Newtonsoft.Json;
using FendaTec.Actions;
using FendaTec.Config;
using FendaTec.Dao;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Utils;

namespace FendaTec.Services.Bill
{
    [ServiceMapper(Mapper = "GetSalePaydetailsByParams")]
    public class GetSalePaydetailsByParamsService
    {
        [ServiceMethodExecuter]
        public ServiceResult Action(object param)
        {
            var result = new ServiceResult();
            try
            {
                result.Data = new PayRecordDetailEntityManager(LoginUserManager.Instance.UserEntity).GetSalePayDetail(JsonConvert.SerializeObject(param));
                result.IsSuccess = true;
            }
            catch (System.Exception e)
            {
                result.errorCode = ErrorCode.SysError.GetHashCode().ToString();
                LogHelper.Error("GetSalePaydetailsByParams err", e);
            }
            return result;
        }
    }
}
