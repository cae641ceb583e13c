/*
 * Maps "addOrEditScale" requests straight to AddOrEditDeviceService.AddOrEditDevice, passing the
 * request object unchanged and returning its result.
 */
using FendaTec.Entity;

namespace FendaTec.Services
{
    using FendaTec.Actions;
    using FendaTec.Core.Container;

    [ServiceMapper(Mapper = "addOrEditScale")]
    class AddOrEditScaleService
    {
        [ServiceMethodExecuter]
        public ServiceResult AddOrEditScale(dynamic obj)
        {
            return new AddOrEditDeviceService().AddOrEditDevice(obj);
        }
    }
}
