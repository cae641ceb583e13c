/*
 * Answers the QueryAntIpLugInInfo request by reading the anti-plugin switch and applying it to a
 * background loop that kills processes. When the network status is anything but "1", it answers
 * from the locally stored record. Otherwise it queries the remote side, saves the returned switch
 * locally by inserting or updating that record, and clears the blacklist cache. Both paths end in
 * CheckKillProcess. That method starts or cancels a loop shared through
 * GlobalContext.Instance.KillProcessToken, and starts a new loop only when none is active.
 */
using Newtonsoft.Json;
using System;
using System.Threading;
using System.Threading.Tasks;
using FendaTec.Actions;
using FendaTec.Common;
using FendaTec.Config;
using FendaTec.Dao;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Services.Common;
using FendaTec.Utils;

namespace FendaTec.Services.BasicCommodityData
{
    [ServiceMapper(Mapper = "QueryAntIpLugInInfo")]
    public class AntIpLugInInfoService : ServiceSupplyLogic
    {
        private EvderiaManager _EvderiaManager;
        /// <summary>
        /// Reads and writes the locally stored anti-plugin record; GetAntIpLugInEntity takes no
        /// arguments, so the lookup does not depend on the requested branchcode.
        /// </summary>
        AntIpLugInManager antIpLugInManager = new AntIpLugInManager();
        [ServiceMethodExecuter]
        public ServiceResult QueryAntIpLugInInfo(dynamic dyc)
        {
            LogHelper.Info("QueryAntIpLugInInfo:" + JsonConvert.SerializeObject(dyc));
            var result = new ServiceResult();
            try
            {
                // A missing dyc or branchcode becomes an empty string and is rejected below; the
                // value is used only in the remote query, and the offline path never reads it.
                string branchcode = dyc?.branchcode ?? "";
                if (string.IsNullOrEmpty(branchcode))
                {
                    result.IsSuccess = false;
                    result.ErrorMessge = "branchcode为空";
                    return result;
                }
                //本地
                AntIpLugInEntity antIpLugInEntity = antIpLugInManager.GetAntIpLugInEntity();
                // Any status other than "1" is treated as offline: the answer comes only from the
                // stored record, and nothing is written.
                if (RuntimeContext.Instance.NetworkStatus != "1")
                {
                    if (antIpLugInEntity != null)
                    {
                        result.Data = new AntIpLugInInfoData
                        {
                            antipluginswitch = antIpLugInEntity.antipluginswitch
                        };
                        // Applies the stored switch even offline, so the killer loop follows the
                        // last saved value.
                        CheckKillProcess(antIpLugInEntity.antipluginswitch);
                        result.IsSuccess = true;
                        result.ErrorMessge = "查询成功";
                        return result;
                    }
                    else
                    {
                        result.Data = new AntIpLugInInfoData();
                        result.IsSuccess = false;
                        result.ErrorMessge = "未查到符合条件的记录";
                        return result;
                    }
                }
                var json = _EvderiaManager.QueryAntIpLugInInfo(branchcode);
                LogHelper.Info("QueryAntIpLugInInfo:" + JsonConvert.SerializeObject(json));
                // If deserialisation gives null, none of the branches below run and result is
                // returned without an error message.
                AntIpLugInInfoResult res = JsonConvert.DeserializeObject<AntIpLugInInfoResult>(json.Result);
                if (res != null)
                {
                    if (res.success == "1")
                    {
                        result.IsSuccess = true;
                        // A success reply without data still reports IsSuccess true, but leaves
                        // the stored record and the killer loop unchanged.
                        if (res.data != null)
                        {
                            result.Data = res.data;
                            //存储
                            if (antIpLugInEntity == null)
                            {
                                antIpLugInEntity = new AntIpLugInEntity();
                                // A new record takes its branch and shop codes from the logged-in
                                // user, not from the request's branchcode; a missing switch is
                                // stored as "0", which stops the loop.
                                antIpLugInEntity.branchcode = LoginUserManager.Instance.UserEntity.branchcode;
                                antIpLugInEntity.shopcode = LoginUserManager.Instance.UserEntity.shopcode;
                                antIpLugInEntity.antipluginswitch = res?.data?.antipluginswitch ?? "0";
                                antIpLugInEntity.createtime = DateTime.Now;
                                antIpLugInEntity.updatetime = DateTime.Now;
                                antIpLugInManager.InsertAntIpLugInEntity(antIpLugInEntity);
                            }
                            else
                            {
                                antIpLugInEntity.antipluginswitch = res?.data?.antipluginswitch ?? "0";
                                antIpLugInEntity.updatetime = DateTime.Now;
                                antIpLugInManager.UpdateAntIpLugInEntity(antIpLugInEntity);
                            }
                            BlackListService blackListService = new BlackListService();
                            // The blacklist cache is cleared on every successful reply that
                            // carries data, whether or not the switch changed.
                            blackListService.ClearCache();
                            CheckKillProcess(antIpLugInEntity.antipluginswitch);
                        }
                    }
                    else
                    {
                        result.IsSuccess = false;
                    }
                    // Set in both the success and failure branches, so the remote errorCode and
                    // errorMsg replace any local message.
                    result.errorCode = res.errorCode;
                    result.ErrorMessge = res.errorMsg;
                }
            }
            catch (Exception e)
            {
                // IsSuccess is not set here; the caller gets the system error code, and the
                // exception details go only to the log.
                result.errorCode = ErrorCode.SysError.GetHashCode().ToString();
                LogHelper.Error("QueryAntIpLugInInfo err", e);
            }
            return result;
        }
        /// <summary>
        /// Only "0" and "" stop the killer. Any other value, including null, starts the loop
        /// unless one is already running.
        /// </summary>
        public void CheckKillProcess(string isOpen)
        {
            if (isOpen == "0" || isOpen == "")
            {
                if (GlobalContext.Instance.KillProcessToken != null && !GlobalContext.Instance.KillProcessToken.IsCancellationRequested)
                {
                    GlobalContext.Instance.KillProcessToken.Cancel();
                }
            }
            else
            {
                // A new loop starts only if the token is missing or already cancelled; an active
                // loop is left running, so repeated non-"0" values don't stack loops.
                var oldToken = GlobalContext.Instance.KillProcessToken;
                if (oldToken != null && !oldToken.IsCancellationRequested)
                {
                    return;
                }
                // The old source is disposed only once it has been cancelled, after its loop has
                // already been told to stop.
                oldToken?.Dispose();
                BlackListService blackListService = new BlackListService();
                var killToken = new CancellationTokenSource();
                GlobalContext.Instance.KillProcessToken = killToken;
                // Passing killToken.Token means a cancel before the task is scheduled keeps it
                // from starting; after that, the loop checks the token itself.
                _ = Task.Factory.StartNew(() =>
                {
                    while (!killToken.IsCancellationRequested)
                    {
                        try
                        {
                            // Failures are swallowed so that one bad sweep doesn't end the loop.
                            blackListService.KillProcess();
                        }
                        catch
                        {
                        }

                        // Sweeps run about every 10 seconds; a cancel is noticed only after the
                        // current sleep, so the task can linger up to 10 seconds without another
                        // sweep.
                        System.Threading.Thread.Sleep(10000);
                    }
                }, killToken.Token);
            }
        }
        /// <summary>
        /// Shape of the remote JSON reply; success is compared as the string "1", not as a boolean.
        /// </summary>
        public class AntIpLugInInfoResult
        {
            public AntIpLugInInfoData data { get; set; }
            public string success { get; set; }
            public string errorCode { get; set; }
            public string errorMsg { get; set; }
        }
        public class AntIpLugInInfoData
        {
            public string antipluginswitch { get; set; }
        }
    }
}
