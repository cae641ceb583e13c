using System;
using FendaTec.Core.InterFaces;

namespace FendaTec.Bizlogic
{
    //默认打印机类
    class PrinterSetting : IPrinterSetting
    {
        /// <summary>
        /// 打印机设备ID
        /// </summary>
        public IntPtr DeviceId { set; get; }
        /// <summary>
        /// 打印机名称
        /// </summary>
        public string DeviceName { set; get; }
    }
}
