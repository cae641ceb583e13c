/*
 * Serves the getKerongPayInfo mapper by reading the ticket code and API order code from the
 * dynamic argument and returning KerongPayUtils.GetPayDetailInfo for that order.
 */
using System;
using FendaTec.Actions;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Utils;

namespace FendaTec.Services.Pay.Kerong
{
    [ServiceMapper(Mapper = "getKerongPayInfo")]
    public class KerongGetPayInfoService : ServiceSupplyLogic
    {
        private static readonly object Lock = new object();

        [ServiceMethodExecuter]
        public ServiceResult Func(dynamic p)
        {
            // Returned only when an exception is thrown; it then carries the exception message.
            var r = new ServiceResult() { IsSuccess = false };
            try
            {
                // A runtime binding failure on the dynamic argument lands in the catch and yields
                // a failure result.
                string ticketcode = p.ticketcode;
                string apiordercode = p.apiordercode;
                // The terminal's result is returned unchanged.
                var kerongPayInfoResult = KerongPayUtils.GetPayDetailInfo(ticketcode, apiordercode);
                return kerongPayInfoResult;
            }
            catch (Exception e)
            {
                // The log text matches the cancel service's, so log entries alone do not show
                // which service failed.
                LogHelper.Error("KerongPayService err", e);
                r.ErrorMessge = e.Message;
            }

            return r;
        }

    }
}
