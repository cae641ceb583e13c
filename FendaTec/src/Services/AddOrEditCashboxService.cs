/*
 * Serves the addCashbox request by handing the whole request object to a new
 * AddOrEditDeviceService and returning its result as is.
 */
using FendaTec.Actions;
using FendaTec.Core;
using FendaTec.Core.Container;
using FendaTec.Entity;

namespace FendaTec.Services
{
    [ServiceMapper(Mapper = "addCashbox")]
    public class AddOrEditCashboxService
    {
        [ServiceMethodExecuter]
        public ServiceResult AddOrEditCashbox(dynamic obj)
        {
            return new AddOrEditDeviceService().AddOrEditDevice(obj);
        }
    }
}
