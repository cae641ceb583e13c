using System;

namespace FendaTec.Actions
{
    /// <summary>
    /// 内部调用的服务方法(无映射,通过Call调用)
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class MicroMethodAttribute : Attribute
    {
    }
}
