/*
 * Connects a Hikvision device through HikvisionService, using static calls in a fixed order.
 * SetDevice logs the device settings without the password and stores the device. It then closes
 * any alarm on the device's IP address, initializes the service, logs in and sets the alarm,
 * returning false at the first step that fails. CloseDevice always returns true, and TestDevice
 * does nothing.
 */
using System.Net.Sockets;
using FendaTec.Services.Hikvision;
using FendaTec.Core.InterFaces;
using FendaTec.Models;
using FendaTec.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FendaTec.Device.Controller
{
    public class VehicleIdentifyController : IDeviceProperty
    {
        private FendaTec.Models.DeviceInstance _DeviceInfo;

        public FendaTec.Models.DeviceInstance DeviceInfo
        {
            get
            {
                return _DeviceInfo;
            }
            set
            {
                _DeviceInfo = value;
            }
        }

        public VehicleIdentifyController()
        {

        }

        public virtual bool SetDevice(DeviceInstance device)
        {
            // Only the JSON copy is edited, so removing password affects the log line and not the
            // device object passed to Login.
            var logDevice = JObject.FromObject(device);
            logDevice.Remove("password");
            LogHelper.Info("SetDevice 请求参数" + logDevice.ToString(Formatting.None) ,"");

            // Set before the connection steps, so DeviceInfo holds the device even when SetDevice
            // later returns false.
            this.DeviceInfo = device;

            //关闭报警
            FendaTec.Services.Hikvision.HikvisionService.CloseAlarm(device.ipaddress);
            //初始化
            if (!FendaTec.Services.Hikvision.HikvisionService.Init().IsSuccess)
            {
                return false;
            }
            //登录
            if (!FendaTec.Services.Hikvision.HikvisionService.Login(device.ipaddress, device.portnum, device.username, device.password).IsSuccess)
            {
                return false;
            }
            //开启报警
            if (!FendaTec.Services.Hikvision.HikvisionService.SetAlarm(device.ipaddress).IsSuccess)
            {
                return false;
            }
            return true;
        }


        public bool CloseDevice()
        {
            return true;
        }


        /// <summary>
        /// 设备测试
        /// </summary>
        public void TestDevice()
        {

        }
    }
}
