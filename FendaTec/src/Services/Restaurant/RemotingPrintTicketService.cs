/*
 * Forwards the request payload to the page script function printTicketH5 through the CEF engine
 * callback. The page is left to gather the data and do the printing.
 */
using System;
using FendaTec.Actions;
using FendaTec.Entity;
using Newtonsoft.Json;
using FendaTec.Utils;
using FendaTec.Core;
using FendaTec.Services.Restaurant.Request;
using FendaTec.Models;
using FendaTec.Manager;

namespace FendaTec.Services.Restaurant
{
    /// <summary>
    /// 远程打印小票
    /// </summary>
    [ServiceMapper(Mapper = "remotingPrintTicket")]
    public class RemotingPrintTicketService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter()]
        public ServiceResult Fun(dynamic obj)
        {
            ServiceResult result = new ServiceResult();

            try
            {
                //异步后回调  回调函数到页面获得数据后 然后组织数据打印
                string funName = "printTicketH5" + "('" + CefCoreServices.EncodeScriptParam(obj.ToString()) + "'" + ");";
                CefCoreServices.Engine.NewCallbackCore("", funName);
                // Success here only means the script call was handed to NewCallbackCore without an
                // exception, not that a ticket was printed.
                result.IsSuccess = true;
                return result;
            }
            catch (Exception ex)
            {
                LogHelper.Error("remotingPrintTicket err", ex);

                result.IsSuccess = false;
                result.ErrorMessge = "系统异常:" + ex.Message;
            }

            return result;
        }

    }
}
