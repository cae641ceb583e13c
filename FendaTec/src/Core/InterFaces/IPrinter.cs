namespace FendaTec.Core.InterFaces
{
    /// <summary>
    /// PrinterEngine 所管理的打印机: 无成员经由它调用
    /// </summary>
    public interface IPrinter
    {
    }
}
