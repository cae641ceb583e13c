/*
 * Forwards a message string to the browser engine's "notifyMsg" callback.
 */
using FendaTec.Core;
using FendaTec.Entity;
using FendaTec.Models;

namespace FendaTec.Services.Common
{
    class NotifyService : Actions.ServiceSupplyLogic
    {
        [FendaTec.Actions.ServiceMethodExecuter]
        public void Exectuer(string msg)
        {
            //执行
            CefCoreServices.Engine.ExecuteCallback("notifyMsg", msg);
        }
    }
}
