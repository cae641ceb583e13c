using System;

namespace FendaTec.Actions
{
    /// <summary>
    /// 页面目录(Html\path)
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class HtmlPathAttribute : Attribute
    {
        public string path { get; set; }
    }
}
