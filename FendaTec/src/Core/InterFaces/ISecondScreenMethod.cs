namespace FendaTec.Core.InterFaces
{
    /// <summary>
    /// 副屏页面绑定对象
    /// </summary>
    public interface ISecondScreenMethod
    {
        string GetDeviceId();

        void DownLoadFile(string json, string screen);
    }
}
