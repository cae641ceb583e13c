using System;
using FendaTec.Models;

namespace FendaTec.Device.Controller
{
    /// <summary>
    /// 电子秤的主动(Send)与被动(Receive)两种实现
    /// </summary>
    public interface IElectronicScale
    {
        bool SetDevice(DeviceInstance device);

        /// <summary>
        /// 开始取重,每个读数回调 listener
        /// </summary>
        bool GetWeight(Action<EScaleReceiveEntity> listener);

        bool CloseDevice();

        void SetScaleZero();

        void SetScaleTare();

        /// <summary>
        /// 经秤体连接发送开钱箱指令
        /// </summary>
        bool OpenBox(byte[] order);
    }
}
