/*
 * Cancels a terminal payment. The raw request is logged, parsed, and its ticket and order codes
 * are used to look up a stored payment detail. Records of some pay types are deleted directly. For
 * the pay types handled remotely, the order is cancelled through EvderiaManager first, and the
 * record is deleted only if that call succeeds.
 */
using Newtonsoft.Json;
using System;
using FendaTec.Actions;
using FendaTec.Dao;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Services.Restaurant.Request;
using FendaTec.Utils;

namespace FendaTec.Services.Restaurant
{
    [ServiceMapper(Mapper = "cancelTerminalPay")]
    public class CancelTerminalPayService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult Fun(object obj)
        {
            LogHelper.AddTableLog("cancelTerminalPay", obj.ToString());
            var dao = new PayDetailEntityManager();
            ServiceResult result = new ServiceResult();
            TerminalPayRequest request = JsonConvert.DeserializeObject<TerminalPayRequest>(obj.ToString());
            var PayDetailEntity = dao.GetPayDetailEntity(request.ticketcode, request.apiordercode);

            // If no payment detail matches, both branches are skipped and the call still reports
            // success.
            if (PayDetailEntity != null)
            {
                if (PayDetailEntity.codetype == "2" || PayDetailEntity.paytypecode == "60000")
                {
                    dao.Delete(PayDetailEntity);
                }
            }


            if (PayDetailEntity != null)
            {
                if (PayDetailEntity.paytypecode == "60501" || PayDetailEntity.paytypecode == "60301")
                {
                    // .Result blocks until the remote cancel finishes, and the reply is read
                    // dynamically.
                    dynamic res = JsonConvert.DeserializeObject(new EvderiaManager().TerminalCancelOrder(request.ticketcode, request.apiordercode, request.cancelapiordercode).Result);
                    // success is compared as text, so a numeric 1 and the string "1" both count as
                    // success.
                    if (!"1".Equals(res.success.ToString()))
                    {
                        LogHelper.Error(string.Format("TerminalCancelOrder异常： {0} ", res.errorMsg.ToString()), "【TerminalCancelOrder】", false);
                        result.IsSuccess = false;
                        result.ErrorMessge = (string)res.errorMsg.ToString();
                        return result;
                    }
                    // Deleting only after a confirmed remote cancel keeps the local record while
                    // the terminal order is still active.
                    dao.Delete(PayDetailEntity);
                }

            }
            result.IsSuccess = true;
            return result;

        }
    }
}
