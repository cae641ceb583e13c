namespace FendaTec.Device.Controller
{
    /// <summary>
    /// Every member only reports success; nothing is opened, written or closed. Callers get true
    /// whether or not a printer exists.
    /// </summary>
    public class MainPosPrinterProvider : PrinterProvider
    {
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
