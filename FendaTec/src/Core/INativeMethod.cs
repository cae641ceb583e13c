namespace FendaTec.Core
{
    /// <summary>
    /// 页面绑定对象
    /// </summary>
    public interface INativeMethod
    {
    }
}
