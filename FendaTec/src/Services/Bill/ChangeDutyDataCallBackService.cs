/*
 * Pulls duty-shift data from the backend for the changeDutyDataCallBack call. It reads the
 * configured duty code and logs it, then passes it to ChangeDutyManager with the logged-in user's
 * shop code, branch code and user id. Success is set only when that pull returns without throwing;
 * otherwise a system error code is set and the exception is logged.
 */
using FendaTec.Actions;
using FendaTec.Config;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Services.Bill
{
    [ServiceMapper(Mapper = "changeDutyDataCallBack")]
    public class ChangeDutyDataCallBackService
    {
        /// <summary>
        /// 拉取后端方法
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [ServiceMethodExecuter]
        public ServiceResult Action(dynamic param)
        {
            var result = new ServiceResult();
            try
            {
                ChangeDutyManager changeDutyManager = new ChangeDutyManager();
                string changedutycode = changeDutyManager.GetChangeDutyConfig();
                LogHelper.Info("changedutycode：" + changedutycode, "班次号changeDutyDataCallBack拉取后端数据");
                // If there is no logged-in user entity, reading its fields throws and control goes
                // to the catch below.
                var user = LoginUserManager.Instance.UserEntity;
                changeDutyManager.GetChangedutyData(changedutycode, user.shopcode, user.branchcode, user.userid);
                result.IsSuccess = true;
            }
            catch (System.Exception e)
            {
                result.errorCode = ((int)ErrorCode.SysError).ToString();
                LogHelper.Error("changeDutyDataCallBack err", e);
            }
            return result;
        }
    }
}
