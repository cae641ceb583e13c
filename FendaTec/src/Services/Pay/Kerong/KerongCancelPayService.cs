/*
 * Cancels an in-progress Kerong payment over the serial port. It first signals the shared
 * cancellation token in GlobalContext so any running pay task can stop. It then runs
 * KerongPayUtils.Init and builds a cancel request from the dynamic arguments. The request is
 * serialized to JSON and sent with command code "04". The result of that send is returned as is.
 */
using System;
using FendaTec.Actions;
using FendaTec.Common;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Utils;

namespace FendaTec.Services.Pay.Kerong
{
    [ServiceMapper(Mapper = "kerongCancelPay")]
    public class KerongCancelPayService : ServiceSupplyLogic
    {
        private static readonly object Lock = new object();

        [ServiceMethodExecuter]
        public ServiceResult Func(dynamic p)
        {
            var r = new ServiceResult() { IsSuccess = false };
            try
            {
                // The null-conditional call means a missing token is not an error, and the cancel
                // is signalled before initialization, so it happens even when Init fails.
                GlobalContext.Instance.KerongPayTaskToken?.Cancel();
                var init = KerongPayUtils.Init();
                if (!init.IsSuccess)
                    return init;
                string amount = p.payamount;
                string ticketcode = p.ticketcode;
                string apiordercode = p.apiordercode;
                var xx = new KerongPayRequestBase<KerongCancelPayRequest>()
                {
                    Content = new KerongCancelPayRequest()
                    {
                        OutOrderId = apiordercode,
                        Amount = (amount.ToDecimal() * 100).ToString("F0"),
                    },
                };
                var json = Newtonsoft.Json.JsonConvert.SerializeObject(xx);
                r = KerongPayUtils.SendSerialPortData("04", json, ticketcode, apiordercode);
            }
            catch (Exception e)
            {
                LogHelper.Error("KerongPayService err", e);
                // The result keeps IsSuccess false from its creation, so any exception is reported
                // as a failure carrying the exception message.
                r.ErrorMessge = e.Message;
            }

            return r;
        }

    }
}
