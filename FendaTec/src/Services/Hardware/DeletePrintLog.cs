/*
 * Handles the "deletePrintLog" service call. The JSON argument is parsed into a request holding a
 * guid, and PrintLogManager deletes the matching print records.
 * PrintTempletDriveService.MonitorPrintLog is then called. Any failure is logged, and the result
 * is returned without IsSuccess being set to true.
 */
using System;
using Newtonsoft.Json;
using FendaTec.Actions;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Dao.LogDbContexts;
using FendaTec.Utils;

namespace FendaTec.Services.Hardware
{
    /// <summary>
    /// 删除打印记录
    /// </summary>
    [ServiceMapper(Mapper = "deletePrintLog")]
    public class DeletePrintLogService: ServiceSupplyLogic
    {

        private RequestArgumentContext context;
        /// <summary>
        /// 删除打印记录
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [ServiceMethodExecuter]
        public ServiceResult GetPrintLogList(dynamic obj)
        {
            ServiceResult result = new ServiceResult();
            try
            {
                // obj is turned back into text and parsed; a null obj or malformed JSON throws
                // here and lands in the catch.
                DeletePrintLogRequest request = JsonConvert.DeserializeObject<DeletePrintLogRequest>(obj.ToString());

                result.Data = new PrintLogManager().DeletePrintLog(request.guid);
                result.IsSuccess = true;
                // Runs only after the delete has returned, so a delete that throws skips it.
                PrintTempletDriveService.MonitorPrintLog();
            }
            catch (Exception e)
            {
                LogHelper.Error("deletePrintLogList异常", e);
            }
            return result;
        }


    }

    public class DeletePrintLogRequest
    {
        /// <summary>
        /// 删除记录的guid 为空则删除全部打印记录
        /// </summary>
        public string guid { get; set; }
    }

}
