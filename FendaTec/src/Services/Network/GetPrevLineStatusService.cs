/*
 * Returns the cached network status from RuntimeContext for "getPrevLineStatus" without running
 * any probe.
 */
using System;
using FendaTec.Actions;
using FendaTec.Common;
using FendaTec.Entity;

namespace FendaTec.Services.Network
{
    [ServiceMapper(Mapper = "getPrevLineStatus")]
    public class GetPrevLineStatusService
    {
        [ServiceMethodExecuter]
        public ServiceResult Func()
        {
            var result = new ServiceResult
            {
                IsSuccess = true,
                ErrorMessge = "网络检测中"
            };
            // IsSuccess is true either way; before any check has cached a status, Data stays unset
            // and only the in-progress message comes back.
            if (RuntimeContext.Instance.CurrentNetworkStatus != null)
            {
                result.IsSuccess = true;
                result.ErrorMessge = "成功";
                result.Data = RuntimeContext.Instance.CurrentNetworkStatus;
            }
            return result;
        }
    }
}
