/*
 * Runs queued work as a chainable, event-raising task pipeline. Callers push groups of unstarted
 * tasks, then Run starts one outer task that dequeues each group, chains a ContinueWhenAll
 * continuation per group onto the previous group's continuation, and then runs every pushed task
 * synchronously in dequeue order. A separate path stores one action with PushSingleCore and
 * executes it through RunSingle, which RunAsync or RunSync starts. All paths share one
 * CancellationTokenSource, which Cancel signals, and report progress through the Created, Running,
 * Completed, Cancelled and Failed events.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FendaTec.Core.InterFaces;

namespace FendaTec.Core
{
    public class TaskRunner   
    {
        /// <summary>
        /// Always refers to this instance; every chainable method returns it.
        /// </summary>
        public      TaskRunner _TaskRunner;//TaskRunner任务管理模块的代理实例
        private ConcurrentQueue <Task> _RunnerQueue;//任务队列
        private ConcurrentQueue <List<Task>> _BulkRunnerQueue;//批量执行的任务队列 任务队列队列  用于分组执行任务。
        private   ConcurrentQueue<Action>  _RunnerQueueCold;
        /// <summary>
        /// PushSingleCore replaces any earlier value; RunSingle runs it only while its status is
        /// still Created, so it executes at most once.
        /// </summary>
        private Task _SingleTaskRunner;//当前线程执行的任务实例
         
        /// <summary>
        /// Created once in the constructor; its token goes to PushSingleCore's task, to Run's outer
        /// task and to each group continuation.
        /// </summary>
        public CancellationTokenSource _CancellationtokenSource
        {
            get; 
        }//任务取消指针，一切关于Task的取消，必须引用此指针
        
        /// <summary>
        /// Has no setter and is not assigned in the constructor, so it keeps the default false.
        /// </summary>
        public bool CancellationPending
        {
            get;
        }//任务取消标志
        /// <summary>
        /// Handlers run on the thread executing the task, which for RunSync is the caller's thread.
        /// </summary>
        public event EventHandler<RunworkEventArgs> Created;
        
        public virtual void OnCreated( RunworkEventArgs e)
        {
           
            if (Created != null) Created(this, e);
            
        }

        public event EventHandler<RunworkEventArgs>Running;

        public virtual void OnRunning(RunworkEventArgs e)
        {
            
            if (Running != null) Running(this, e);
           
        }
        public event EventHandler<RunworkEventArgs> Cancelled;
        public virtual void OnCancelled(RunworkEventArgs e)
        {
          
            if (Cancelled != null) Cancelled(this, e);
            
        }
        public event EventHandler<RunworkEventArgs> Failed;
        public virtual void OnFailed(RunworkEventArgs e)
        {
          
            if (Failed != null) Failed(this, e);
           
        }

        public event EventHandler<RunworkEventArgs> Completed;
       
        public virtual void OnCompleted(RunworkEventArgs e)
        {
           
            if (Completed != null) Completed(this, e);
         
        }

        private bool IsAllowCancel;//是否允许取消
        /// <summary>
        /// The only public constructor passes true, so instances built outside this class always
        /// allow Cancel.
        /// </summary>
        public TaskRunner():this(true) { }//默认构造函数
        private TaskRunner(bool AllowCancel)
        {
            _TaskRunner = this;
            _RunnerQueue = new ConcurrentQueue<Task>();
            _RunnerQueueCold = new ConcurrentQueue<Action>();

            _BulkRunnerQueue = new ConcurrentQueue<List<Task>>();
            _CancellationtokenSource = new CancellationTokenSource();
           IsAllowCancel = AllowCancel;
        } 
        /// <summary>
        /// Run writes this before raising events; RunSingle uses its own local variable of the same
        /// name.
        /// </summary>
        private RunworkEventArgs _runworkEventArgs;//系统内置的各阶段的状态描述
        /// <summary> 
        /// 对单个Action进行管理  任务封装对象
        /// </summary>
        /// <param name="action">Task实例</param>
        /// <returns></returns>
        public TaskRunner PushSingleCore(Action action)
        {
            // Created unstarted with the shared token; RunSingle runs it later.
            Task Task = new  Task(action, _CancellationtokenSource.Token);//Task实例化
                _SingleTaskRunner = Task;//绑定到类级别的引用上
            return _TaskRunner;
        }


        //TaskRunner基础上新增一个Queue 专门用于存放单个任务
        public TaskRunner Enqueue(Task t)
        {
            if (_RunnerQueue != null)
                _RunnerQueue.Enqueue(t);       
            else
                throw new InvalidOperationException("队列未生成");
            return _TaskRunner;
        }

        //TaskRunner基础上新增一个Queue 专门用于存放任务组
        public TaskRunner Enqueue(List<Task> ts)
        {
            // Each list is one group for Run; its tasks must still be unstarted, because Run calls
            // RunSynchronously on them, which throws for a started task.
            if (_BulkRunnerQueue != null)
                _BulkRunnerQueue.Enqueue(ts);
            else
                throw new InvalidOperationException("队列未生成");
            return _TaskRunner;
        }

        public TaskRunner Enqueue(Action b)
        {
            if (_RunnerQueueCold != null)
                _RunnerQueueCold.Enqueue(b);
            return _TaskRunner;
        }

        public TaskRunner Cancel()
        {
            EnsureCancelable();//事先验证当前任务是否可以取消，若不行抛出异常
            // Run checks this token between groups and in each continuation, and tasks built with
            // it that have not started will not run.
            _CancellationtokenSource.Cancel();	//真执行取消
            return _TaskRunner;          
        }        


        //任务事前验证
        private void EnsureCancelable()
        {
            if (!IsAllowCancel)
            {
                System.Diagnostics.Trace.Fail("当前任务流不允许取消");//通过trace抛给异常，默认应该是要通过日志进行抛出的
                                                                        //但是系统日志没有抛的权限，于是就抛给trace
                throw new InvalidOperationException("当前任务流不允许取消");
            }
        }

        /// <summary>
        /// 异步方式启动任务
        /// </summary>
        /// <returns></returns>
        public void RunAsync()
        {
            // Starts the wrapper on the current scheduler and returns at once; nothing waits for
            // it.
            var task = RunSingle();
            task.Start();
        }
        /// <summary>
        /// 同步形式启动模块
        /// </summary>
        public void RunSync()
        {
            var task = RunSingle();
             // The caller blocks until the stored action and every event handler have finished.
             task.RunSynchronously();
        }
        
        //单个任务执行
        public Task RunSingle(object args=null)
        {
            // Built unstarted with args as state; the caller must start it exactly once.
            Task Task=new Task(
                delegate (object item)
                {
                    // TaskId is taken from the current scheduler's Id, not from this task's.
                    RunworkEventArgs _runworkEventArgs = new RunworkEventArgs(this) {TaskId =TaskScheduler.Current.Id };//system的default状态描述会在这里进行描述
                    OnCreated(_runworkEventArgs);
                    Trace.TraceInformation("Running");
                    OnRunning(_runworkEventArgs);
                    // The Created check keeps a second run from calling RunSynchronously on a
                    // finished task, which would throw.
                    if (_SingleTaskRunner != null && _SingleTaskRunner.Status == TaskStatus.Created)
                        _SingleTaskRunner.RunSynchronously();
                    // When CancellationPending is false, Succeed is set and Completed follows;
                    // otherwise the args' own CancellationPending chooses between Cancelled and
                    // Failed.
                    if (!CancellationPending)
                    {
                        _runworkEventArgs.Succeed = true;
                    }

                    if (_runworkEventArgs.Succeed)
                    {
                        OnCompleted(_runworkEventArgs);
                    }

                    else
                    {
                        if (_runworkEventArgs.CancellationPending)
                        {
                            OnCancelled(_runworkEventArgs);
                        }
                        else
                        {
                            OnFailed(_runworkEventArgs);
                        }
                    }

                    return;
                }
                ,args);

            // Fires only when the wrapper itself throws, for example from an event handler; an
            // exception inside the stored action stays in that task, because RunSynchronously does
            // not rethrow it.
            Task.ContinueWith((_) =>
             {
                    System.Diagnostics.Trace.Fail("Task run err");
             }, 
             TaskContinuationOptions.OnlyOnFaulted

             );
            return Task;
    }


        /// <summary>
        /// 任务按照按组启动
        /// 同一组内的任务并行，不同组之间的任务串行
        /// </summary>
        /// <returns></returns>
        public Task Run()//(A-B-C)-(D-E-F)-(H-I-G)
        {
            // The outer task gets the shared token, so if Cancel ran before it starts, its body
            // never runs and no events fire.
            return Task.Factory.StartNew(() =>
            {
                var token = _CancellationtokenSource.Token;

                _runworkEventArgs = new RunworkEventArgs(this);
                Task waitAllTask = null;
                List<Task> allTask = new List<Task>();//总任务集
                var parentFactory = new TaskFactory(token,
                    TaskCreationOptions.AttachedToParent, TaskContinuationOptions.ExecuteSynchronously,
                    TaskScheduler.Current);//父子任务工厂类
                Trace.TraceInformation("任务启动");
                OnCreated(_runworkEventArgs);
                if (!_BulkRunnerQueue.IsEmpty)//(!_BulkRunnerQueue.IsEmpty),不是空的说明还有任务要执行
                {
                    // Used only for trace output; the loop ends on IsEmpty instead.
                    int taskArrayCount =_BulkRunnerQueue.Count;//计算任务组总数
                    Trace.TraceInformation($"共有{taskArrayCount}块任务");
                    do//读取任务
                    {
                        // A cancel seen while groups are being assembled raises Cancelled and
                        // throws with the shared token, so the outer task ends Canceled before any
                        // pushed task runs.
                        if (token.IsCancellationRequested)
                        {
                            Trace.TraceInformation("任务已取消");
                            OnCancelled(_runworkEventArgs);
                            token.ThrowIfCancellationRequested();//Throw new OperationCanceledException by IsCancellationRequested is true
                        }
                        else
                        {
                            if (_BulkRunnerQueue.TryDequeue(out List<Task> taskBulk))//TryDequeue以一个原子操作从
                                                                                 //ConcurrentQueue<T> 的开头移除并返回一个对象。
                            {               
                                // Pushed tasks are copied before the previous continuation is
                                // appended, so allTask never holds a continuation, on which
                                // RunSynchronously would throw.
                                allTask.AddRange(taskBulk);

                                if (waitAllTask != null)
                                {
                                    // With groups (A,B) and (C), continuation K1 waits on A and B,
                                    // the second list becomes [C, K1], and K2 waits on C and K1.
                                    taskBulk.Add(waitAllTask);
                                }

                                taskArrayCount--; //当前步骤执行完剩余任务组数                                                                                                                                 
                                // A cancel seen here raises Cancelled and ends this continuation
                                // Canceled, which the next group's ContinueWhenAll still treats as
                                // finished.
                                waitAllTask = parentFactory.ContinueWhenAll(taskBulk.ToArray(), completes =>
                                {
                                
                                    Trace.TraceInformation($"正在执行任务块条数:{taskBulk.Count}");
                                    if (token.IsCancellationRequested)
                                    {
                                        OnCancelled(_runworkEventArgs);
                                        Trace.TraceWarning("任务取消");
                                        token.ThrowIfCancellationRequested();
                                    }
                                },
                                    token,
                                    TaskContinuationOptions.ExecuteSynchronously,
                                    TaskScheduler.Current );
                            }
                                                       
                            else
                            {
                                // Reached only if another thread empties the queue between the
                                // IsEmpty check and TryDequeue.
                                Trace.TraceError("任务出队失败");
                                throw new IndexOutOfRangeException("任务出队失败");
                            }

                        }
                    } while (!_BulkRunnerQueue.IsEmpty);//queue为execute提供源

                    Trace.TraceInformation("任务组装完毕");
                    OnRunning(_runworkEventArgs);
                    // Tasks run one after another on this thread in dequeue order, not in
                    // parallel; each group's continuation fires once its group and the previous
                    // continuation are done.
                    allTask.ForEach(it =>
                    {                      
                        it.RunSynchronously();                           
                    });

                }
                else
                {
                    Trace.TraceInformation("当前队列为空");

                }

                // Catch logs a fault of the last continuation; Cancel hangs off the Catch task,
                // which ends Canceled whenever the last continuation does not fault.
                if (waitAllTask != null)
                    waitAllTask.Catch().Cancel();
                Trace.TraceInformation("任务执行结束");

                // Decided only by the token, so a cancel during the run can raise Cancelled both
                // in a continuation and here; an empty queue still reaches Completed.
                if (token.IsCancellationRequested)
                    OnCancelled(_runworkEventArgs);
                else
                    OnCompleted(_runworkEventArgs);
            }, _CancellationtokenSource.Token);           //返回Task
        }
        private void ya(Task i)
        {
            Trace.TraceInformation("任务完成");
            Console.WriteLine("任务执行结束");
            OnCompleted(_runworkEventArgs);
        }
    }
   public static class TaskRunningExtension
    {
        /// <summary>
        /// Returns the logging continuation, not the original task; that continuation is itself
        /// Canceled when the task does not fault.
        /// </summary>
        public static Task Catch(this Task task)
        {
            return task.ContinueWith(t => 
            {
                if (t != null && t.IsFaulted)
                {
                    var err = t.Exception; 
                    Trace.TraceError($"Exception by task{err}");
                }
            },            
            TaskContinuationOptions.OnlyOnFaulted);    //专门用于捕获异常的辅助任务
        }

        /// <summary>
        /// Prints only when the task ends Canceled, and returns the continuation.
        /// </summary>
        public static Task Cancel(this Task task)
        {
            return task.ContinueWith(t =>
            {
                Trace.TraceInformation("TaskRunner is cancelled.");
                Console.WriteLine("TaskRunner is cancelled.");
            },
            TaskContinuationOptions.OnlyOnCanceled);                //专门用于捕获取消行为的辅助任务          
        }



        /// <summary>
        /// Wraps the action in an unstarted Task without the shared token and queues it as a
        /// one-task group.
        /// </summary>
        public static TaskRunner Push(this TaskRunner taskRunning,Action p)
        {
            return Push(taskRunning , new List<Task> { new Task(p) });
        }

        /// <summary>
        /// All actions become one group, which Run executes in array order.
        /// </summary>
        public static TaskRunner Push(this TaskRunner taskRunning, params Action[] ps)
        {
            List<Task> li = new List<Task>();
            for (int i = 0; i < ps.Length; i++)
            {
                li.Add(new Task(ps[i]));
            }

            return Push(taskRunning, li);
        }

        /// <summary>
        /// The task must not be started yet, because Run calls RunSynchronously on it.
        /// </summary>
        public static TaskRunner Push(this TaskRunner taskRunning, Task t)
        {
            return Push(taskRunning, new List<Task> { t });
        }

        /// <summary>
        /// Every Push overload ends here; each call adds one group to the queue that Run drains.
        /// </summary>
        public static TaskRunner Push(this TaskRunner taskRunning , List<Task> ts )//任务队列压入，TaskRunner执行依赖于此
        {
            taskRunning.Enqueue(ts);
            return taskRunning;
        }
    }
}
