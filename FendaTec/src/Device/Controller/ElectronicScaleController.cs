/*
 * Holds one scale implementation, chosen per device, and forwards weight, zero, tare, open-box and
 * close calls to it. Until a SetDevice call succeeds, the forwarding methods return false or do
 * nothing.
 */
using System;
using FendaTec.Models;
using FendaTec.Core.InterFaces;
using FendaTec.Utils;

namespace FendaTec.Device.Controller
{
    /// <summary>
    /// 电子称控制器
    /// </summary>
    public class ElectronicScaleController : IDeviceProperty
    {
        private DeviceInstance _DeviceInfo;
        public DeviceInstance DeviceInfo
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

        /// <summary>
        /// Null until a SetDevice call succeeds.
        /// </summary>
        private IElectronicScale _Scale;

        /// <summary>
        /// 设置称体
        /// </summary>
        /// <param name="device"></param>
        public virtual bool SetDevice(DeviceInstance device)
        {
            IElectronicScale scale = null;
            // weightmode "1" selects the sending implementation. Any other value, including null,
            // selects the receiving one, whose SetDevice throws when the serial port is absent;
            // that exception passes up through this method.
            if ("1".Equals(device.weightmode))
            {
                scale = new ElectronicScaleSend();
            }
            else
            {
                scale = new ElectronicScaleReceive();
            }
            // The new scale is kept only when its setup reports success, so a failed
            // reconfiguration leaves the previous scale in use.
            var bfalg = scale.SetDevice(device);
            if (bfalg)
            {
                _Scale = scale;
            }
            return bfalg;
        }
        /// <summary>
        /// 获取称体信息
        /// </summary>
        /// <param name="listener">回调函数</param>
        public virtual bool GetWeight(Action<EScaleReceiveEntity> listener)
        {
            if (_Scale != null)
            {
               return _Scale.GetWeight(listener);
            }
            return false;
        }
        /// <summary>
        /// 关闭设备
        /// </summary>
        public virtual bool CloseDevice()
        {
            if (_Scale != null)
            {
               return _Scale.CloseDevice();
            }
            return false;
        }
        /// <summary>
        /// 称体归零
        /// </summary>
        public virtual void SetScaleZero()
        {
            if (_Scale != null)
            {
                _Scale.SetScaleZero();
            }
        }
        /// <summary>
        /// 称体去皮
        /// </summary>
        public virtual void SetScaleTare()
        {
            if (_Scale != null)
            {
                _Scale.SetScaleTare();
            }
        }
        /// <summary>
        /// 开箱
        /// </summary>
        /// <param name="order"></param>
        public virtual bool OpenBox(byte[] order)
        {
            if (_Scale != null)
            {
              return  _Scale.OpenBox(order);
            }
            return false;
        }

        public void TestDevice()
        {
        }
    }
}
