using System;

namespace FendaTec.Device.Controller
{
    /// <summary>
    /// Opening and printing only report success, and closing does nothing. hDevice starts at -1 and
    /// no method here reads it.
    /// </summary>
    public class SDKPrinterProvider : PrinterProvider
    {
        /// <summary>
        /// SDK操作使用变量
        /// </summary>
        private IntPtr hDevice = new System.IntPtr(-1);

        /// <summary>
        /// 设备实例
        /// </summary>
        public IntPtr HDevice
        {
            get { return hDevice; }
            set { hDevice = value; }
        }

        /// <summary>
        /// 打印
        /// </summary>
        /// <param name="content">内容</param>
        /// <returns></returns>
        public override bool Print(byte[] content)
        {
            return true;
        }

        /// <summary>
        /// 打开设备
        /// </summary>
        /// <returns></returns>
        public override bool OpenDevice()
        {
            return true;
        }

        /// <summary>
        /// 关闭设备
        /// </summary>
        public override void CloseDevice()
        {
        }
    }
}
