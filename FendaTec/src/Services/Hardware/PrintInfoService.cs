/*
 * Serves paged print-log queries. The JSON request is deserialized into GetPrintLogListRequest,
 * PrintLogManager first marks logs as read and then returns the requested page, and when that
 * update touched any rows, a "printtaskpush" message with zeroed failure counts is pushed through
 * AICommonUtils.
 */
using Newtonsoft.Json;
using System;
using FendaTec.Actions;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Services.AI;
using FendaTec.Utils;

namespace FendaTec.Services.Hardware
{
    /// <summary>
    /// Holds the filter and paging values, which are passed by position to
    /// PrintLogManager.GetPrintLogList.
    /// </summary>
    public class GetPrintLogListRequest
    {
        public string date { get; set; }
        public string keyword { get; set; }
        public string guid { get; set; }
        public int status { get; set; }
        public int pageindex { get; set; }
        public int pagesize { get; set; }
    }




    [ServiceMapper(Mapper = "getPrintLogList")]
    public class PrintInfoService : ServiceSupplyLogic
    {
        private FendaTec.Dao.LogDbContexts.RequestArgumentContext context;

        [ServiceMethodExecuter]
        public ServiceResult GetPrintLogList(object obj)
        {
            ServiceResult serviceResult = new ServiceResult();
            try
            {
                GetPrintLogListRequest request = JsonConvert.DeserializeObject<GetPrintLogListRequest>(obj.ToString());
                // This runs before the query, so the page is read after the read flags change, and
                // its row count decides whether the push below is sent.
                int update = new PrintLogManager().UpdateIsRead();
                serviceResult.Data = new PrintLogManager().GetPrintLogList(request.date, request.guid, request.status, request.keyword, request.pageindex, request.pagesize);
                if (update > 0)
                {
                    PrintpPushData printpPushData = new PrintpPushData()
                    {
                        faildcount = "0",
                        newfail = 0
                    };
                    // The pushed failure counts are fixed at zero and are not taken from the
                    // fetched page.
                    AICommonUtils.PushDetectMsg(JsonConvert.SerializeObject(new { command = "printtaskpush", data = printpPushData }));
                }
                serviceResult.IsSuccess = true;
            }
            catch (Exception e)
            {
                // Any failure, including JSON that cannot be parsed, is only logged, and the
                // result is returned without IsSuccess being set to true.
                LogHelper.Error("打印小票异常", e);
            }
            return serviceResult;
        }
    }
}
