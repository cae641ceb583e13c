/*
 * Answers "getLineStatus" requests by choosing a probe. A cashier role of "2" with a connected
 * main IP checks only that main POS; anything else runs the full line check in NetworkService and
 * falls back to the cached status.
 */
using System;
using FendaTec.Actions;
using FendaTec.Entity;
using FendaTec.Services.LoginExpand;
using FendaTec.Utils;
using Newtonsoft.Json;
using FendaTec.Common;
using System.Diagnostics;

namespace FendaTec.Services.Network
{
    [ServiceMapper(Mapper = "getLineStatus")]
    public class GetLineStatusService
    {
        [ServiceMethodExecuter]
        public ServiceResult Func(dynamic obj)
        {
            var watch = new Stopwatch();
            watch.Start();
            CheckLoginRequest request = JsonConvert.DeserializeObject<CheckLoginRequest>(obj.ToString());
            // This early return skips the timing log below.
            if (request.cashierrole == "2" && !string.IsNullOrEmpty(request.connectedmainip))
            {
                return NetworkService.GetMainPosLineStatus(request.connectedmainip);
            }

            var result = NetworkService.GetAllLineStatus();

            // If the full check succeeded but produced no Data, the last cached network status is
            // returned instead.
            if (result.IsSuccess && result.Data == null && RuntimeContext.Instance.CurrentNetworkStatus !=null)
            {
                LogHelper.Info("getLineStatus Data is null", "", false);
                result.Data = RuntimeContext.Instance.CurrentNetworkStatus;
            }
            watch.Stop();

            LogHelper.Info($"getLineStatus耗时： {watch.ElapsedMilliseconds} 毫秒", "", false);
            return result;
        }
    }
}
