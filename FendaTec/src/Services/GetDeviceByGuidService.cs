/*
 * Looks up one device by its GUID through ILinkMaps and returns it as the Data of a ServiceResult.
 */
using System;
using FendaTec.Actions;
using FendaTec.Entity;
using FendaTec.Models;
using FendaTec.Cache;
using FendaTec.Common;
using FendaTec.Core;
using FendaTec.Core.Container;
using FendaTec.Core.InterFaces;

namespace FendaTec.Services
{
    /// <summary>
    /// 根据设备GUID获取设备信息
    /// </summary>
    [ServiceMapper(Mapper = "getDeviceByGuid")]
    class GetDeviceByGuidService:ServiceSupplyLogic
    {
        #region IServiceEvent 成员
        [ServiceMethodExecuter]
        public FendaTec.Entity.ServiceResult GetDeviceByGuid(dynamic obj)
        {

            // A missing guid is passed to the lookup as an empty string.
            string guid = obj.guid ?? "";
            DeviceInstance deviceInfo = RootFac.Root.GetService<ILinkMaps>().GetDeviceInfoByGuid(guid);

            // When no device is found, Data holds a bare object instead of null, and IsSuccess is
            // still true.
            return new FendaTec.Entity.ServiceResult() { Data = deviceInfo ?? new Object(),  IsSuccess = true };
        }
        #endregion
    }
}
