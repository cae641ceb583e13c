using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace FendaTec.Core
{
    /// <summary>
    /// 在线程池上运行任务,同时运行的任务数不超过maxDegreeOfParallelism,按排队顺序执行
    /// </summary>
    public class LimitedConcurrencyLevelTaskScheduler : TaskScheduler
    {
        private readonly LinkedList<Task> tasks = new LinkedList<Task>();
        private readonly int maxDegreeOfParallelism;
        private int running;

        public LimitedConcurrencyLevelTaskScheduler(int maxDegreeOfParallelism)
        {
            this.maxDegreeOfParallelism = maxDegreeOfParallelism;
        }

        public override int MaximumConcurrencyLevel => maxDegreeOfParallelism;

        protected override void QueueTask(Task task)
        {
            lock (tasks)
            {
                tasks.AddLast(task);
                if (running >= maxDegreeOfParallelism)
                    return;
                running++;
            }
            ThreadPool.UnsafeQueueUserWorkItem(_ => Work(), null);
        }

        private void Work()
        {
            while (true)
            {
                Task task;
                lock (tasks)
                {
                    if (tasks.Count == 0)
                    {
                        running--;
                        return;
                    }
                    task = tasks.First.Value;
                    tasks.RemoveFirst();
                }
                TryExecuteTask(task);
            }
        }

        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            return false;
        }

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            lock (tasks)
                return tasks.ToArray();
        }
    }
}
