/*
 * Routes kitchen display messages to a KdsProvider chosen by link type. Only link type "5" is
 * supported; the others log a mismatch and fail setup.
 */
using System;
using FendaTec.Core.InterFaces;
using FendaTec.Device;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Device.Controller
{
    class KdsController : IDeviceProperty
    {
        private DeviceInstance _DeviceInfo;
        /// <summary>
        /// Null until SetDevice picks a provider; PrintContent and CloseDevice throw while it is
        /// null.
        /// </summary>
        private IKdsProvider _kds;

        public virtual bool SetDevice(DeviceInstance device)
        {
            var conntype = device.linktype;
            switch (conntype)
            {
                case "1":
                    LogHelper.Info("链接不匹配");
                    return false;
                case "5":
                    _kds = new KdsProvider();
                    break;
                default:
                    LogHelper.Info("链接不匹配");
                    return false;
            }
            // DeviceInfo is stored only when the provider accepts the device.
            if (_kds.SetDevice(device))
            {
                this.DeviceInfo = device;
                return true;
            }
            return false;
        }

        public virtual bool PrintContent(dynamic content)
        {
            if (_kds == null) throw new Exception("未找到设备");
            return _kds.SendMessage(content);
        }

        public virtual bool CloseDevice()
        {
            if (_kds == null) throw new Exception("未找到设备");
            _kds.CloseDevice();
            return true;
        }

        public virtual bool OpenBox(byte[] order)
        {
            // Passes the raw bytes to the provider's Print.
            return _kds.Print(order);
        }

        public void TestDevice()
        {

        }

        public DeviceInstance DeviceInfo { get => _DeviceInfo; set => _DeviceInfo = value; }
    }
}
