/*
 * Picks a controller for a device from its numeric type code, opens it, and registers it under the
 * device's guid in the ILinkMaps service taken from the root container. EditDevice closes and
 * reopens a controller that is already registered, or falls back to SetDevice when none is found
 * for the guid. CheckDevice compares a candidate device with the registered devices: first against
 * a per-type maximum count, then against type-specific rules for what counts as the same physical
 * device. SetDevice and EditDevice log any exception and return false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Actions;
using FendaTec.Common;
using FendaTec.Core;
using FendaTec.Core.Container;
using FendaTec.Core.InterFaces;
using FendaTec.Device.Controller;
using FendaTec.Enums;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Device
{
    public class DeviceFactory : ServiceSupplyLogic
    {
        public bool SetDevice(DeviceInstance deviceInstance)
        {
            try{
                IDeviceProperty property;
                // devicetype is a string that is parsed to an int. A non-numeric value throws
                // FormatException, and a number not listed here reaches the default case and
                // throws; both are caught below and give false.
                switch ( (DeviceEnums)int.Parse( deviceInstance.devicetype))
                {
                    case DeviceEnums.TicketPrinter:
                    case DeviceEnums.LabelPrinter:
                    case DeviceEnums.PricePrinter:
                    case DeviceEnums.triplicate:
                        property = new PrinterController();
                        break;
                    case DeviceEnums.ElectronicScale:
                        property = new ElectronicScaleController();
                        break;
                    case DeviceEnums.BarcodeScale:
                        property = new BarcodeScaleController();
                        break;
                    case DeviceEnums.Display:
                        property = new DisplayController();
                        break;
                    case DeviceEnums.Cashbox:
                        property = new CashBoxController();
                        break;
                    case DeviceEnums.kds:
                        property = new KdsController();
                        break;
                    case DeviceEnums.VehicleIdentify:
                        property = new VehicleIdentifyController();
                        break;
                    case DeviceEnums.IDCard:
                        property = new ICCardController();
                        break;
                    default:
                        throw new Exception("设备类型不匹配");
                }

                // Only a controller that reports itself open is tested and registered. When this
                // returns false, nothing is stored in the map.
                bool opened = property.SetDevice(deviceInstance);
                if (opened)
                {
                    // The test runs only when printbymain is null, empty or "0". With any other
                    // value the test is skipped, but the device is still registered.
                    if (string.IsNullOrEmpty(deviceInstance.printbymain) || deviceInstance.printbymain == "0")
                    {
                        property.TestDevice();
                    }

                    // isopen and DeviceInfo are set before registration, so the controller that is
                    // stored carries the updated instance.
                    deviceInstance.isopen = "1";
                    property.DeviceInfo = deviceInstance;

                    
                    ContainerFacExtensions.GetService <ILinkMaps>(RootFac.Root).AddOrUpdate(deviceInstance.guid, property);
                }

                return opened;
            }
            catch (Exception ex)
            {
                LogHelper.Error("SetDevice err", ex);
                return false;
            }
        }

        public bool EditDevice(DeviceInstance deviceInstance)
        {
            try{
                // An empty guid throws here and ends up as a false result from the catch block.
                if (string.IsNullOrEmpty(deviceInstance.guid))
                {
                    throw new Exception("设备编号为空或不存在");
                }
                var property =  ContainerFacExtensions.GetService<ILinkMaps>(RootFac.Root).SearchByGuid(deviceInstance.guid);
                if (property != null)
                {
                    // The same controller object is closed and then reopened with the new settings
                    // instead of being replaced.
                    property.CloseDevice();
                    var isOpen = property.SetDevice(deviceInstance);
                    if(isOpen){
                        // Unlike SetDevice, the test here runs whatever printbymain holds.
                        property.TestDevice();
                        deviceInstance.isopen = "1";
                        property.DeviceInfo = deviceInstance;

                         ContainerFacExtensions.GetService<ILinkMaps>(RootFac.Root).AddOrUpdate(deviceInstance.guid, property);
                    }else{
                        // A failed reopen removes the guid from the map, so it does not keep
                        // pointing at a closed controller.
                        ContainerFacExtensions.GetService<ILinkMaps>(RootFac.Root).DeleteByGuid(deviceInstance.guid);
                    }
                    return isOpen;
                }
                // No controller is registered for this guid, so a new one is built by type.
                return SetDevice(deviceInstance);
            }
            catch (Exception ex)
            {
                LogHelper.Error("EditDevice err", ex);
                return false;
            }
        }

        /// <summary>
        /// Returns -1 when the type's count limit is reached, 0 when a matching device is already
        /// registered, and 1 otherwise.
        /// </summary>
        public int CheckDevice(DeviceInstance device){
            List<FendaTec.Models.DeviceInstance> devices = ContainerFacExtensions.GetService<ILinkMaps>(RootFac.Root).GetDeviceList();
            if (!string.IsNullOrEmpty(device.guid))
            {
                // When the candidate has a guid, its own entry is excluded so that an edit does
                // not conflict with itself.
                devices = devices.Where(it => it.guid != device.guid).ToList();
            }
            var byTypeCount = devices.Count(i => i.devicetype == device.devicetype);
            var maxCount = DeviceContext.Instance.GetMaxCountByType(device.devicetype);
            // A negative maximum means no limit. Example: with a maximum of 2 and two other
            // devices of the same type, 2 >= 2 gives -1. A maximum of 0 always gives -1 for that
            // type.
            if (maxCount >= 0 && byTypeCount >= maxCount)
            {
                return -1;
            }
            // int.Parse is not guarded here, so a non-numeric devicetype or linktype throws to the
            // caller.
            switch ((DeviceEnums)int.Parse(device.devicetype))
            {
                case DeviceEnums.ElectronicScale:
                case DeviceEnums.Display:
                    if(!string.IsNullOrEmpty(device.port))
                    {
                        devices = devices.Where(it => it.port == device.port).ToList();
                    }
                    // For linktype 6, only registered devices with the same linktype, brand and
                    // type are kept, after the port filter above.
                    if (!string.IsNullOrEmpty(device.linktype) && int.Parse(device.linktype) == 6)
                    {
                        //电子秤可能存在多个 品牌相同但配置文件不同的情况 区分判断
                        devices = devices.Where(it => it.linktype == device.linktype && it.brand == device.brand && it.devicetype == device.devicetype).ToList();
                    }
                    break;
                case DeviceEnums.BarcodeScale:
                    if(!string.IsNullOrEmpty(device.ipaddress))
                    {
                        // Barcode scales conflict only by IP address. Without an address, every
                        // remaining device counts as a match.
                        devices = devices.Where(it => it.ipaddress == device.ipaddress).ToList();
                    }
                    break;
                case DeviceEnums.TicketPrinter:
                case DeviceEnums.LabelPrinter:
                case DeviceEnums.PricePrinter:
                case DeviceEnums.triplicate:
                    // These are the printer type codes that are handled together here.
                    List<string> printeTypes = new List<string>(){"0","1","2","8"};
                    // linktype 1 narrows by devicename first. The else branch below then applies
                    // too, because 1 is not 6.
                    if (!string.IsNullOrEmpty(device.linktype) && int.Parse(device.linktype) == 1)
                    {
                        //同一台电脑端口不一样还是同一台设备
                        devices = devices.Where(it => it.devicename == device.devicename).ToList();
                    }
                    if (!string.IsNullOrEmpty(device.linktype) && int.Parse(device.linktype) == 6)
                    {
                        devices = devices.Where(it => it.linktype == device.linktype && it.brand == device.brand && it.devicetype == device.devicetype).ToList();
                    }
                    else
                    {
                        //只有类型时 只能有这几个类型
                        printeTypes.Remove(device.devicetype);
                        // The candidate's own code has just been removed from the list, so this
                        // drops only the other printer types. Example: for "1" the list becomes
                        // {"0","2","8"}, so devices of type "1" are kept, and so are any types not
                        // in the list.
                        devices = devices.Where(it => !printeTypes.Contains(it.devicetype)).ToList();
                        //USB打印机时也存在相同名称过滤
                        if (!string.IsNullOrEmpty(device.devicename))
                        {
                            devices = devices.Where(it => it.devicename  == device.devicename ).ToList();
                        }
                        //如果有端口 则判断端口
                        if (!string.IsNullOrEmpty(device.port))
                        {
                            devices = devices.Where(it => it.port  == device.port).ToList();
                        }
                        //如果有IP地址则判断IP 过滤其他链接类型
                        if (!string.IsNullOrEmpty(device.ipaddress))
                        {
                            devices = devices.Where(it => it.ipaddress  == device.ipaddress).ToList();
                        }
                    }
                    break;
                default:
                    // Other types skip the duplicate checks but have already passed the count
                    // limit.
                    return 1;
            }
            // Any device left after filtering counts as a conflict.
            if (devices.Count>0)
            {
                return 0;
            }
            return 1;
        }
    }
}
