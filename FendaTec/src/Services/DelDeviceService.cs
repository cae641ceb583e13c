/*
 * Handles "delDevice" requests. After checking that a guid was given, it closes any open instance,
 * removes both the device entry and its instance from ILinkMaps, pushes a notice to the front end,
 * uploads the device config and clears the devices cache. Each later step runs only after the
 * device has been removed from the registry.
 */
namespace FendaTec.Services
{
    using FendaTec.Actions;
    using FendaTec.Common;
    using FendaTec.Core;
    using FendaTec.Core.Container;
    using FendaTec.Core.InterFaces;
    using FendaTec.Entity;

    /// <summary>
    /// 删除设备服务
    /// </summary>
    [ServiceMapper(Mapper = "delDevice")]
    public class DelDeviceService : ServiceSupplyLogic
    {
        /// <summary>
        /// 删除设备
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [ServiceMethodExecuter]
        public ServiceResult DelDevice(dynamic obj)
        {
            // A missing guid becomes an empty string, so null and empty both fail the same check.
            string devGuid = obj.guid ?? "";
            if (string.IsNullOrEmpty(devGuid))
            {
                return new ServiceResult()
                {
                    IsSuccess = false,
                    ErrorMessge = "设备编号为空或不存在"
                };
            }
            var deviceHelper = RootFac.Root.GetService<ILinkMaps>().SearchByGuid(devGuid);
            if (deviceHelper != null)
            {
                // This runs before CloseDevice, so the flag is already false while the device
                // shuts down.
                if (deviceHelper.DeviceInfo.devicetype == "7") //只要关闭了KDS，则通知打印接口的线程不再往KDS打印
                {
                    RuntimeContext.Instance.KDSIsOpen = false;
                }
                deviceHelper.CloseDevice();
            }
            // 删除设备
            RootFac.Root.GetService<ILinkMaps>().DeleteByGuid(devGuid);

            RootFac.Root.GetService<ILinkMaps>().DeleteInstance(devGuid);

            // A "modifyprintpreset" message is pushed to the front end before the config upload
            // and the cache clear.
            this.Call<SellingGoods.PushFrontMessageService>(new
            {
                type = "modifyprintpreset",
                msg = "根据设备唯一标识删除设备成功"
            });
            var _ccinfo = new Bizlogic.ConfigInfoService();
            _ccinfo.UploadDeviceConfig();
            RuntimeContext.Instance.Cacher.ClearDevicesAllCache();
            return new ServiceResult()
            {
                IsSuccess = true
            };
        }
    }
}
