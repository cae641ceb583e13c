/*
 * Handles the "setScaleTare" service call. It looks up the device whose guid the caller passed,
 * and if one is registered it logs the request and tells that electronic scale to set its tare. It
 * returns success with an empty data object whether or not a device was found.
 */
using FendaTec.Actions;
using FendaTec.Core.Container;
using FendaTec.Device.Controller;
using FendaTec.Entity;
using FendaTec.Utils;

namespace FendaTec.Services
{
    //皮重设置
    [ServiceMapper(Mapper = "setScaleTare")]
    public class SetScaleTareService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter()]
        public ServiceResult SetScaleTare(dynamic obj)
        {
            var deviceGuid = (string)obj.guid;
            // The device is resolved through the shared ILinkMaps registry. It is then used as an
            // ElectronicScaleController, so the guid is expected to belong to an electronic scale.
            var device = FendaTec.Core.RootFac.Root.GetService<Core.InterFaces.ILinkMaps>().SearchByGuid(deviceGuid);
            if (device != null)
            {
                LogHelper.Info("SetScaleTare:" + deviceGuid);
                (device as ElectronicScaleController).SetScaleTare();
               
            }
      
            // This success result is reached on every path, including an unknown guid, because no
            // error result is ever built.
            return new ServiceResult
            {
                Data = new object(),
                IsSuccess = true
            };
        }
    }
}
