/*
 * Answers whether a phone number is logging in to a shop branch for the first time. The service
 * logs the raw request and converts the dynamic input to FirstLogin. It rejects the request if the
 * shop code, branch code or phone is missing, then asks LoginFreeManager for a number and turns it
 * into a key. Any exception produces a failed result instead of propagating.
 */
using Newtonsoft.Json;
using System;
using FendaTec.Actions;
using FendaTec.Dao.DbManagers;
using FendaTec.Dao.LogDbContexts;
using FendaTec.Entity;
using FendaTec.Utils;

namespace FendaTec.Services.LoginExpand
{
    [ServiceMapper(Mapper = "getisfirstlogin")]
    public class GetIsFirstLoginService : ServiceSupplyLogic
    {
        private LoginContext loginContext = new LoginContext();

        private LoginFreeManager loginFreeManager = new LoginFreeManager();

        [ServiceMethodExecuter]
        [WatchNet]
        public ServiceResult GetIsFirstLogin(dynamic dyc)
        {
            var result = new ServiceResult();
            try
            {
                // The request is logged before validation, so rejected requests are also recorded.
                loginContext.SaveLog("1", string.Format("请求参数:{0}", JsonConvert.SerializeObject(dyc)), "getisfirstlogin");
                // Serializing the dynamic payload and deserializing it again yields a typed
                // FirstLogin; fields absent from the payload come out null.
                var dyo = JsonConvert.DeserializeObject<FirstLogin>(JsonConvert.SerializeObject(dyc));

                // Checks stop at the first empty field, so only one error message is reported.
                if (string.IsNullOrEmpty(dyo.shopcode))
                {
                    result.ErrorMessge = "shopcode为空";
                    result.IsSuccess = false;
                    LogHelper.Error("shopcode为空", "getisfirstlogin");
                    return result;
                }
                if (string.IsNullOrEmpty(dyo.branchcode))
                {
                    result.ErrorMessge = "店铺branchcode为空";
                    result.IsSuccess = false;
                    LogHelper.Error("店铺branchcode为空", "getisfirstlogin");
                    return result;
                }
                if (string.IsNullOrEmpty(dyo.phone))
                {
                    result.ErrorMessge = "手机号为空";
                    result.IsSuccess = false;
                    LogHelper.Error("手机号为空", "getisfirstlogin");
                    return result;
                }

                var resultData = loginFreeManager.GetIsLoginFirst(dyo);

                var response = new LoginFreeResponse();

                // A value of 1 or less gives key "1" and anything larger gives "2"; for example, 0
                // maps to "1" and 3 maps to "2".
                string data = resultData <= 1 ? "1" : "2";
                result.Data = new { Key = data };
                result.IsSuccess = true;
                result.ErrorMessge = "查询成功";
                return result;
            }
            catch (Exception ex)
            {
                // A failed result carries an empty LoginFreeResponse in Data, not the Key object
                // returned on success.
                result.Data = new LoginFreeResponse();
                result.IsSuccess = false;
                result.ErrorMessge = "获取是否首次登录异常";
                LogHelper.Error("获取是否首次登录异常", ex);
                return result;
            }

        }
    }

    public class FirstLogin
    {
        public string shopcode { get; set; }

        public string branchcode { get; set; }
        public string phone { get; set; }
    }
}
