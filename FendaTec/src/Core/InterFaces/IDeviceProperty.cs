using FendaTec.Models;

namespace FendaTec.Core.InterFaces
{
    /// <summary>
    /// 设备控制器(按设备 guid 存于 ILinkMaps)
    /// </summary>
    public interface IDeviceProperty
    {
        DeviceInstance DeviceInfo { get; set; }

        /// <summary>
        /// 按设备配置打开设备,成功返回 true
        /// </summary>
        bool SetDevice(DeviceInstance device);

        bool CloseDevice();

        /// <summary>
        /// 设备自检(打印机打印测试页,钱箱开箱等)
        /// </summary>
        void TestDevice();
    }
}
