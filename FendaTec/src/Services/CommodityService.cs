/*
 * Refreshes the terminal's local commodity and configuration data from the server, inside a data
 * backup that is restored when a load fails or is cancelled. LoadCommodityData sets up the API
 * link by terminal role and pulls restaurant side data. It then sends isAll 0 or 2 through
 * CheckLoadLast, which runs one load at a time and folds requests arriving meanwhile into a single
 * rerun. LoadCommodityInfo refreshes user data and asks the server whether commodities changed and
 * whether downloading is allowed. Only then does it run ShopBasicData, which fetches uid change
 * sets, loads SKU and SPU data from a file or in parallel batches, adds package-group data and
 * fans out promotions, templates, stock and fee loaders. Every pass then rebuilds InitConfig from
 * cached user data and loader results, stores it with the request time, and starts the commodity
 * data build in the background, while FirstState and NextStartState in RuntimeContext are zeroed
 * on failure.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using FendaTec.Actions;
using FendaTec.Bizlogic;
using FendaTec.Common;
using FendaTec.Core;
using FendaTec.Core.Container;
using FendaTec.Core.InterFaces;
using FendaTec.Dao;
using FendaTec.Dao.ConfigDbManagers;
using FendaTec.Dao.DbContexts;
using FendaTec.Dao.DbManagers;
using FendaTec.Dao.StableDbContexts;
using FendaTec.Device.Controller;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Services.BasicCommodityData;
using FendaTec.Services.BasicCommodityData.Restaurant;
using FendaTec.Services.Common;
using FendaTec.Services.Config;
using FendaTec.Services.Hardware;
using FendaTec.Services.Login;
using FendaTec.Services.Restaurant;
using FendaTec.Services.SellingGoods;
using FendaTec.Utils;
using static FendaTec.Services.HttpListener.WebSocketServerHost;


namespace FendaTec.Services
{
    [ServiceMapper(Mapper = "loadCommodityData")]
    public class CommodityService : ServiceSupplyLogic
    {

        /// <summary>
        /// Builds the SKU, SPU and SKU barcode indexes; it is called here only after a full load
        /// (isall 1).
        /// </summary>
        private FendaTec.Dao.IndexServices inserService = new FendaTec.Dao.IndexServices();

        /// <summary>
        /// Returns the change set for a load: a request time, an operatetype, an optional file url
        /// and file type, and batches of SKU and SPU uids.
        /// </summary>
        private LoadingCommodityUIDS _uids;

        /// <summary>
        /// Bulk-loads commodities from a file url when operatetype is 1 or 2, for both the
        /// commodity and the package-group change sets.
        /// </summary>
        private LoadComodityByFile _tempdb;

        /// <summary>
        /// Loads one SKU uid batch; it is called from parallel tasks, so calls run concurrently
        /// with each other and with the SPU batches.
        /// </summary>
        private LoadingCommoditySKUByUIDS _skus;

        private LoadingCommoditySPUByUIDS _spus;

        private LoadingCommodityProperty _property;

        private LoadingMbPayStmsSalemsData _payAndStms;

        private ClearCommodityByUIDS _clearService;

        private ChangeDutyManager _changeDutyManager;

        /// <summary>
        /// Cache store: USER_INFO_DATA is read from it and the serialized InitConfig is written
        /// back to it on each successful pass.
        /// </summary>
        private ConfigInfoEntityManager _configInfoManager;

        /// <summary>
        /// Server API used for the change and download checks, member levels and the paid member
        /// list.
        /// </summary>
        private EvderiaManager _api;

        /// <summary>
        /// Re-queries and overwrites receipt templates; ShopBasicData skips it when isall is 2.
        /// </summary>
        private QueryModelsAndCover _queryModels;

        private AfterLoginService _loginAfterProcess;

        private LoadingPackageGroups _packageGroups;

        private PracticeService _practiceService;

        private GroupManager groupManager;

        /// <summary>
        /// Supplies the download config list; its entry with datadownloadtype 1 drives the template
        /// reload.
        /// </summary>
        private DataDownloadConfigManager _dataDownloadConfigManager;

        /// <summary>
        /// Checks local bills as the last step of a successful load.
        /// </summary>
        private NativeMethod nativeMethod;



        /// <summary>
        /// Ties the backup lifecycle to the service hooks: a snapshot is taken before execution and
        /// dropped after it, and on cancel it is restored and then dropped, so a cancelled load
        /// leaves the previous data in place.
        /// </summary>
        public CommodityService()
        {
            this.CancelEffect += () =>
            {
                LogHelper.Info("取消数据加载，恢复数据备份");
                // Restore has to come before DeleteBackupData, since the delete removes the
                // snapshot the restore reads from.
                BaseDataHelper.Instance.RestoreData();
                BaseDataHelper.Instance.DeleteBackupData();
            };
            this.BeforeExec += () =>
            {
                BaseDataHelper.Instance.BackupData();
            };
            this.AfterExec += () =>
            {
                BaseDataHelper.Instance.DeleteBackupData();
            };
        }


        /// <summary>
        /// Entry point. param must carry isAll convertible to int. On an exception it logs, zeroes
        /// both state flags and returns whatever serviceRes holds at that point, a fresh
        /// unsuccessful ServiceResult if no load had returned yet.
        /// </summary>
        [ServiceMethodExecuter(Report = true, ReportOnce = true)]
        public ServiceResult LoadCommodityData(dynamic param)
        {
            var serviceRes = new ServiceResult();
            try
            {
                // A terminal that is not the main POS only pulls the cloud API info before
                // loading.
                if (!RuntimeContext.Instance.IsMainPos)//如果是pos出单
                {
                    RootFac.Root.GetService<ILinkMaps>().GetApiInfo();
                    LogHelper.Info($"拉云端数据同步成功 param:{JsonConvert.SerializeObject(param)}");
                }
                else
                {
                    var list = new List<MainPosDeviceModel>();
                    // On the main POS the device list decides the setup; an unsuccessful call or
                    // null data leaves the list empty, which is treated like having no devices.
                    var res = new GetMainPosDeviceListService().Fun();
                    if (res.IsSuccess && res.Data != null)
                    {
                        list = JsonConvert.DeserializeObject<List<MainPosDeviceModel>>(JsonConvert.SerializeObject(res.Data));
                    }
                    // With no devices the main POS takes the same API info path as other
                    // terminals; otherwise it refreshes the config list and then applies the main
                    // POS config.
                    if (list.Count == 0)//主pos连接pos sdk
                     {
                        RootFac.Root.GetService<ILinkMaps>().GetApiInfo();
                    }
                    else//主pos连接分机
                     {
                        new ConfigInfoService().QueryConfigList("", "");
                        RootFac.Root.GetService<ILinkMaps>().MainPosConfig();
                    }
                }

                // Restaurant side data loads when PosCashierMode is 0 or on the main POS; the
                // three table loaders run only on the main POS.
                if (RuntimeContext.Instance.PosCashierMode == 0 || RuntimeContext.Instance.IsMainPos)
                {
                    if (RuntimeContext.Instance.IsMainPos)
                    {
                        this.Call<LoadingRestaurantTableConfig>();
                        this.Call<LoadingRestaurantTableArea>();
                        this.Call<LoadingRestaurantTableCategory>();
                    }
                    this.Call<LoadingAssistantService>();
                    this.Call<LoadingPosChargesService>();
                    this.Call<LoadingTableRequiredMenuService>();
                    this.Call<LoadingRefundReason>();
                }

                // A missing or non-numeric isAll makes this cast throw, which ends in the catch
                // below with both flags zeroed.
                int isall = (int)param.isAll;
                string isLoadUserInfo = param.isLoadUserInfo;
                bool isWS = param.isWS == null ? false : (bool)param.isWS; //判断是websocket过来的消息
                string msg = param.msg == "" ? "" : param.msg;
                // isAll 0 and 2 pass through the CheckLoadLast gate; any other value, 1 included,
                // loads directly and is not gated against overlapping loads.
                if (isall == 0 || isall == 2)
                {
                    serviceRes = CheckLoadLast(isall, isLoadUserInfo, isWS);
                }
                else
                {
                    serviceRes = LoadCommodityInfo(isall, isLoadUserInfo, false);
                }
                //如果失败则开启网络状态检测
                if (!serviceRes.IsSuccess)
                {
                    // Zeroing both flags reopens CheckLoadLast for the next request and drops any
                    // queued rerun.
                    RuntimeContext.Instance.NextStartState = 0;
                    RuntimeContext.Instance.FirstState = 0;
                }

                if (isWS)
                {
                    // Requests that came over the WebSocket are handed back to the host with msg
                    // and the value 1 after the load, whatever its result.
                    WebSocketHost.Instance.ExtraProcess(msg, 1);
                }

                return serviceRes;
            }
            catch (Exception ex)
            {
                RuntimeContext.Instance.NextStartState = 0;
                RuntimeContext.Instance.FirstState = 0;
                LogHelper.Error("LoadCommodityData Ex", ex);
                return serviceRes;
            }
        }

        private ServiceResult LoadCommodityInfo(int isall, string isLoadUserInfo, bool isWS = false)
        {
            // User data is refreshed through LoadUserData on every call before the commodity load
            // starts.
            Report(50, "正在更新用户信息");
            UpdateUserInfo();
            LogHelper.Info("更新用户信息成功");
            return LoadCommodityInfo(isall, isWS);
        }

        /// <summary>
        /// Core load. Data.data is "0" on success; on failure it is ischangeResult, which is "1"
        /// when the server reported no change and no full load was forced, and "0" otherwise,
        /// including failures before the change check.
        /// </summary>
        private ServiceResult LoadCommodityInfo(int isall, bool isWS = false)
        {
            var currentUser = LoginUserManager.Instance.UserEntity;
            var initConfigModel = new InitConfig();
            var commodityInfoVMModel = new CommodityInfoVM();
            commodityInfoVMModel.shopcode = currentUser.shopcode;
            commodityInfoVMModel.branchcode = currentUser.branchcode;
            var ischangeResult = "0";


            // Reads the previously stored request time, which is the baseline for an incremental
            // load.
            var dbCommodityInfoVMModel = new CommodityInfoVMContext().GetLastRequestTime();

            var loadConfigList = _dataDownloadConfigManager.GetDataDownloadConfigList();
            // No stored time forces a full load, whatever the caller asked; for example an isall 2
            // request becomes isall 1 and therefore also reloads receipt templates.
            if (string.IsNullOrEmpty(dbCommodityInfoVMModel.requesttime))
            {
                isall = 1;
            }
            //增加判断商品是否更新条件
            try
            {

                // Both checks block on the API and throw when the response's success is not "1",
                // so a server error goes to the restore path in the catch below.
                var ischange = CheckCommodityChange(dbCommodityInfoVMModel.requesttime);
                var isDownLoad = CheckIsDownLoad();
                LogHelper.Info($"判断商品是否变动: {ischange} 可以数据下载:{isDownLoad}  是否是增量：{isall} ");

                if (ischange == false)
                {
                    ischangeResult = "1";
                }

                var shopBasicDataResult = new ShopBasicDataResult();


                // 商品信息需用到的数据
                if (isall == 1 || (ischange && isDownLoad))
                {
                    // Entered on a full load, or on an incremental one only when the server
                    // reports a change and allows downloading; resetting ischangeResult marks any
                    // later failure as one during a real download.
                    ischangeResult = "0";
                    shopBasicDataResult = ShopBasicData(isall, dbCommodityInfoVMModel, loadConfigList, isWS);
                    // The new request time comes from the uid request inside ShopBasicData; it is
                    // stored with this load's row further down only if every later step succeeds.
                    commodityInfoVMModel.requesttime = shopBasicDataResult.RequestTime;

                    // After a download the push counter restarts at 0 and the front end is told
                    // that basic data changed; the main POS also sends a loadingData message.
                    RuntimeContext.Instance.PosDataPushTypeCount = 0;
                    this.Call<PushFrontMessageService>(new { type = "modfiybasicdata", msg = "0" });
                    if (RuntimeContext.Instance.IsMainPos)
                    {
                        new MainPosEcho().SendMessage("loadingData", "配置信息已更新");
                    }

                }
                else
                {
                    // Without a download the previous request time is carried forward, so the next
                    // incremental load starts from the same baseline.
                    commodityInfoVMModel.requesttime = dbCommodityInfoVMModel.requesttime;
                    LogHelper.Info("已跳过数据加载部分阶段");
                }
                LoginUserManager.Instance.requesttime = commodityInfoVMModel.requesttime;

                // Everything from here runs on every pass, downloaded or not, and rebuilds
                // InitConfig from local loaders and server data.
                this.Call<LoadGroupData>();

                // 商品信息需用到的数据
                Report(950, "正在加载基础数据");

                // The as-cast gives null for an unexpected result type, and the member reads below
                // would then throw into the catch.
                var moneyGroupObj = this.Call<LoadingMbPayStmsSalemsData>() as LoadingMbPayStmsSalemsDataResult;
                commodityInfoVMModel.comboactivityBasic = moneyGroupObj.VmData.comboactivityBasic;
                commodityInfoVMModel.payTypePos = ((string)moneyGroupObj.VmData.payTypePos);
                commodityInfoVMModel.paytypes = moneyGroupObj.VmData.paytypes;
                commodityInfoVMModel.promotion = "";
                commodityInfoVMModel.suppliers = new List<SupplierEntity>();

                var attributeObj = this.Call<LoadingCommodityProperty>() as LoadingCommodityPropertyResult;
                initConfigModel.categoryTree = attributeObj.categoryTree;
                // GetCommodityInfo reads the tree back from this column.
                commodityInfoVMModel.categorytrees = JsonConvert.SerializeObject(attributeObj.categoryTree);
                initConfigModel.groups = attributeObj.groups;
                initConfigModel.links = attributeObj.links;
                initConfigModel.specList = attributeObj.specList;
                initConfigModel.units = attributeObj.units;
                initConfigModel.payTypePos = moneyGroupObj.payTypePos;
                initConfigModel.comboActivity = moneyGroupObj.comboActivity;

                // USER_INFO_DATA must hold JSON with at least user, branch and shop, since branch
                // and shop are dereferenced for the member level request; a null entry makes
                // deserialization throw.
                dynamic user = JsonConvert.DeserializeObject(_configInfoManager.getDataToCache("USER_INFO_DATA"));
                initConfigModel.user = user.user;
                initConfigModel.branch = user.branch;
                initConfigModel.shop = user.shop;
                initConfigModel.branchPayWay = user.branchPayWay;
                initConfigModel.branchConfig = user.branchConfig;
                initConfigModel.branchTemplate = user.branchTemplate;
                initConfigModel.mbmsConfig = user.mbmsConfig;
                initConfigModel.shopConfig = user.shopConfig;
                initConfigModel.posConfig = user.posConfig;
                initConfigModel.deviceConfig = user.deviceConfig;
                initConfigModel.cashierGrantStr = user.cashierGrantStr;
                initConfigModel.menuListStr = user.menuListStr;
                initConfigModel.ssoInfo = user.ssoInfo;
                initConfigModel.menuList = user.menuList;
                initConfigModel.cashiergrantlist = user.cashiergrantlist;
                initConfigModel.expirestime = user.expirestime;//有效期时间戳
                // The shift code comes from the local change-duty config, not from the cached user
                // data.
                initConfigModel.changedutycode = _changeDutyManager.GetChangeDutyConfig();
                LogHelper.Info($"changedutycode：{initConfigModel.changedutycode}", "班次号loadCommodityData加载基础数据");
                initConfigModel.branchtemplatemodelmap = user.branchtemplatemodelmap;
                initConfigModel.pos_device_act_rule = user.pos_device_act_rule;
                //会员等级数据
                dynamic memberLevelRes = _api.GetLoadingMemberlevelsData(user.shop.shopflag.ToString(), user.branch.publicmember.ToString(), user.branch.companycode.ToString());

                // Member levels and the paid member list are optional: a failed call is only
                // logged, the InitConfig field stays unset and the load continues.
                if (memberLevelRes.IsSuccess && !string.IsNullOrEmpty(memberLevelRes.Result))
                {
                    dynamic memberLevelResObj = JsonConvert.DeserializeObject(memberLevelRes.Result);
                    initConfigModel.memberLevelList = memberLevelResObj.data.memberlevels;
                }
                else
                {
                    LogHelper.Error($"加载会员登记,response:{memberLevelRes.Result}");
                }

                //付费会员
                var memberPayRes = _api.QueryMemberPayList(currentUser.branchcode);

                if (memberPayRes.IsSuccess && !string.IsNullOrEmpty(memberPayRes.Result))
                {
                    dynamic memberPayResObj = JsonConvert.DeserializeObject(memberPayRes.Result);
                    initConfigModel.memberPayList = memberPayResObj.data;
                }
                else
                {
                    LogHelper.Error($"获取付费会员列表,response:{memberPayRes.Result}");
                }



                // Stores this pass's request time, pay types, combo activities and category tree
                // as a new row.
                DBUtils.Instance.DbManager.Insert(commodityInfoVMModel);

                // The InitConfig cache entry is rewritten on every successful pass, even when
                // nothing was downloaded.
                _configInfoManager.SetDataToCache("InitConfig", JsonConvert.SerializeObject(initConfigModel));


                //获取黑名单
                new BlackListService().GetBlackListByApi();
                try
                {
                    // Indexes are created only on a full load; a failure here is logged and does
                    // not fail the load.
                    if (isall == 1)
                    {
                        inserService.CreateSKUEntityIndex();
                        inserService.CreateSPUEntityIndex();
                        inserService.CreateSKUEntityBarcodeIndex();
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Info($"SKUEntity创建索引异常：{ex}");
                }

                // A true result from SPUClickManager.DelAllInfo also forces the SPU index rebuild,
                // even on an incremental load with no change.
                var isDeleteLocalSortSpuIndex = new SPUClickManager().DelAllInfo();

                if (isall == 1 || ((ischange && isDownLoad) || isDeleteLocalSortSpuIndex))
                {
                    BasicCommodityDataService.BuildSPUIndexData();
                }

                // The commodity data build is not awaited: success is reported and returned while
                // it may still be running, and its exceptions never reach this method's catch.
                Task.Factory.StartNew(() =>
                {
                    BasicCommodityDataService.BuildCommodityData();
                });
                Report(1000, "数据加载完成");
                nativeMethod.CheckLocalBill();

                return new ServiceResult() { IsSuccess = true, Data = new { data = "0" } };
            }
            catch (Exception ex)
            {
                // Any exception ends here, including OperationCanceledException from CheckCancel
                // and AggregateException from the batch or background tasks; the backup is
                // restored and dropped and both flags are zeroed.
                LogHelper.Error("LoadCommodityData", ex);

                BaseDataHelper.Instance.RestoreData();
                BaseDataHelper.Instance.DeleteBackupData();
                var res = new ServiceResult();
                res.Data = new { data = ischangeResult };
                res.IsSuccess = false;
                RuntimeContext.Instance.FirstState = 0;
                RuntimeContext.Instance.NextStartState = 0;
                // When IsMaintain is 1 the failure carries a maintenance message and error code
                // for the caller.
                if (RuntimeContext.Instance.IsMaintain == 1)
                {
                    res.ErrorMessge = "当前环境正在维护状态";
                    res.errorCode = "current.env.server.maintenance";
                }
                return res;
            }

        }

        /// <summary>
        /// Mutates and returns obj: each uid list gets the package-group uids and two fixed uids
        /// appended, comma separated. Example: allSkuuids "a,b " with package "c" gives
        /// "a,b,c,dbh-uid-0000-0001,bjf-uid-0000-0001", while an empty package list leaves an empty
        /// entry, "a,b,,dbh-uid-0000-0001,...".
        /// </summary>
        private IResultLoadingCommodityUIDS JoinObj(ResultLoadingCommodityUIDS obj, IResultLoadingCommodityUIDS packageGroupObj)
        {
            obj.allSpuuids = obj.allSpuuids.TrimEnd()
                + ","
                + packageGroupObj.allSpuuids.Trim()
                + ",dbh-uid-0000-0001,bjf-uid-0000-0001";
            obj.allSkuuids = obj.allSkuuids.TrimEnd()
                + ","
                + packageGroupObj.allSkuuids.Trim()
                + ",dbh-uid-0000-0001,bjf-uid-0000-0001";
            return obj;
        }

        /// <summary>
        /// Asks the server whether commodities changed since requestTime, blocking on the call; a
        /// success other than "1" throws with the server's errorMsg, otherwise data.ischange is
        /// returned as the bool.
        /// </summary>
        private bool CheckCommodityChange(string requestTime)
        {
            var str = _api.CheckCommodity(requestTime).Result;
            LogHelper.Info("CheckCommodity", "response :" + str);
            dynamic one = JsonConvert.DeserializeObject(str);
            if (!"1".Equals(one.success.ToString()))
            {
                throw new Exception(one.errorMsg.ToString());
            }

            return one.data?.ischange;
        }

        /// <summary>
        /// Cancellation point between phases: the backup is restored and dropped before
        /// OperationCanceledException is thrown, so the data is back before the exception unwinds
        /// through LoadCommodityInfo.
        /// </summary>
        private void CheckCancel()
        {
            if (Token.IsCancellationRequested)
            {
                LogHelper.Info("取消数据加载，恢复数据备份");
                BaseDataHelper.Instance.RestoreData();
                BaseDataHelper.Instance.DeleteBackupData();
                Token.ThrowIfCancellationRequested();
            }
        }

        /// <summary>
        /// 处理状态，避免重复加载 
        /// </summary>
        /// <param name="isall"></param>
        /// <param name="isLoadUserInfo"></param>
        /// <param name="isWS"></param>
        /// <returns></returns>
        public ServiceResult CheckLoadLast(int isall, string isLoadUserInfo, bool isWS)
        {
            // Gate on FirstState (0 idle, 1 loading) and NextStartState (0 nothing queued, 1
            // queued, 2 rerun running). Example: request A finds 0 and loads; request B arrives
            // meanwhile, sets NextStartState to 1 and returns success at once; when A's load ends
            // it sees 1 and runs one more load, so any number of requests during A collapse into
            // that one rerun.
            ServiceResult res = new ServiceResult();
            LogHelper.Info($"FirstState:{RuntimeContext.Instance.FirstState}");
            if (RuntimeContext.Instance.FirstState == 0)//对应一开始默认状态
            {
                RuntimeContext.Instance.FirstState = 1;//修改状态，第一次只执行加载策略
                // A failed load zeroes both flags in its catch, so after a failure a queued
                // request is not rerun.
                res = LoadCommodityInfo(isall, isLoadUserInfo, isWS);
                if (RuntimeContext.Instance.NextStartState == 1)//在第一次加载过程中又收到同步请求
                {
                    RuntimeContext.Instance.NextStartState = 2;//修改状态，接收其他同步策略
                    res = LoadCommodityInfo(isall, isLoadUserInfo, isWS);
                    RuntimeContext.Instance.NextStartState = 0;//处理后改为默认状态
                }
                // FirstState returns to 0 only after the possible rerun, so requests arriving
                // during the rerun are still turned away with success.
                RuntimeContext.Instance.FirstState = 0;
            }
            else
            {
                RuntimeContext.Instance.NextStartState = 1;
                // A deferred request reports success although nothing was loaded for it yet.
                res.IsSuccess = true;
            }
            return res;
        }

        /// <summary>
        /// Same contract as CheckCommodityChange; returns data.status as whether downloading is
        /// allowed.
        /// </summary>
        private bool CheckIsDownLoad()
        {
            var str = _api.CheckIsDownload().Result;
            LogHelper.Info("CheckIsDownload", "response :" + str);
            dynamic one = JsonConvert.DeserializeObject(str);
            if (!"1".Equals(one.success.ToString()))
            {
                throw new Exception(one.errorMsg.ToString());
            }
            return one.data?.status;
        }

        private void UpdateUserInfo()
        {
            this.Call<LoadUserData>();
        }

        /// <summary>
        /// Downloads commodity changes and then runs the dependent loaders, with progress reports
        /// from 150 to 900; exceptions propagate to LoadCommodityInfo, which restores the backup.
        /// </summary>
        private ShopBasicDataResult ShopBasicData(int isall, CommodityInfoVM commodityInfoVMModel, List<DataDownloadConfig> loadConfigList, bool isWS = false)
        {
            ShopBasicDataResult vm = new ShopBasicDataResult();
            Report(150, "正在加载商品数据");
            // The true flag asks for the full set; otherwise the request asks for the change set
            // since the stored request time.
            var resultLoadingCommodityUIDS = _uids.RequestLoadingCommodityUIDS(isall == 1, commodityInfoVMModel.requesttime);
            if (resultLoadingCommodityUIDS == null)
            {
                throw new ArgumentNullException("resultLoadingCommodityUIDS");
            }

            vm.RequestTime = resultLoadingCommodityUIDS.requesttime;

            Report(200, "正在加载商品数据");
            CheckCancel();
            LogHelper.Info($"加载商品数据格式:{resultLoadingCommodityUIDS.operatetype}");

            // operatetype selects the transport: 1 loads only a file, 3 only uid batches, 2 both
            // with the file first; any other value loads neither.
            if (resultLoadingCommodityUIDS.operatetype == 1 ||
                resultLoadingCommodityUIDS.operatetype == 2)
            {
                Report(250, "正在加载商品数据");
                if (!string.IsNullOrEmpty(resultLoadingCommodityUIDS.fileurl))
                {
                    _tempdb.LoadComodity(resultLoadingCommodityUIDS.fileurl, resultLoadingCommodityUIDS.filetype);
                }
            }

            Report(300, "正在加载商品数据");
            if (resultLoadingCommodityUIDS.operatetype == 3 ||
                resultLoadingCommodityUIDS.operatetype == 2)
            {
                // Each entry is a batch holding a comma-separated uid string, keyed "skuuids" for
                // SKU batches and "spuuids" for SPU batches, as the code below reads them.
                var skusGroup = resultLoadingCommodityUIDS.skuuidsArray;
                var spusGroup = resultLoadingCommodityUIDS.spuuidsArray;

                if (skusGroup.Count > 0 || spusGroup.Count > 0)
                {
                    var taskFac = new TaskFactory();
                    var tasks = new List<Task>();


                    // One task per batch; the SKU loader also receives isall, the SPU loader does
                    // not.
                    skusGroup.ForEach(i =>
                    {
                        tasks.Add(
                            taskFac.StartNew(() =>
                                {
                                    _skus.GetLoadingCommoditySKUByUIDS(i, isall);
                                    return ;
                                }
                            )
                        );
                    });

                    spusGroup.ForEach(i =>
                    {
                        tasks.Add(
                            taskFac.StartNew(() =>
                                {
                                    _spus.GetLoadingCommoditySPUByUIDS(i);
                                    return ;
                                }
                            )
                        );
                    });

                    // Each batch of uids loads on its own task. A failed batch is reported in the
                    // progress and then aborts the load.
                    var task = taskFac.ContinueWhenAll(tasks.ToArray(),
                        ts => { Task.WaitAll(ts); LogHelper.Info("加载商品数据成功"); });
                    // The exception from Wait is discarded because the outcome is read from
                    // task.Status; Task.WaitAll inside the continuation turns any faulted batch
                    // into a faulted continuation.
                    try
                    {
                        task.Wait();
                    }
                    catch
                    {
                    }
                    switch (task.Status)
                    {
                        case TaskStatus.RanToCompletion:
                            Report(360, "商品数据加载成功");
                            break;
                        case TaskStatus.Faulted:
                            Report(370, "商品数据加载失败");
                            throw task.Exception;
                        default:
                            Report(380);
                            break;
                    }

                    // Barcode-scale sync runs only on incremental loads that touched SKUs, in a
                    // task that is not awaited, so it can still run after the load has returned.
                    if (isall != 1 && skusGroup.Count > 0)
                    {
                        //自动同步条码秤
                        try
                        {
                            taskFac.StartNew(() =>
                                {

                                    var deviceInstanceList = RootFac.Root.GetService<ILinkMaps>().GetDeviceList();

                                    List<DeviceInstance> barcodeScaleList = new List<DeviceInstance>();

                                    if (deviceInstanceList != null && deviceInstanceList.Count > 0)
                                    {
                                        // Only devices with devicetype "4", isopen "1" and
                                        // autoSync "1" take part.
                                        barcodeScaleList = deviceInstanceList
                                            .Where(it => it.devicetype == "4" && it.isopen == "1" && it.autoSync == "1").ToList();

                                    }

                                    if (barcodeScaleList != null && barcodeScaleList.Count > 0)
                                    {
                                        LogHelper.Info("自动同步条码秤 skuuidsArray:" + JsonConvert.SerializeObject(skusGroup));

                                        foreach (var skus in skusGroup)
                                        {
                                            // The commodities for this batch's uids are fetched
                                            // once and then matched against each scale.
                                            var list = skus["skuuids"].Split(',').ToList();
                                            var plus = new SPUManager(LoginUserManager.Instance.UserEntity).GetWeightCommodityWithNoPage(0, "", "", list);

                                            if (plus == null || plus.Count == 0) continue;

                                            // Error messages from all scales for this batch
                                            // collect here and are pushed once per batch.
                                            StringBuilder str = new StringBuilder();
                                            foreach (var scale in barcodeScaleList)
                                            {
                                                var guid = scale.guid;
                                                //筛选出已经同步的商品出来
                                                var pluSyncList = new List<PluMessageEntity>();
                                                // Only uids that already have a sync record for this
                                                // scale are resent; a scale with no records, or with
                                                // records matching no fetched commodity, is skipped.
                                                var syncBarcodeScaleList = new SyncBarcodeScaleManger(LoginUserManager.Instance.UserEntity).GetListByDeviceCode(guid, list);
                                                if (syncBarcodeScaleList == null || syncBarcodeScaleList.Count == 0) continue;
                                                foreach (var sbs in syncBarcodeScaleList)
                                                {
                                                    var pse = plus.FirstOrDefault(k => k.uid == sbs.uid);
                                                    if (pse != null)
                                                    {
                                                        pluSyncList.Add(pse);
                                                    }
                                                }
                                                if (pluSyncList.Count <= 0) continue;
                                                // The JSON round trip turns the entity list into the
                                                // dynamic form that is passed to SyncCommoditySort.
                                                dynamic pluList = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(pluSyncList));
                                                // The outer list starts with one empty inner list; a
                                                // found controller goes into a second inner list,
                                                // and a guid with no matching device leaves only the
                                                // empty one.
                                                List<List<BarcodeScaleController>> lists =
                                                    new List<List<BarcodeScaleController>>() { new List<BarcodeScaleController>() };
                                                var device = RootFac.Root.GetService<ILinkMaps>().SearchByGuid(guid);
                                                if (device != null)
                                                {
                                                    var barcodeScale = device as BarcodeScaleController;
                                                    lists.Add(new List<BarcodeScaleController>() { barcodeScale });
                                                }

                                                ServiceResult res = new SyncCommodityUtils().SyncCommoditySort(pluList, lists, 0, null, Token, true);
                                                LogHelper.Info("自动同步条码秤成功,,商品uid:" + string.Join(",", plus.Select(tt => tt.uid)) + ", 同步uid:" + string.Join(",", pluSyncList.Select(tt => tt.uid)) + ", 条码秤:" + scale.name);
                                                str.Append(res.ErrorMessge);
                                            }

                                            if (!string.IsNullOrEmpty(str.ToString()))
                                            {
                                                Engine.Callback("msgCallback", "", new
                                                {
                                                    type = "pushSyncBarcodeInfo",
                                                    msg = str.ToString()
                                                });
                                            }


                                        }





                                    }






                                }
                            );
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Info($"自动同步条码秤异常：{ex}");
                        }




                    }







                    //商品信息Ai检测
                    if (AppContext.Instance.AiStatus)
                    {
                        // On incremental loads AI sync happens only when GetSPUEListByUidsForAi
                        // matches this load's SPU uids since the previous request time, while a
                        // full load always syncs; both sit inside the uid-batch branch, so a
                        // file-only load never reaches them.
                        if (isall != 1 && spusGroup != null && spusGroup.Count > 0)
                        {
                            List<string> list = new List<string>();
                            foreach (var spu in spusGroup)
                            {
                                list.AddRange(spu["spuuids"].Split(',').ToList());
                            }

                            // Without a stored request time the default cutoff is used; otherwise
                            // requesttime is parsed as yyyyMMddHHmmssfff and reformatted to whole
                            // seconds, dropping the milliseconds.
                            var preDayTime = StringHelper.ToDateTime("1900-01-01");
                            if (!string.IsNullOrEmpty(commodityInfoVMModel.requesttime))
                            {
                                preDayTime = DateTime.ParseExact(commodityInfoVMModel.requesttime, "yyyyMMddHHmmssfff", System.Globalization.CultureInfo.CurrentCulture);
                                preDayTime = StringHelper.ToDateTime(preDayTime.ToString("yyyy-MM-dd HH:mm:ss"));
                            }
                            if (new SpuContext().GetSPUEListByUidsForAi(list, preDayTime))
                            {
                                new AI.AiDetectService().SyncPluInfo();
                            }
                        }

                        if (isall == 1)
                        {
                            new AI.AiDetectService().SyncPluInfo();
                        }

                    }
                }
            }

            Report(400, "正在加载套餐额外数据");
            //拉取套餐需要的skuuids、spuuids
            var packageGroupObj = this.CallMulti<LoadingCommodityUIDSOnlyPackageGroupUids>(isall == 1, commodityInfoVMModel.requesttime)[0] as IResultLoadingCommodityUIDS;
            // CallMulti's first result is cast with as, so a result of the wrong type also fails
            // here as null.
            if (packageGroupObj == null)
            {
                throw new ArgumentNullException("packageGroupObj");
            }
            vm.GroupRequestTime = packageGroupObj.requesttime;

            Report(470, "正在加载套餐额外数据");
            CheckCancel();
            // Same transport rules as the commodity change set above, with the package-group
            // loaders run through Call.
            if (packageGroupObj.operatetype == 1 || packageGroupObj.operatetype == 2)
            {
                Report(480, "正在加载套餐额外数据");
                if (!string.IsNullOrEmpty(packageGroupObj.fileurl))
                {
                    _tempdb.LoadComodity(packageGroupObj.fileurl, packageGroupObj.filetype);
                }
            }
            Report(490, "正在加载套餐额外数据");
            if (packageGroupObj.operatetype == 3 ||
                packageGroupObj.operatetype == 2)
            {
                var skusGroup = packageGroupObj.skuuidsArray;
                var spusGroup = packageGroupObj.spuuidsArray;

                if (skusGroup.Count > 0 || spusGroup.Count > 0)
                {
                    var taskFac = new TaskFactory();
                    var tasks = new List<Task>();


                    skusGroup.ForEach(i =>
                    {
                        tasks.Add(
                            taskFac.StartNew(() =>
                                {
                                    return this.Call<LoadingCommoditySKUByUIDSOnlyPackageGroup>(i);
                                }
                            )
                        );

                    });

                    spusGroup.ForEach(i =>
                    {
                        tasks.Add(
                            taskFac.StartNew(() =>
                                {
                                    return this.Call<LoadingCommoditySPUByUIDSOnlyPackageGroup>(i);
                                }
                            )
                        );
                    });

                    var task = taskFac.ContinueWhenAll(tasks.ToArray(), ts =>
                    {
                        Task.WaitAll(ts);
                        LogHelper.Info("加载套餐外商品数据成功");
                    });
                    try
                    {
                        task.Wait();
                    }
                    catch
                    {
                    }
                    switch (task.Status)
                    {
                        case TaskStatus.RanToCompletion:
                            Report(500, "套餐额外数据加载成功");
                            break;
                        case TaskStatus.Faulted:
                            Report(510, "套餐额外数据加载失败");
                            throw task.Exception;
                        default:
                            Report(520);
                            break;
                    }
                }
            }

            var clearObj = JoinObj(resultLoadingCommodityUIDS, packageGroupObj);

            // Clearing starts in the background and overlaps with promotions and the other
            // loaders; all background tasks are joined at the end.
            var asyncTasks = new List<Task>()
            {
                Task.Factory.StartNew(() =>
                {
                   this.Call<ClearCommodityByUIDS>(clearObj);
                })
            };

            //特殊部分，同步促销信息
            Report(700, "正在加载促销活动");
            // Last cancellation point: the loaders that follow run without any cancellation check.
            CheckCancel();
            // Promotions load synchronously on every call; isAll 1 reloads all of them, otherwise
            // only the changes since the last load.
            new LoadingSaleActivity().Func(new { msg = "", full = isall == 1 });
            //特殊部分，同步小票模板
            Report(750, "正在加载小票模板");
            // Progress is reported as each task starts, not when it finishes, so 750 and later can
            // appear while earlier work is still running.
            asyncTasks.Add(Task.Factory.StartNew(() =>
                {
                    if (isall != 2)
                    {
                        // The first config with datadownloadtype 1 drives the template reload;
                        // when there is none a default config is passed.
                        var queryModelJsonObj = loadConfigList.Where(p => p.datadownloadtype == 1)?.FirstOrDefault() ?? new DataDownloadConfig();
                        _queryModels.QueryAndCover(isall == 1, queryModelJsonObj);
                    }
                }
            ));

            //特殊部分，同步通用做法
            Report(800, "正在加载通用做法");
            asyncTasks.Add(Task.Factory.StartNew(() =>
                {
                    _practiceService.SavePractice();
                })
            );


            asyncTasks.Add(Task.Factory.StartNew(() =>
               {
                   this.Call<LoadingRecipeRelations>();
               })
             );


            //特殊部分，同步库存信息
            Report(850, "正在加载库存信息");
            asyncTasks.Add(Task.Factory.StartNew(() =>
                {
                    this.Call<StockService>();
                })
            );

            asyncTasks.Add(Task.Factory.StartNew(() =>
                {
                    this.Call<LoadingPackageGroups>();
                })
            );

            //加载套餐费用
            asyncTasks.Add(Task.Factory.StartNew(() =>
                {
                    this.Call<LoadingPackFeemanage>();
                })
            );

            asyncTasks.Add(Task.Factory.StartNew(() =>
                {
                    this.Call<LoadingPrivateRoomManage>();
                })
            );

            asyncTasks.Add(Task.Factory.StartNew(() =>
                {
                    this.Call<LoadingCutleryCommodityFeeService>();
                })
             );

            // A fault in any background task makes WaitAll throw an AggregateException, which
            // fails the whole load in the caller.
            Task.WaitAll(asyncTasks.ToArray());

            Report(900, "加载中");

            // vm also carries GroupRequestTime from the package-group request next to RequestTime.
            return vm;
        }


    }
}
