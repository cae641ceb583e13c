/*
 * Subscribes a handler to the global network event and reacts to the currently selected line. Each
 * event with an entry for that line is reported. When the line's status differs from the stored
 * network status, the new value is stored, and on the main POS the WebSocket hosts are opened or
 * closed. Other services also write this RuntimeContext status, so their writes decide whether the
 * next event counts as a change.
 */
using System.Linq;
using FendaTec.Actions;
using FendaTec.Common;
using FendaTec.Dao.DbManagers;
using FendaTec.Entity;
using FendaTec.Models;

namespace FendaTec.Services.Network
{
    [ServiceMapper(Mapper = "getLineStatusCallBack")]
    public class NetworkStatusCallBackService : ServiceSupplyLogic
    {
        /// <summary>
        /// 获取网络状态
        /// </summary>
        [ServiceMethodExecuter(Report = true)]
        public void Function()
        {
            // Each call adds another handler and none is removed, so calling Function twice runs
            // this body twice per event.
            GlobalContext.Instance.NetworkEvent += networkStatus =>
            {
                if (networkStatus != null)
                {
                    // Data must be a GetLineStatusResponse; an event without data or without an
                    // entry for the current line number is skipped.
                    var currentLine = (networkStatus.Data as GetLineStatusResponse)?.LineStatus
                        ?.FirstOrDefault(t => t.LineId == RuntimeContext.Instance.CurrentNetworkStatus.CurrentLineNumber);
                    if (currentLine == null)
                        return;
                    string oldStatus = currentLine.Status;

                    // Reporting happens before the change check, so an event repeating the same
                    // status is still reported.
                    Report(networkStatus);
                    // Connections are opened or closed only when the status changes. A value other
                    // than "1" or "-1" is stored but starts nothing.
                    if (RuntimeContext.Instance.NetworkStatus != oldStatus)
                    {
                        RuntimeContext.Instance.NetworkStatus = oldStatus;
                        if (RuntimeContext.Instance.NetworkStatus == "1" &&
                            RuntimeContext.Instance.IsMainPos)
                        {
                            Bizlogic.WebSocketHost.Instance.Open();

                            if (RuntimeContext.Instance.IsMainPos)
                            {
                                Services.HttpListener.WebSocketServerHost.Open();
                                Call<Services.BasicCommodityData.Restaurant.LoadingRestaurantTableConfig>();
                            }
                        }
                        // On "-1" only the server host is closed; Bizlogic.WebSocketHost is not
                        // touched by this handler.
                        if (RuntimeContext.Instance.NetworkStatus == "-1" && RuntimeContext.Instance.IsMainPos)
                        {
                            Services.HttpListener.WebSocketServerHost.Close();
                        }
                    }
                }
            };
        }
    }
}
