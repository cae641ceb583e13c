/*
 * Handles a line selection in two steps. First it stores the chosen line id in the network table,
 * creating the row with this device's code on first use. Then it updates the shared runtime state.
 * The stored CurrentNetworkStatus object is changed in place. The current network status becomes
 * the selected line's status, and that line's host becomes the current network line. SelectedLine
 * 0 makes the code pick a line itself and sets CurrentLineType to "0".
 */
using System;
using System.Linq;
using FendaTec.Actions;
using Newtonsoft.Json;
using FendaTec.Common;
using FendaTec.Entity;
using FendaTec.Dao.DbManagers;
using FendaTec.Core;
using System.Net.NetworkInformation;

namespace FendaTec.Services.Network
{
    /// <summary>
    /// 设置当前使用的线路接口
    /// </summary>
    [ServiceMapper(Mapper = "setLine")]
    public class SetLineService
    {
        [ServiceMethodExecuter]
        public ServiceResult Func(object obj)
        {
            var setLineRequest = JsonConvert.DeserializeObject<SetLineRequest>(obj.ToString());

            var returnResult = new ServiceResult { IsSuccess = false };

            //保存到数据库
            var dm = new NetworkManager();
            var resultEntity = dm.GetNetworkEntity();
            if (resultEntity == null)
            {
                resultEntity = new Models.NetworkEntity()
                {
                    lineid = setLineRequest.SelectedLine,
                    createtime = DateTime.Now,
                    updatetime = DateTime.Now,
                    equipmentid = EnvironmentCache.Instance.DeviceUniqueCode
                };
            }
            else
            {
                resultEntity.lineid = setLineRequest.SelectedLine;
                resultEntity.updatetime = DateTime.Now;
            }
            dm.Save(resultEntity);

            var responseResult = new ServiceResult();
            responseResult.IsSuccess = true;

            // This is the shared object, not a copy, so the changes below are visible to other
            // readers before it is assigned back.
            var callBackStatus = RuntimeContext.Instance.CurrentNetworkStatus;
            callBackStatus.CurrentLineNumber = setLineRequest.SelectedLine.ToString();
            callBackStatus.CurrentLineType = setLineRequest.SelectedLine == 0 ? "0" : "1";

            if (setLineRequest.SelectedLine == 0)
            {
                var firstLine = callBackStatus.LineStatus.Where(t => t.Status == "1").OrderBy(t => t.LineId)
                    .FirstOrDefault();
                if (firstLine != null)
                {
                    callBackStatus.CurrentLineNumber = firstLine.LineId.ToString();
                }
                else
                {
                    var firstUnLine = callBackStatus.LineStatus.OrderBy(t => t.LineId).FirstOrDefault();
                    callBackStatus.CurrentLineNumber = firstUnLine?.LineId.ToString();
                }
            }

            responseResult.Data = callBackStatus;

            RuntimeContext.Instance.CurrentNetworkStatus = callBackStatus;
            // Writing NetworkStatus here means the callback handler's change check compares the
            // next event for this line against this status.
            RuntimeContext.Instance.NetworkStatus = RuntimeContext.Instance.CurrentNetworkStatus.LineStatus
                .FirstOrDefault(t => t.LineId == RuntimeContext.Instance.CurrentNetworkStatus.CurrentLineNumber).Status;

            RuntimeContext.Instance.CurrentNetworkLine = RuntimeContext.Instance.HostList.FirstOrDefault(t => t.Key == Convert.ToInt32(callBackStatus.CurrentLineNumber)).Value;

            returnResult.Data = callBackStatus;
            returnResult.IsSuccess = true;

            return returnResult;
        }
    }
}
