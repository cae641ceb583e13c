/*
 * Records which page an AI recognition request comes from. It reads the iscashierorprepackaged
 * value from the request and puts it on the shared RuntimeContext instance, where other code can
 * read it. The request is logged as JSON first. Any exception in these steps turns into a failed
 * result that carries the system error code.
 */
using System;
using Newtonsoft.Json;
using FendaTec.Actions;
using FendaTec.Common;
using FendaTec.Entity;
using FendaTec.Utils;



namespace FendaTec.Services.AI
{
    /// <summary>
    /// 设置ai识别来自哪个页面
    /// </summary>
    [ServiceMapper(Mapper = "setcashierorprepackageds")]
    public class CashierOrPrepackagedService : ServiceSupplyLogic
    {

        [ServiceMethodExecuter]
        public ServiceResult SetCashierorPrepackageds(dynamic dyc)
        {

            ServiceResult sr = new ServiceResult();

            try
            {
                LogHelper.Info($"SetCashierorPrepackageds请求参数： {JsonConvert.SerializeObject(dyc)} ", "【设置ai识别来自哪个页面】", false);


                string iscashierorprepackaged = "0";
                iscashierorprepackaged = dyc.iscashierorprepackaged;
                // This overwrites the previous setting for every later reader of
                // RuntimeContext.Instance.
                RuntimeContext.Instance.IsCashierOrPrepackaged = iscashierorprepackaged;


                sr.errorCode = "0";
                sr.IsSuccess = true;
                sr.ErrorMessge = $"保存成功";

                return sr;
            }
            catch (Exception)
            {
                sr.errorCode = FendaTec.Config.ErrorCode.SysError.GetHashCode().ToString();
                sr.IsSuccess = false;
                sr.ErrorMessge = $"保存失败请求参数为空";
                return sr;
            }



        }
    }
}
