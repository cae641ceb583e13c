/*
 * Serves the addCustomerShow request by handing the whole request object to a new
 * AddOrEditDeviceService, the same path cashboxes take, and returning its result.
 */
using FendaTec.Actions;
using FendaTec.Core;
using FendaTec.Core.Container;
using FendaTec.Entity;

namespace FendaTec.Services
{
    [ServiceMapper(Mapper = "addCustomerShow")]
    public class AddOrEditCustDisplayService
    {
        [ServiceMethodExecuter]
        public ServiceResult AddOrEditCustDisplay(dynamic obj)
        {
            return new AddOrEditDeviceService().AddOrEditDevice(obj);
        }
    }
}
