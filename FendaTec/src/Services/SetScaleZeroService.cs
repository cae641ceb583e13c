/*
 * Zeroes an electronic scale found by the guid in the request.
 */
using System;
using FendaTec.Actions;
using FendaTec.Core;
using FendaTec.Core.Container;
using FendaTec.Core.InterFaces;
using FendaTec.Entity;
using FendaTec.Utils;
using Newtonsoft.Json;
namespace FendaTec.Services
{
    //重量清零
    [ServiceMapper(Mapper = "setScaleZero")]
    class SetScaleZeroService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult SetScaleZero(dynamic obj)
        {
            String guid = obj.guid;
            var linkMaps = RootFac.Root.GetService<ILinkMaps>();
            var device = linkMaps.SearchByGuid(guid);
            // When no device matches the guid, nothing is done, yet the call still reports
            // success.
            if (device != null)
            {
                LogHelper.Info("SetScaleZero:" + guid);
                (device as FendaTec.Device.Controller.ElectronicScaleController).SetScaleZero();
            }
            return new ServiceResult { Data = new object(), IsSuccess = true };
        }
    }
}
