using FendaTec.Models;

namespace FendaTec.Core.InterFaces
{
    /// <summary>
    /// 打印机连接方式(USB、蓝牙、串口、并口、驱动、网络…),由PrinterController按linktype选用
    /// </summary>
    public interface IPrinterProvider
    {
        bool SetDevice(DeviceInstance deviceInstance);

        /// <summary>
        /// 按打印机型号转换后打印
        /// </summary>
        bool PrintContent(object content);

        /// <summary>
        /// 原样发送字节(如开钱箱指令)
        /// </summary>
        bool Print(byte[] content);

        void CloseDevice();

        void PrintTest();
    }
}
