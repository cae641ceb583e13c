namespace FendaTec.SplashScreen
{
    /// <summary>
    /// 闪屏窗体:显示启动状态
    /// </summary>
    public interface ISplashForm
    {
        void SetStatusInfo(string NewStatusInfo);
    }
}
