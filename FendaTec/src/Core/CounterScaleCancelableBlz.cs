/*
 * Holds one cancellation source for the object's whole lifetime. Cancel signals it. EnsureCancel
 * is meant to be called at check points in long work: once cancellation has been requested, it
 * traces a message and throws OperationCanceledException.
 */
using System.Threading;
using FendaTec.Core.InterFaces;

namespace FendaTec.Core
{
    /// <summary>
    /// 计重设备取消及检查实现类
    /// </summary>
    public class CounterScaleCancelableBlz : ICounterScaleCancelable
    {
        public CancellationTokenSource _CancellationTokenSource { get; } = new CancellationTokenSource();

        public virtual void Cancel()
        {
            _CancellationTokenSource.Cancel();
        }

        public virtual void EnsureCancel()
        {
            if (_CancellationTokenSource.IsCancellationRequested)
            {
                System.Diagnostics.Trace.TraceInformation("同步已取消");
                _CancellationTokenSource.Token.ThrowIfCancellationRequested();
            }
        }
    }
}
