namespace FendaTec.Device
{
    /// <summary>
    /// 打印设备(PrinterDevice 及其各连接方式)的类型标记: 无成员经由它调用
    /// </summary>
    public interface IPrinterDevice
    {
    }
}
