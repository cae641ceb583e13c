namespace FendaTec.Core.InterFaces
{
    /// <summary>
    /// 标价签打印机(BJQLabelPrinter)的类型标记: 无成员经由它调用
    /// </summary>
    public interface IBJQLabelPrinter
    {
    }
}
