namespace FendaTec.Core
{
    /// <summary>
    /// 旧条码秤驱动(Components/ACS_TM_*, Core/DeviceComm)的类型标记: 无成员经由它调用
    /// </summary>
    public interface ICounterScales
    {
    }
}
