using System;

namespace FendaTec.Actions
{
    /// <summary>
    /// 需要网络的服务方法:离线时不执行
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class WatchNetAttribute : Attribute
    {
    }
}
