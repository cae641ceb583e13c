/*
 * Handles "getBluetoothDevices" requests. It puts the primary Bluetooth radio into connectable
 * mode, runs a device discovery through the InTheHand library, and returns each device found as a
 * "name{address}" string in Data.names. The request object is never read.
 */
using System.Collections.Generic;
using InTheHand.Net;
using InTheHand.Net.Bluetooth;
using InTheHand.Net.Sockets;
using FendaTec.Entity;

namespace FendaTec.Services
{
    using FendaTec.Actions;

    /// <summary>
    /// 获取蓝牙设备列表服务
    /// </summary>
    [ServiceMapper(Mapper = "getBluetoothDevices")]
    public class BluetoothNameService
    {
        /// <summary>
        /// 获取蓝牙服务列表
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [ServiceMethodExecuter]
        public ServiceResult GetBluetoothDevice(dynamic obj)
        {
            BluetoothRadio.PrimaryRadio.Mode = RadioMode.Connectable;
            BluetoothClient blueClient = new BluetoothClient();
            // If discovery finds nothing, the loop adds nothing, and an empty names list is still
            // returned with IsSuccess true.
            BluetoothDeviceInfo[] devicesList = blueClient.DiscoverDevices();
            List<string> names = new List<string>();
            foreach (var item in devicesList)
            {
                // The address is appended in braces, so two devices that share a display name
                // still give distinct entries.
                names.Add(item.DeviceName + "{" + item.DeviceAddress + "}");
            }
            return new ServiceResult()
            {
                Data = new
                {
                    names = names
                },
                IsSuccess = true
            };
        }
    }
}
