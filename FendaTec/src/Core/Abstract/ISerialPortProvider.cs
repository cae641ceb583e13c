namespace FendaTec.Core.Abstract
{
    /// <summary>
    /// 串口(SerialPortProvider)
    /// </summary>
    public interface ISerialPortProvider
    {
    }
}
