/*
 * Saves a business-point log record sent as a dynamic object. The input is serialized to JSON and
 * read back as a BusinessPointLogEntity. The entity must have both shopcode and branchcode. The
 * server sets its creation time and sync status before BusinessPointLogContext stores it. The
 * outcome is reported in a ServiceResult. Validation failures and exceptions both set IsSuccess
 * true, so callers can tell them apart only by errorCode and ErrorMessge.
 */
using System;
using FendaTec.Actions;
using FendaTec.Entity;
using FendaTec.Dao.LogDbContexts;
using Newtonsoft.Json;
using FendaTec.Utils;

namespace FendaTec.Services.Loggers
{
    [ServiceMapper(Mapper = "businessPoint")]
    public class SaveBusinessPointLogServices
    {
        [ServiceMethodExecuter]
        public ServiceResult SaveBusinessPointLog(dynamic dyc)
        {
            ServiceResult svrResult = new ServiceResult();

            try
            {
                LogHelper.Info(string.Format("请求参数:{0}", JsonConvert.SerializeObject(dyc)), "SaveBusinessPointLog");

                //反序列化
                var logdata = JsonConvert.DeserializeObject<BusinessPointLogEntity>(JsonConvert.SerializeObject(dyc));

                // An empty shopcode or branchcode returns errorCode "1" with IsSuccess still true,
                // and nothing is saved.
                if (string.IsNullOrEmpty(logdata.shopcode))
                {
                    svrResult.errorCode = "1";
                    svrResult.ErrorMessge = "shopcode为空";
                    svrResult.IsSuccess = true;
                    return svrResult;
                }
                if (string.IsNullOrEmpty(logdata.branchcode))
                {
                    svrResult.errorCode = "1";
                    svrResult.ErrorMessge = "branchcode为空";
                    svrResult.IsSuccess = true;
                    return svrResult;
                }
                // Any createtime or SynStatus sent in the request is replaced with server values.
                logdata.createtime = DateTime.Now;
                logdata.SynStatus = "1";

                var result = new BusinessPointLogContext().SaveBusinessPointLog(logdata);
                // The row count decides the outcome: 1 gives "保存成功" and IsSuccess true, while 0
                // gives "保存失败" and IsSuccess false.
                string isAdd = result > 0 ? "成功" : "失败";

                svrResult.errorCode = "0";
                svrResult.ErrorMessge = "保存" + isAdd;
                svrResult.IsSuccess = result>0?true:false;
            }
            catch (Exception e)
            {
                // Any exception, including one from JSON conversion, is logged and then reported
                // with errorCode "0" and IsSuccess true.
                LogHelper.Error("SaveBusinessPointLog", e);//错误日志
                svrResult.errorCode = "0";
                svrResult.ErrorMessge = "埋点日志异常";
                svrResult.IsSuccess = true;//忽略错误
            }
            return svrResult;
        }
    }
}
