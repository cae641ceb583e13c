using System;
using System.Collections.Concurrent;
using System.Threading;
using FendaTec.Bizlogic;
using FendaTec.Entity;
using FendaTec.Services.InnerService;

namespace FendaTec.Common
{
    /// <summary>
    /// 全局对象和事件
    /// </summary>
    public class GlobalContext
    {
        public static GlobalContext Instance { get; } = new GlobalContext();

        private GlobalContext() { }

        public RecipeBiz RecipeBizlogic { get; } = new RecipeBiz();

        private readonly Lazy<TagnoManager> tagno = new Lazy<TagnoManager>(() => new TagnoManager());

        /// <summary>
        /// 号牌
        /// </summary>
        public TagnoManager Tagno => tagno.Value;

        /// <summary>
        /// 图片地址→base64
        /// </summary>
        public ConcurrentDictionary<string, string> LogoMapper { get; set; } = new ConcurrentDictionary<string, string>();

        public CancellationTokenSource PrintTaskToken { get; set; }

        public CancellationTokenSource KillProcessToken { get; set; }

        public CancellationTokenSource KerongPayTaskToken { get; set; }

        /// <summary>
        /// 挂单数量变化
        /// </summary>
        public event Action<int> BillChanageEvent;

        /// <summary>
        /// 网络状态变化
        /// </summary>
        public event Action<ServiceResult> NetworkEvent;

        public event Action InitRemarkMapper;

        public void OnBillChanageEvent(int count)
        {
            BillChanageEvent?.Invoke(count);
        }

        public void OnNetworkEvent(ServiceResult result)
        {
            NetworkEvent?.Invoke(result);
        }
    }
}
