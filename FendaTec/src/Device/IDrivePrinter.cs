namespace FendaTec.Device
{
    /// <summary>
    /// 驱动打印设备的类型标记: 无成员经由它调用
    /// </summary>
    public interface IDrivePrinter
    {
    }
}
