/*
 * Starts opening the WebSocket host and immediately reports success without waiting for it.
 */
using System;
using System.Threading.Tasks;
using FendaTec.Actions;
using FendaTec.Bizlogic;
using FendaTec.Entity;
using FendaTec.Utils;

namespace FendaTec.Services.Common
{
    [ServiceMapper(Mapper = "isready")]
    class IsReadyService
    {
        [ServiceMethodExecuter]
        public ServiceResult Func()
        {

            // Open runs on a separate task, so any failure inside it does not reach this result.
            Task.Factory.StartNew(() =>
            {
                WebSocketHost.Instance.Open();

            });


            return new ServiceResult() { IsSuccess = true };
        }
    }
}
