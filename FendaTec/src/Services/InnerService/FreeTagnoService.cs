/*
 * Frees the tag held by a ticket code through the shared TagnoManager. It logs the raw request,
 * rejects an empty ticketcode with an error message, and otherwise releases the tag. Any exception
 * is logged and returned as a failed result with no message.
 */
using System;
using FendaTec.Common;
using FendaTec.Actions;
using FendaTec.Entity;
using FendaTec.Utils;

namespace FendaTec.Services.InnerService
{
    [ServiceMapper(Mapper = "freeTagno")]
    public class FreeTagnoService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult Function(dynamic p)
        {
            ServiceResult result = new ServiceResult { IsSuccess = false };
            LogHelper.Info(String.Format("freeTagno:{0}", Newtonsoft.Json.JsonConvert.SerializeObject(p)));
            TagnoManager manager = GlobalContext.Instance.Tagno;
            try
            {
                string ticketcode = p.ticketcode;
                if(string.IsNullOrEmpty(ticketcode))
                {
                    result.ErrorMessge = "ticketcode不能为空";
                    result.IsSuccess = false;
                    return result;
                }
                // An unknown ticketcode is not an error: FreeTagno does nothing for it, and the
                // call still reports success.
                manager.FreeTagno(ticketcode);
                result.IsSuccess = true;
                return result;
            }
            catch (Exception ex)
            {
                LogHelper.Error("freeTagno err", ex);
                result.IsSuccess = false;
                return result;
            }
        }
    }
}
