/*
 * Closes a shift: given a shift code, it loads the order summary and, only when its status is "2",
 * stamps it with the closing time, sets status to "1" and writes it back. Every other path falls
 * through to one shared failure result: an empty code, no record, another status, or an update
 * that reports no rows. There is no try/catch here, so exceptions from the manager reach the
 * caller.
 */
using System;
using FendaTec.Actions;
using FendaTec.Common;
using FendaTec.Dao.ChangeDuty;
using FendaTec.Entity;
using FendaTec.Models.ChangeDuty;
using FendaTec.Utils;
using static FendaTec.Bizlogic.WebSocketHost;

namespace FendaTec.Services.ChangeDutyExpand
{
    [ServiceMapperAttribute(Mapper = "updateordersummary")]
    public class OrderSummaryService:ServiceSupplyLogic
    {
        private OrderSummaryManager orderSummaryManager = new OrderSummaryManager();

        [ServiceMethodExecuter]
        public ServiceResult UpdateOrderSummary(string changeDutyCode)
        {
            ServiceResult serviceResult = new ServiceResult();

            if (string.IsNullOrEmpty(changeDutyCode))
            {
                serviceResult.IsSuccess = false;
                serviceResult.ErrorMessge = "班次号有误";
                serviceResult.errorCode = "0";
                return serviceResult;
            }

            OrderSummaryEntity orderSummaryEntity = orderSummaryManager.GetOrderSummaryEntity(changeDutyCode);
            if (orderSummaryEntity != null)
            {
                // Status "2" is what SaveOrderSummary gives a new record. A second call after
                // closing sees "1" and gets the failure result.
                if (orderSummaryEntity.status == "2")
                {
                    string endtime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    string starttime = orderSummaryEntity.createtime.ToString("yyyy-MM-dd HH:mm:ss");
                    // dutytime reads "start ~ end", both in yyyy-MM-dd HH:mm:ss form, with start
                    // taken from the record's createtime.
                    orderSummaryEntity.dutytime = starttime + " ~ " + endtime;
                    // starttime, endtime and recordtime all get the same closing timestamp,
                    // replacing the starttime written at insert.
                    orderSummaryEntity.starttime = endtime;
                    orderSummaryEntity.endtime = endtime;
                    orderSummaryEntity.recordtime = endtime;
                    orderSummaryEntity.status = "1";
                    orderSummaryEntity.updatetime = DateTime.Now;

                    int updatedRows = orderSummaryManager.UpdateOrderSummaryEntity(orderSummaryEntity);
                    if (updatedRows > 0)
                    {
                        serviceResult.IsSuccess = true;
                        serviceResult.errorCode = "1";
                        serviceResult.ErrorMessge = "交接班保存成功";
                        return serviceResult;
                    }
                }
            }

            // Shared result for every path that did not close the shift.
            serviceResult.IsSuccess = false;
            serviceResult.errorCode = "0";
            serviceResult.ErrorMessge = "无需交接班";
            return serviceResult;
        }
    }
}
