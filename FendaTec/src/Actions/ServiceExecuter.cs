using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using CefSharp;
using FendaTec.Common;
using FendaTec.Config;
using FendaTec.Core;
using FendaTec.Entity;
using log4net;
using Newtonsoft.Json;

namespace FendaTec.Actions
{
    /// <summary>
    /// 服务执行器:按key找到[ServiceMapper]服务,执行[ServiceMethodExecuter]方法,结果回调页面
    /// </summary>
    public class ServiceExecuter : RootFac, IAction
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(ServiceExecuter));

        private static Dictionary<string, Type> mappers;

        /// <summary>
        /// 每种服务最近一次执行的中断凭证
        /// </summary>
        private readonly ConcurrentDictionary<Type, CancellationTokenSource> tokens = new ConcurrentDictionary<Type, CancellationTokenSource>();

        /// <summary>
        /// 正在执行的服务(Multiple = false)
        /// </summary>
        private readonly ConcurrentDictionary<Type, bool> running = new ConcurrentDictionary<Type, bool>();

        private static Type FindService(string key)
        {
            if (mappers == null)
            {
                mappers = Assembly.GetExecutingAssembly().GetTypes()
                    .Select(t => new { t, a = t.GetCustomAttribute<ServiceMapperAttribute>(false) })
                    .Where(i => i.a != null)
                    .GroupBy(i => i.a.Mapper.ToUpper())
                    .ToDictionary(g => g.Key, g => g.First().t);
            }
            mappers.TryGetValue(key.Trim().ToUpper(), out Type type);
            return type;
        }

        public void Executer(string request, CallbackTargetOptions target)
        {
            Start(request, null, target);
        }

        public void Executer2<T>(string request)
        {
            Start(request, typeof(T), null);
        }

        public void Executer3(string request)
        {
            Start(request, null, null);
        }

        public string SyncExecuter(string request)
        {
            var argument = JsonConvert.DeserializeObject<BaseAction.JsonArgument>(request);
            var type = FindService(argument.key ?? "");
            var result = type == null ? NotFound(argument) : Execute(argument, type, null, false);
            return JsonConvert.SerializeObject(Callback(argument, result), Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        }

        public void Cancel<T>()
        {
            if (tokens.TryGetValue(typeof(T), out var source))
                source.Cancel();
        }

        private void Start(string request, Type type, CallbackTargetOptions? target)
        {
            var argument = JsonConvert.DeserializeObject<BaseAction.JsonArgument>(request);
            type = type ?? FindService(argument.key ?? "");
            if (type == null)
            {
                Send(argument, NotFound(argument), target ?? CallbackTargetOptions.CallbackMain, false);
                return;
            }
            var attribute = GetExecuters(type).Select(m => m.GetCustomAttribute<ServiceMethodExecuterAttribute>(true)).FirstOrDefault(a => a != null)
                ?? new ServiceMethodExecuterAttribute();
            Task.Factory.StartNew(() => Execute(argument, type, target, true), attribute.LongRun ? TaskCreationOptions.LongRunning : TaskCreationOptions.None);
        }

        private static ServiceResult NotFound(BaseAction.JsonArgument argument)
        {
            logger.Info(argument.key + " 服务未找到,请确认调用或服务是否合法");
            return new ServiceResult { IsSuccess = false, ErrorMessge = argument.key + " 服务未找到" };
        }

        private object Execute(BaseAction.JsonArgument argument, Type type, CallbackTargetOptions? target, bool callback)
        {
            var method = GetExecuters(type).FirstOrDefault();
            var attribute = method?.GetCustomAttribute<ServiceMethodExecuterAttribute>(true) ?? new ServiceMethodExecuterAttribute();
            var targets = target ?? attribute.CallTarget;
            bool send = callback && !attribute.IgnoreCallback && attribute.HasReturn && method?.ReturnType != typeof(void);
            object result;
            if (method == null)
            {
                logger.Info("未能从" + type.FullName + "中找到对应服务,请检查服务方法是否带有[ServiceMethodExecuter]特性");
                result = new ServiceResult { IsSuccess = false };
            }
            else if (method.IsDefined(typeof(WatchNetAttribute), true) && RuntimeContext.Instance.NetworkStatus == "0")
            {
                result = new ServiceResult { IsSuccess = false, errorCode = ErrorCode.APIError.GetHashCode().ToString(), ErrorMessge = "网络不可用" };
            }
            else if (!attribute.Multiple && !running.TryAdd(type, true))
            {
                result = new ServiceResult { IsSuccess = false, ErrorMessge = argument.key + " 正在执行" };
            }
            else
            {
                try
                {
                    result = Run(argument, type, method, attribute, targets);
                }
                finally
                {
                    if (!attribute.Multiple)
                        running.TryRemove(type, out _);
                }
            }
            if (send)
                Send(argument, result, targets, attribute.PostAllFrame);
            return result;
        }

        private object Run(BaseAction.JsonArgument argument, Type type, MethodInfo method, ServiceMethodExecuterAttribute attribute, CallbackTargetOptions targets)
        {
            if (attribute.CancelType != null)
            {
                if (tokens.TryGetValue(attribute.CancelType, out var other))
                    other.Cancel();
            }
            var source = new CancellationTokenSource();
            tokens[type] = source;
            object instance = null;
            try
            {
                instance = CreateService(type);
                var logic = instance as ServiceSupplyLogic;
                if (logic != null)
                {
                    logic.Token = source.Token;
                    if (attribute.Report)
                        logic.Reporter = Reporter(argument, targets, attribute);
                    logic.RaiseBeforeExec();
                }
                (instance as IServiceBehavior)?.OnBeforeExec();
                var result = InvokeExecuter(instance, method, new[] { argument.param });
                (instance as IServiceBehavior)?.OnAfterExec();
                (instance as IServiceBehavior)?.OnSuccess();
                logic?.RaiseAfterExec();
                return result;
            }
            catch (Exception ex)
            {
                logger.Error(argument.key + " 执行异常", ex);
                (instance as ServiceSupplyLogic)?.RaiseCancelEffect();
                return new ServiceResult { IsSuccess = false, errorCode = ErrorCode.SysError.GetHashCode().ToString(), ErrorMessge = ex.Message };
            }
        }

        /// <summary>
        /// 进度报告:按请求的key和taskid回调;ReportOnce或Once时相同的进度只报告一次
        /// </summary>
        private Action<object> Reporter(BaseAction.JsonArgument argument, CallbackTargetOptions targets, ServiceMethodExecuterAttribute attribute)
        {
            bool once = attribute.ReportOnce || attribute.ReportRegistrationOption == ReportRegistrationOption.Once;
            string last = null;
            return data =>
            {
                var result = data as ServiceResult ?? new ServiceResult { Data = data };
                var json = JsonConvert.SerializeObject(result.Data);
                lock (this)
                {
                    if (once && json == last)
                        return;
                    last = json;
                }
                Send(argument, result, targets, attribute.PostAllFrame);
            };
        }

        private static ServiceBaseResult Callback(BaseAction.JsonArgument argument, object result)
        {
            var serviceResult = result as ServiceResult ?? (result == null ? new ServiceResult { IsSuccess = false } : new ServiceResult { Data = result });
            return new ServiceBaseResult
            {
                key = argument.key,
                taskid = argument.taskid,
                Result = new BaseResponse<object>
                {
                    ErrorCode = serviceResult.errorCode,
                    ErrorMsg = serviceResult.ErrorMessge,
                    Data = serviceResult.Data,
                    Success = serviceResult.IsSuccess ? "1" : "0"
                }
            };
        }

        /// <summary>
        /// asyncCallBack('结果')回调到主屏和/或副屏
        /// </summary>
        private static void Send(BaseAction.JsonArgument argument, object result, CallbackTargetOptions targets, bool allFrame)
        {
            var json = JsonConvert.SerializeObject(Callback(argument, result), Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            string script = "asyncCallBack('" + CefCoreServices.EncodeScriptParam(json) + "');";
            if (allFrame || targets.HasFlag(CallbackTargetOptions.CallbackMain))
                CefCoreServices.Engine.NewCallbackCore(argument.frame, script);
            if (allFrame || targets.HasFlag(CallbackTargetOptions.CallbackSecond))
                CefCoreServices.Engine.SecondScreenBrowser?.ExecuteScriptAsync(script);
        }
    }
}
