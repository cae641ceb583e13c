namespace FendaTec.Services.Common
{
    /// <summary>
    /// 钉钉消息的@对象(不@任何人)
    /// </summary>
    public class At
    {
    }
}
