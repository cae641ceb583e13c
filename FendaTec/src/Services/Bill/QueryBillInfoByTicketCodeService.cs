/*
 * Answers the queryBillInfoByTicketCode call by reporting whether any bill matches the ticket code
 * passed in param.
 */
using System;
using FendaTec.Actions;
using FendaTec.Config;
using FendaTec.Dao;
using FendaTec.Entity;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Services.Bill
{
    /// <summary>
    /// 通过取票码查询小票订单
    /// </summary>
    [ServiceMapper(Mapper = "queryBillInfoByTicketCode")]
    public class QueryBillInfoByTicketCodeService
    {
        [ServiceMethodExecuter]
        public ServiceResult Action(object param)
        {
            ServiceResult _result = new ServiceResult();
            try
            {
                //首先获取传过来的小票号
                string ticketcodeRefound = ((dynamic)param)?.ticketcode ?? "";
                // A null ticketcode is queried as an empty string.
                int refoundBill = new BillEntityManager().QueryBillInfoByTicketCode(ticketcodeRefound);
                _result.ErrorMessge = "查询成功";
                // Success means a count above zero; the message is set even when nothing matches.
                _result.IsSuccess = refoundBill > 0;
            }
            catch (Exception ex)
            {
                // IsSuccess is not set on this path, and the error is logged rather than rethrown.
                _result.errorCode = ErrorCode.SysError.GetHashCode().ToString();
                LogHelper.Error("QueryBillInfoByTicketCode err", ex);
            }
            return _result; 
        }
    }
}
