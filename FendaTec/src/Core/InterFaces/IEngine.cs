namespace FendaTec.Core.InterFaces
{
    /// <summary>
    /// 引擎(PrinterEngine)的类型标记: 无成员经由它调用
    /// </summary>
    public interface IEngine
    {
    }
}
