namespace FendaTec.Core.InterFaces
{
    /// <summary>
    /// 默认打印机设置(PrinterSetting)的类型标记: 无成员经由它调用
    /// </summary>
    public interface IPrinterSetting
    {
    }
}
