/*
 * Toggles the device with the given guid. If the link map holds a live instance, it is closed and
 * disabled. Otherwise the stored record is looked up and a new instance is built and enabled. Both
 * paths then save the new isopen state through AddOrUpdateInstance, update the KDS flag for device
 * type "7", and push a "modifyprintpreset" message to the front end. They finish by uploading the
 * device configuration and clearing the device caches, in that order.
 */
using System;
using FendaTec.Actions;
using FendaTec.Utils;
using FendaTec.Common;
using FendaTec.Bizlogic;
using FendaTec.Core;
using FendaTec.Core.Container;
using FendaTec.Core.InterFaces;
using FendaTec.Models;
using FendaTec.Device;
using FendaTec.Entity;
using FendaTec.Services.SellingGoods;

namespace FendaTec.Services
{
    [ServiceMapper(Mapper = "initDevices")]
    public class InitDevicesService:ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult InitOrDisableDevice(dynamic obj)
        {
            string guid = obj.guid ?? "";
            // isopen is read only on the disable path.
            string isopen = obj.isopen ?? "";
            if (String.IsNullOrEmpty(guid))
            {
                return new ServiceResult
                {
                    IsSuccess = false,
                    ErrorMessge = "设备编号为空或不存在"
                };

            }
             
            var DeviceObj = RootFac.Root.GetService<ILinkMaps>().SearchByGuid(guid); 
            // Records which operation was under way, so the fallback result at the end names the
            // one that failed.
            string oper = string.Empty;
            try
            {
                if (DeviceObj != null)
                {
                    oper = "禁用";
                    // Closing comes first; if it fails, nothing is saved or removed.
                    if (!DeviceObj.CloseDevice())
                    {
                        return new ServiceResult { IsSuccess = false, ErrorMessge = "禁用失败" };
                    }

                    var DeviceInfo = DeviceObj.DeviceInfo;
                    // Any non-empty isopen is stored as "0", and an empty one as "2".
                    DeviceInfo.isopen = !string.IsNullOrEmpty(isopen) == true ? "0" : "2";
                    // The disabled state is saved before the live instance is removed, so the
                    // stored record keeps it.
                    RootFac.Root.GetService<ILinkMaps>().AddOrUpdateInstance(DeviceInfo);
                    RootFac.Root.GetService<ILinkMaps>().DeleteByGuid(guid) ;
                    if (DeviceObj.DeviceInfo.devicetype == "7")
                        RuntimeContext.Instance.KDSIsOpen = false;
                    Call<PushFrontMessageService>(new { func = "modifyprintpreset", data = "禁用成功" });
                    new ConfigInfoService().UploadDeviceConfig();
                    RuntimeContext.Instance.Cacher.ClearDevicesAllCache();
                  
                    return new ServiceResult
                    {
                        IsSuccess = true,
                        Data = new object(),
                        ErrorMessge = "禁用成功"
                    };

                }
                else
                {
                    // With no live instance, the stored device record is fetched so it can be
                    // enabled.
                    DeviceInstance  newDevice = RootFac.Root.GetService<ILinkMaps>().GetDeviceInfoByGuid(guid);
                    oper = "启用";
                    if (newDevice != null)
                    {
                        DeviceFactory df = new DeviceFactory();
                        // If SetDevice fails, the record is returned unchanged, with no save or
                        // notification.
                        if (!(df.SetDevice(newDevice)))
                        {
                            return new ServiceResult { IsSuccess = false, ErrorMessge = "启用失败" };
                        }

                      
                        // The record is marked "1" only after the instance was built.
                        newDevice.isopen = "1";
                        RootFac.Root.GetService<ILinkMaps>().AddOrUpdateInstance(newDevice);
                        if (newDevice.devicetype == "7")
                            RuntimeContext.Instance.KDSIsOpen = true;

                        Call<PushFrontMessageService>(new { func = "modifyprintpreset", data = "启用成功" });
                        new ConfigInfoService().UploadDeviceConfig();
                        RuntimeContext.Instance.Cacher.ClearDevicesAllCache();
                  
                        return new ServiceResult
                        {
                            IsSuccess = true,
                            Data = new object(),
                            ErrorMessge = "启用成功"
                        };
                    }
                    else
                    {
                        return new ServiceResult { IsSuccess = false,ErrorMessge="未找到设备或设备不存在" };
                    }
                }
            }
            catch (Exception ex)
            {
               
                // Exceptions are logged and fall through to the generic failure result below.
                LogHelper.Error("InitOrDisableDevice err",ex);
            }
     

            // oper is "禁用" or "启用" depending on the path reached, so the message names that
            // operation.
            return new ServiceResult { IsSuccess = false, ErrorMessge = oper + "失败" };
        }
    }
}
