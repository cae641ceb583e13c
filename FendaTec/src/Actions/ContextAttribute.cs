using System;

namespace FendaTec.Actions
{
    /// <summary>
    /// 放在逻辑类上的标记,不带数据,代码中没有读取它的地方
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class ContextAttribute : Attribute
    {
    }
}
