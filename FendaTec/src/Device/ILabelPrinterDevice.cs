namespace FendaTec.Device
{
    /// <summary>
    /// 标签/价签打印机的类型标记: 无成员经由它调用
    /// </summary>
    public interface ILabelPrinterDevice
    {
    }
}
