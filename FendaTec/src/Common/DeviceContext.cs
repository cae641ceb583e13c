using System;
using System.IO;

namespace FendaTec.Common
{
    /// <summary>
    /// 外设驱动的位置和约定
    /// </summary>
    public class DeviceContext
    {
        public static DeviceContext Instance { get; } = new DeviceContext();

        private DeviceContext() { }

        /// <summary>
        /// 设备配置文件
        /// </summary>
        public string DeviceFilePath { get; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "device.json");

        /// <summary>
        /// 驱动目录(相对程序目录)
        /// </summary>
        public string DevicePath { get; } = "Device";

        /// <summary>
        /// 驱动文件名
        /// </summary>
        public string MarkSymbol { get; } = "Device.*.dll";

        public string PrinterDllName { get; } = "Device.PrintDll.dll";

        public string ModelConvertMethodName { get; } = "ConvertModel";

        public string ModelConvertCutOrderName { get; } = "CutOrder";

        public string ModelConvertBeepName { get; } = "Beep";

        public string ModelConvertLineName { get; } = "Line";

        /// <summary>
        /// 打印转换类:Device.PrintDll.{设备类型}.{品牌}
        /// </summary>
        public string GetModelConvertSpaceName(string devicetype, string brand)
        {
            return "Device.PrintDll." + devicetype + "." + brand;
        }

        /// <summary>
        /// 每种设备的数量上限,负数为不限
        /// </summary>
        public int GetMaxCountByType(string devicetype)
        {
            return -1;
        }
    }
}
