/*
 * Returns the shared tag manager's current Start and End as an anonymous object for the
 * gettagrange call, always marked as successful. These are the values SetTagRangeService last
 * assigned.
 */
using FendaTec.Actions;
using FendaTec.Common;
using FendaTec.Entity;
using FendaTec.Utils;
using System.Web.Security;
using System.Net.NetworkInformation;
using System.Management;

namespace FendaTec.Services.Bill
{
    [ServiceMapper(Mapper = "gettagrange")]
    public class GetTagRangeService
    {

        [ServiceMethodExecuter]
        public ServiceResult Function(dynamic p)
        {
            var tm = GlobalContext.Instance.Tagno;

            var rt = new ServiceResult
            {
                Data=new {tm.Start, tm.End },
                IsSuccess = true
            };

            return rt;
        }
    }
}
