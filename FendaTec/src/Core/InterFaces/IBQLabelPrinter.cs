namespace FendaTec.Core.InterFaces
{
    /// <summary>
    /// 标签打印机(BQLabelPrinter)的类型标记: 无成员经由它调用
    /// </summary>
    public interface IBQLabelPrinter
    {
    }
}
