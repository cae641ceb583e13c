/*
 * Rebuilds the shared tag pool for the InitTagno call by calling InitTagPool on the global tag
 * manager. The argument is ignored, and an exception from that call propagates because no catch is
 * present.
 */
using FendaTec.Actions;
using FendaTec.Common;
using FendaTec.Entity;
using FendaTec.Utils;
using Newtonsoft.Json;
using System.Web.Security;
using System.Net.NetworkInformation;
using System.Management;

namespace FendaTec.Services.Bill
{
    [ServiceMapper(Mapper = "InitTagno")]
    public class InitTagPoolService
    {

        [ServiceMethodExecuter]
        public ServiceResult Funtion(object p)
        {
            GlobalContext.Instance.Tagno.InitTagPool();
            return
                new ServiceResult
                {
                    IsSuccess = true
                };
        }

    }
}
