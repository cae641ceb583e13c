namespace FendaTec.Actions
{
    /// <summary>
    /// 注册执行进度报告事件的选项
    /// </summary>
    public enum ReportRegistrationOption
    {
        Always,
        Once
    }
}
