namespace FendaTec.Core
{
    /// <summary>
    /// 旧电子秤驱动(ElectronicBalances)的类型标记: 无成员经由它调用
    /// </summary>
    public interface IElectronicBalance
    {
    }
}
