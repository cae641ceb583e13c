using System;
using System.Threading;
using FendaTec.Core;
using FendaTec.Dao.DbManagers;
using Newtonsoft.Json;

namespace FendaTec.Actions
{
    /// <summary>
    /// 服务基类:进度报告、中断凭证和执行事件
    /// </summary>
    public class ServiceSupplyLogic : RootFac
    {
        /// <summary>
        /// 中断凭证
        /// </summary>
        public CancellationToken Token { get; internal set; }

        /// <summary>
        /// 进度报告(由执行器设置)
        /// </summary>
        internal Action<object> Reporter { get; set; }

        public CefCoreEngine Engine => CefCoreServices.Engine;

        /// <summary>
        /// 中断或失败后
        /// </summary>
        public event Action CancelEffect;

        /// <summary>
        /// 执行前
        /// </summary>
        public event Action BeforeExec;

        /// <summary>
        /// 执行成功后
        /// </summary>
        public event Action AfterExec;

        public void Report(object data)
        {
            Reporter?.Invoke(data);
        }

        public void Report(int progress, string msg = null)
        {
            Report(new { progress, msg });
        }

        /// <summary>
        /// 缓存登录用户资料(USER_INFO_DATA,基础数据加载时读取)
        /// </summary>
        protected object SaveUserInfo(object data)
        {
            new ConfigInfoEntityManager().SetDataToCache("USER_INFO_DATA", JsonConvert.SerializeObject(data));
            return data;
        }

        internal void RaiseBeforeExec() => BeforeExec?.Invoke();

        internal void RaiseAfterExec() => AfterExec?.Invoke();

        internal void RaiseCancelEffect() => CancelEffect?.Invoke();
    }
}
