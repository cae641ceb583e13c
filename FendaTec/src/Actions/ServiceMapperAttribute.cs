using System;

namespace FendaTec.Actions
{
    /// <summary>
    /// 服务映射:页面调用的key
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class ServiceMapperAttribute : Attribute
    {
        public string Mapper { get; set; }
    }
}
