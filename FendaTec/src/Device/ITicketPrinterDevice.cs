namespace FendaTec.Device
{
    /// <summary>
    /// 小票打印机的类型标记: 无成员经由它调用
    /// </summary>
    public interface ITicketPrinterDevice
    {
    }
}
