using System;
using FendaTec.Core.CoreServices;

namespace FendaTec.Core
{
    /// <summary>
    /// 页面引擎入口
    /// </summary>
    public static class CefCoreServices
    {
        public static CefCoreEngine Engine { get; set; } = new CefCoreEngine();

        /// <summary>
        /// 参数编码(同CefCoreExtensions.EncodeScriptParam)
        /// </summary>
        public static Func<string, string> EncodeScriptParam
        {
            get { return CefCoreExtensions.EncodeScriptParam; }
            set { CefCoreExtensions.EncodeScriptParam = value; }
        }
    }
}
