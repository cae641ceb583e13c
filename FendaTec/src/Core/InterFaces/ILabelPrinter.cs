namespace FendaTec.Core.InterFaces
{
    /// <summary>
    /// 标签打印机(LabelPrinterProvider 转交的两种打印)
    /// </summary>
    public interface ILabelPrinter
    {
        void PrintTemplet(string json);

        void PrintTempletDocument(string json);
    }
}
