/*
 * Bridges JavaScript calls from the embedded browser to .NET services. Invoke parses each request
 * on a background task, answers four known keys by calling their services and posting an
 * asyncCallBack script to the request's frame, and passes any other or failed request to
 * Actions.Executer3. The constructor resolves IAction, starts the task from NetworkStatusInfo and
 * subscribes WebSocket host events to DispatchWSMessage and DispatchWSMessage4Inner handlers.
 * OnInitJavascript injects an embedded script and the camel-cased names of types carrying
 * ServiceMapperAttribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using FendaTec.Actions;
using FendaTec.Bizlogic;
using FendaTec.Common;
using FendaTec.Core;
using FendaTec.Core.Container;
using FendaTec.Entity;
using FendaTec.InnerService;
using FendaTec.Models;
using FendaTec.Services;
using FendaTec.Services.Bill;
using FendaTec.Services.BasicCommodityData;
using FendaTec.Services.Commodity;
using FendaTec.Services.Network;
using FendaTec.Utils;
using FendaTec.Services.Common;
using FendaTec.Services.SellingGoods;
using Microsoft.CSharp;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.IO;
using System.Reflection;

namespace FendaTec.Natives
{
    /// <summary>
    /// jsMethon反射调用
    /// </summary>
    public class NativeMethod2 : BasicModule, INativeMethod
    {
        public bool IsExtraFrame { get; set; } = false;

        public void Invoke(string request)
        {
            try
            {
                // Each call builds its own token source, scheduler and factory; both tasks share
                // the token, which nothing here cancels.
                var tokenSource2 = new CancellationTokenSource();
                //SingleLimit:最大并发数量
                var queue = new TaskFactory(new LimitedConcurrencyLevelTaskScheduler(1));
                // The request goes in as task state and comes out as a JsonArgument, so Invoke
                // returns before parsing or any service work finishes.
                queue.StartNew(i =>
                {
                    return JsonConvert.DeserializeObject<BaseAction.JsonArgument>((i as string));
                },
                request, tokenSource2.Token)
                    .ContinueWith(result =>
                    {
                        try
                        {
                        ServiceResult serviceResult = null;
                        // If parsing threw, reading Result rethrows it as an AggregateException,
                        // caught below before the request falls through to Executer3.
                        var jsonArgument = result.Result;
                        // Matching ignores case and outer spaces: " GetBasicCommodity " becomes
                        // "getbasiccommodity"; a null key throws and takes the same fallback.
                        var key = jsonArgument.key.Trim().ToLower();
                        LogHelper.Info(key + " 开始", "");
                        //调用获取商品 
                        switch (key)
                        {
                            // Only these four keys are answered here; any other key leaves
                            // serviceResult null, so the request goes on to Executer3.
                            case "refactororderno":
                                LogHelper.Info("refactorOrderno:" + request, "");
                                serviceResult = new FendaTec.Services.Bill.RefactorOrdernoService().RefactorOrderno(jsonArgument.param);
                                break;
                            case "querycommoditybybarcode":
                                LogHelper.Info("querycommoditybybarcode Invoke:" + request, "");
                                serviceResult = new QueryCommodityByBarcodeService().QueryCommodityByBarcode(jsonArgument.param);
                                break;
                            case "getbasiccommodity":
                                serviceResult = new GetBasicCommodityService().Action(jsonArgument.param);
                                break;
                            case "getspubyspucodelist":
                                serviceResult = new GetSpuBySpuCodeListService().GetSpuBySpuCode(jsonArgument.param);
                                break;
                        }
                        //自动回调
                        if (serviceResult != null)
                        {
                            // IsSuccess becomes the string "1" or "0" in the response.
                            var data = new BaseResponse<object>
                            {
                                ErrorCode = serviceResult.errorCode,
                                ErrorMsg = serviceResult.ErrorMessge,
                                Data = serviceResult.Data,
                                Success = serviceResult.IsSuccess ? "1" : "0"
                            };

                            // The key is echoed as sent, not in the trimmed lower-case form used
                            // for matching, together with taskid.
                            var callbackResult = new ServiceBaseResult()
                            {
                                key = jsonArgument.key,
                                taskid = jsonArgument.taskid
                            };

                            callbackResult.Result = data;

                            JsonSerializerSettings jsetting = new JsonSerializerSettings();
                            jsetting.NullValueHandling = NullValueHandling.Ignore;

                            // Null properties are dropped by jsetting; the JSON is then encoded
                            // before going inside asyncCallBack's single-quoted argument.
                            string js = CefCoreServices.EncodeScriptParam(JsonConvert.SerializeObject(callbackResult, Formatting.None, jsetting));

                            string functionName = "asyncCallBack('" + js + "');";

                            LogHelper.Info(key + " 结束", "");

                            // The reply goes to the frame named in the request, and the return
                            // keeps a handled request from also reaching Executer3.
                            CefCoreServices.Engine.NewCallbackCore(jsonArgument.frame, functionName);
                            return;
                        }
                        }
                        catch (Exception ex)
                        {
                            // Any exception in this block, even one after a service has run, is
                            // logged and then the raw request goes to Executer3.
                            LogHelper.Error("NativeMethod2.Invoke err request:" + request, ex);
                        }
                        Actions.Executer3(request);
                    },
                    tokenSource2.Token,
                    TaskContinuationOptions.None,
                    TaskScheduler.Default
                        );
            }
            catch (Exception ex)
            {
                // Only exceptions raised while scheduling land here; failures inside the tasks are
                // handled in the continuation.
                LogHelper.Error("NativeMethod2.Invoke err request:" + request, ex);
                Actions.Executer3(request);
            }

        }

        public string SyncInvoke(string request)
        {
            return Actions.SyncExecuter(request);
        }

        public void LocalInvoke(string name)
        {
            var temp = new { name };
            // For name "abc" this runs sync.invoke('{"name":"abc"}') in the main frame without
            // waiting for it.
            CefCoreServices.Engine.MainBrowser.GetBrowser().MainFrame.ExecuteJavaScriptAsync("sync.invoke('" + JsonConvert.SerializeObject(temp) + "')");
        }

        public void SendKey(string s)
        {
            System.Windows.Forms.SendKeys.SendWait(s);
        }

        public void ResLoadCheck()
        {
        }

        public void GetDeviceId(string request)
        {
            Actions.Executer2<DeviceInfoService>(request);
        }



        public void Cancel()
        {
            // Cancels by service type: DeviceInfoService here, the type GetDeviceId passes to
            // Executer2; CommodityService below.
            Actions.Cancel<DeviceInfoService>();
        }

        public void CancelLoadCommodity()
        {
            Actions.Cancel<CommodityService>();
        }



        /// <summary>
        /// On a background task, extracts build.zip into StartupPath\Library\build when that folder
        /// exists but lacks index.html; errors are only logged, so the task still completes
        /// normally.
        /// </summary>
        private Task CheckExtraH5()
        {
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    string zipPath = System.Windows.Forms.Application.StartupPath + "\\Library\\build";
                    if (System.IO.Directory.Exists(zipPath) && !System.IO.File.Exists(zipPath + "\\index.html"))
                    {
                        FileHelper.UnZip(zipPath + "\\build.zip", zipPath, true);
                    }

                }
                catch (Exception ex)
                {
                    LogHelper.Error("unzip err", ex);
                }

            });
        }

        public void DataChecker()
        {
            RootFac.Root.GetService<DataMatchingService>().F();
        }


        /// <summary>
        /// Uses +=, so each constructed instance adds another set of handlers to the shared
        /// WebSocketHost.Instance; master, slave and notice messages go to dispatch.func with a
        /// fixed target and hand back its id.
        /// </summary>
        private void InitWSHooks()
        {
            var dispatch = new DispatchWSMessage();
            var dispatchInner = new DispatchWSMessage4Inner();

            WebSocketHost.Instance.SendMasterFunc += (msg, id) =>
            {
                return dispatch.func(msg, DisPatchTarget.main, id);
            };

            WebSocketHost.Instance.SendSlaveFunc += (msg, id) =>
            {
                return dispatch.func(msg, DisPatchTarget.slave, id);
            };

            //重新加载商品
            WebSocketHost.Instance.LoadCommodityFunc += (msg,isWS) =>
            {
                // Unlike the LoadCommodity entry in DispatchWSMessage4Inner, which always sends
                // isWS as false, this forwards the host's isWS flag.
                Call<CommodityService>(new
                {
                    isAll = 0,
                    isLoadUserInfo = "1",
                    msg,
                    isWS
                });
            };
            WebSocketHost.Instance.UploadLogsFunc += (msg) =>
            {

                // Mapping is read per message; these keys are added by the DispatchWSMessage4Inner
                // constructor, and an absent key would throw KeyNotFoundException.
                dispatchInner.Mapping[DispatchTargetConfiguration.UploadLog](msg);
            };
            WebSocketHost.Instance.ChangeDutyFunc += (msg) =>
            {
                dispatchInner.Mapping[DispatchTargetConfiguration.ChangeDutyData](msg);
            };
            WebSocketHost.Instance.PushStockFunc += (msg) =>
            {

                dispatchInner.Mapping[DispatchTargetConfiguration.UpdaatePushStock](msg);
            };

            //推送活动
            WebSocketHost.Instance.PushActivityFunc += (msg, full) =>
            {
                Call<LoadingSaleActivity>(new { msg, full });
            };

            //通知前台
            WebSocketHost.Instance.NoticeFrontFunc += (msg, id) =>
            {
                return dispatch.func(msg, DisPatchTarget.main, id);
            };
        }

        private void OnRegisterServices()
        {

        }

        public void OnInitJavascript()
        {
            if (AppContext.Instance.OpenInjectJavascript)
            {
                List<string> lst = new List<string>();
                var services = Assembly.GetExecutingAssembly().GetTypes().Where(u => u.GetCustomAttributes(typeof(ServiceMapperAttribute), true).Length > 0).ToList();
                // GetManifestResourceStream returns null for an unknown resource name, and
                // StreamReader then throws ArgumentNullException.
                var streamReader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("FendaTec.Html.javascriptDebugger.js"));
                var script = streamReader.ReadToEnd();

                services.ForEach(u =>
                {
                    // Takes the first ServiceMapperAttribute per type; Mapper "GetBasicCommodity"
                    // is listed as "getBasicCommodity".
                    lst.Add(GetJavascriptName((u.GetCustomAttributes(typeof(ServiceMapperAttribute), true)[0] as ServiceMapperAttribute).Mapper));
                });

                // The script is sent before registerShotInvoke receives the JSON name list; with
                // MainBrowser null, neither is evaluated.
                CefCoreServices.Engine.MainBrowser?.GetBrowser().MainFrame.EvaluateScriptAsync(script);
                CefCoreServices.Engine.MainBrowser?.GetBrowser().MainFrame.EvaluateScriptAsync("registerShotInvoke('" + JsonConvert.SerializeObject(lst) + "')");
            }
        }

        /// <summary>
        /// Lower-cases only the first character, invariantly: "ABC" becomes "aBC"; null or empty
        /// gives an empty string, and false returns the input as is.
        /// </summary>
        string GetJavascriptName(string str, bool camelCaseJavascriptNames = true)
        {
            if (!camelCaseJavascriptNames)
                return str;

            if (string.IsNullOrEmpty(str))
                return String.Empty;
            return string.Concat(char.ToLowerInvariant(str[0]), str.Substring(1));
        }

        public NativeMethod2() : this(false)
        {
        }

        /// <summary>
        /// The public constructor always passes false, so every instance made through it resolves
        /// IAction, starts the network task and registers WebSocket hooks.
        /// </summary>
        private NativeMethod2(bool isSingle)
        {
            if (isSingle == false)
            {
                Actions = RootFac.Root.GetService<IAction>();
                OnRegisterServices();
                RootFac.Root.GetService<NetworkStatusInfo>().GetLoacalLanStatusTask().Start();
                GlobalContext.Instance.InitRemarkMapper += () =>
                {
                    var list = new FendaTec.Dao.ConfigDbManagers.RemarkManager();
                    var aa = new List<SkuRemarkEntity>();
                };
                InitWSHooks();
            }


        }

    }
}
