using System;
using System.ComponentModel;

namespace FendaTec.Actions
{
    /// <summary>
    /// 服务方法描述器
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class ServiceMethodExecuterAttribute : Attribute
    {
        /// <summary>
        /// 执行后通过消息报告执行情况
        /// </summary>
        [DefaultValue(false)]
        public bool Report { get; set; }

        /// <summary>
        /// 注册执行进度报告事件的选项
        /// </summary>
        public ReportRegistrationOption ReportRegistrationOption { get; set; }

        /// <summary>
        /// 是否是长时间执行的任务，这将直接创建任务来处理，注意：这有可能导致线程争用
        /// </summary>
        [DefaultValue(false)]
        public bool LongRun { get; set; } = false;

        /// <summary>
        /// 是否可中断
        /// </summary>
        [DefaultValue(false)]
        public bool Cancelable { get; set; } = false;
        /// <summary>
        /// 是否需要返回(回调函数为Action时，将自动设置该字段为false)
        /// </summary>
        [DefaultValue(true)]
        public bool HasReturn { get; set; } = true;
        /// <summary>
        /// 方法id
        /// </summary>
        [DefaultValue("default")]
        public string Method { get; set; } = "default";

        /// <summary>
        /// 可否被多次执行
        /// </summary>
        [DefaultValue(true)]
        public bool Multiple { get; set; } = true;
        /// <summary>
        /// 中断凭证类型
        /// </summary>
        public Type CancelType { get; set; }
        /// <summary>
        /// 忽略回调
        /// </summary>
        public bool IgnoreCallback { get; set; } = false;
        /// <summary>
        /// 回调目标
        /// </summary>
        [DefaultValue(CallbackTargetOptions.CallbackMain)]
        public CallbackTargetOptions CallTarget { get; set; } = CallbackTargetOptions.CallbackMain;
        /// <summary>
        /// 相同的进度只报告一次
        /// </summary>
        public bool ReportOnce { get; set; } = false;
        /// <summary>
        /// 回调发送到所有页面
        /// </summary>
        public bool PostAllFrame { get; set; } = false;
    }
}
