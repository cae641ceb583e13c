using FendaTec.Models;

namespace FendaTec.Device
{
    /// <summary>
    /// 叫号屏(KDS)连接
    /// </summary>
    public interface IKdsProvider
    {
        bool SetDevice(DeviceInstance device);

        /// <summary>
        /// 发送单据 JSON
        /// </summary>
        bool SendMessage(string json);

        void CloseDevice();

        /// <summary>
        /// 发送原始指令
        /// </summary>
        bool Print(byte[] order);
    }
}
