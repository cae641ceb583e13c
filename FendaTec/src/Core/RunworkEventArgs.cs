using System;

namespace FendaTec.Core
{
    /// <summary>
    /// TaskRunner 各阶段事件的状态:任务号、是否成功,以及执行它的 TaskRunner 是否已请求取消
    /// </summary>
    public class RunworkEventArgs : EventArgs
    {
        private readonly TaskRunner _runner;

        public RunworkEventArgs(object runner)
        {
            _runner = runner as TaskRunner;
        }

        public int TaskId { get; set; }

        public bool Succeed { get; set; }

        public bool CancellationPending
        {
            get { return _runner != null && _runner._CancellationtokenSource.IsCancellationRequested; }
        }
    }
}
