/*
 * Finds linked devices with isopen "2" and devicetype 3 whose serial port no longer appears in
 * SerialPort.GetPortNames, and returns them as a successful result.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using FendaTec.Actions;
using FendaTec.Models;
using FendaTec.Entity;
using FendaTec.Core;
using FendaTec.Core.Container;
using FendaTec.Core.InterFaces;

namespace FendaTec.Services
{
    [ServiceMapper(Mapper = "DeviceRemoveListener")]
    class DeviceRemoveListenerService : ServiceSupplyLogic
    {
        /// <summary>
        /// 设备动态监听移除
        /// </summary>
        [ServiceMethodExecuter]
        public ServiceResult DeviceRemoveAction()
        {
            // Because && short-circuits, int.Parse runs only for isopen "2" devices and throws if
            // their devicetype is not numeric.
            List<DeviceInstance> list = RootFac.Root.GetService<ILinkMaps>().GetDeviceList().FindAll(i => i.isopen == "2"
                 && int.Parse(i.devicetype) == 3);
            string[] currentPorts = SerialPort.GetPortNames();
            List<DeviceInstance> removeDevice = list.FindAll(i => !currentPorts.Contains(i.port));
            return new ServiceResult() { Data = removeDevice, IsSuccess = true };
        }

        


    }
}
