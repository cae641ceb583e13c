namespace FendaTec.Services.Hardware
{
    /// <summary>
    /// 打印记录状态(PrintLogEntity.status):1打印中,2成功,3失败,4未打印。
    /// 打印机异常时记为失败,缺纸与其他异常的区别写在remark里
    /// </summary>
    public enum PrintStatus
    {
        OnSuccess = 2,
        Unknown = 3,
        OutPaper = 3
    }
}
