/*
 * Runs the client-side steps that follow a login. It fetches the user's data from the API and
 * checks that the server reported success, that the server clock is within ten minutes of local
 * time, and that free disk space is not below 150. If those pass, it stores an account record and
 * the server data locally, caches shop and login flags, and sets up in-memory pools, the shift
 * code, order numbers and the shared ILinkMaps cache. Other work runs on background tasks: AI
 * activation, duty and upgrade updates, and raising the CefSharp subprocess priority. Any
 * exception becomes a failed ServiceResult.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json;
using FendaTec.Actions;
using FendaTec.Bizlogic;
using FendaTec.Common;
using FendaTec.Config;
using FendaTec.Core;
using FendaTec.Core.Container;
using FendaTec.Core.InterFaces;
using FendaTec.Dao;
using FendaTec.Dao.ConfigDbContexts;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Services.AI;
using FendaTec.Services.ChangeDutyExpand;
using FendaTec.Services.Loggers;
using FendaTec.Utils;

namespace FendaTec.Services.Login
{
    public partial class AfterLoginService : ServiceSupplyLogic
    {
        /// <summary>
        /// Reads userLoginType, pwd and cashierrole from the dynamic param and passes the whole
        /// param to the API and save helpers. IsSuccess stays false on every early return and is
        /// set to true only once the local saves have finished.
        /// </summary>
        [ServiceMethodExecuter]
        public ServiceResult LoginAfterProcess(dynamic param)
        {
            ServiceResult res = new ServiceResult();
            try
            {
                this.Call<AiliYunLogTimerServrce>();
                CommonHttpResponse httpRsult = apiManager.GetUserData(param);
                if (!httpRsult.IsSuccess)
                {
                    res.errorCode = ErrorCode.APIError.GetHashCode().ToString();
                    res.ErrorMessge = httpRsult.ErrorMessge;
                }
                // Parses the response as a dynamic JSON object, so every later member access such
                // as data.basicmap.shopmap is checked only at runtime. A missing member throws and
                // is handled by the catch block.
                dynamic loginLocalRsult = JsonConvert.DeserializeObject(httpRsult.Result);
                // The success flag is compared as the string "1". On any other value, the server's
                // errorCode and errorMsg are returned unchanged.
                if (loginLocalRsult.success != "1")
                {
                    res.errorCode = loginLocalRsult.errorCode;
                    res.ErrorMessge = loginLocalRsult.errorMsg;
                    return res;
                }

                DateTime timelocLower = DateTime.Now.AddMinutes(-10);//当前时间往前十分钟
                DateTime timelocUpper = DateTime.Now.AddMinutes(10); //当前时间往后十分钟
                // The letters CST are matched as literal text, so no time zone conversion takes
                // place and the value is compared directly with local time.
                DateTime timeHttp = DateTime.ParseExact(loginLocalRsult.data.basicmap.usermap.requesttime.ToString(), "ddd MMM dd HH:mm:ss CST yyyy", new CultureInfo("en-us"));//Tue May 16 16:44:55 CST 2017
                // Accepts a window of twenty minutes around local time. For a local time of 12:00,
                // a server time of 11:50 to 12:10 passes and 12:11 fails with code 9000.
                if (timeHttp > timelocUpper || timeHttp < timelocLower)
                {
                    res.errorCode = "9000";
                    res.ErrorMessge = "服务器时间与本地不一致";
                    LogHelper.Error($"LoginAfterProcess 服务器时间与本地不一致");
                    res.IsSuccess = false;
                    return res;
                }

                long space = Computer.CreateComputer().GetHardDiskSpace();
                // A space of zero or less skips both disk checks. Below 150 the login is refused
                // here. From 150 to 299 the login goes ahead with warning 9003 (see below).
                if (space > 0 && space < 150)
                {
                    res.errorCode = "9002";
                    res.ErrorMessge = "磁盘空间不足请清理磁盘空间后登录使用！";
                    LogHelper.Error($"LoginAfterProcess 磁盘空间不足请清理磁盘空间后登录使用");
                    res.IsSuccess = false;
                    return res;
                }

                AccountEntity account = new AccountEntity();
                account.id = Guid.NewGuid().ToString();
                // A userLoginType other than phoneLogin or merchant still inserts an account that
                // carries only its new id.
                if (param.userLoginType == "phoneLogin")
                {
                    account.phone = loginLocalRsult.data.basicmap.usermap.account;
                    account.phonepwd = param.pwd;
                    account.accounttype = "1";
                    account.createtime = DateTime.Now;
                    account.exceedtime = 0;

                }
                else if (param.userLoginType == "merchant")
                {
                    account.shopcode = loginLocalRsult.data.basicmap.shopmap.shopcode;
                    account.accounttype = "2";
                    account.username = loginLocalRsult.data.basicmap.usermap.username;
                    account.password = param.pwd;
                    account.createtime = DateTime.Now;
                    account.exceedtime = 0;
                }
                // The account row is written before the server data is saved, so it exists even if
                // a later save throws.
                accountManager.InsertAccountEntity(account);
                saveBasicsDataToApp(loginLocalRsult.data, param);
                saveLoginFree(loginLocalRsult.data, param);
                apiManager.Savemiletconfig(param);
                res.Data = SaveUserInfo(loginLocalRsult.data);
                //缓存店铺参数         
                configManager.SetDataToCache("shop",
                    JsonConvert.SerializeObject(new
                    {
                        industryid = loginLocalRsult.data.basicmap.shopmap.industryid
                    }));
                string shopflag = loginLocalRsult.data.basicmap.shopmap.shopflag;
                string industryid = loginLocalRsult.data.basicmap.shopmap.industryid;

                // A shop with shopflag "2" stores -1 as its industry code. Any other flag stores
                // the shop's industryid.
                configManager.SetConfig("industrycode", shopflag == "2" ? "-1" : industryid);
                RecordLoginTime();
                saveLoginInfoToLocal(loginLocalRsult.data, param);//保存服务器返回信息
                configManager.SetDataToCache("login",
                    JsonConvert.SerializeObject(new
                    {
                        IsLogin = true
                    }
                ));
                res.IsSuccess = true;
                //初始化盘点商品内存池
                GlobalContext.Instance.Tagno.InitTagPoolDuringLoginAfter();
                GlobalContext.Instance.RecipeBizlogic.InitFromLocalCache();
                // 初始化交接班班次号
                RuntimeContext.Instance.ChangeDutyCode = new ChangeDutyManager().InitChangeDutyConfig();
                Services.Bill.OrderNoService.GetCurrentOrderNo();
                // Only a cashier role of "1" makes this terminal the main POS, and only the main
                // POS opens the WebSocket server.
                RuntimeContext.Instance.IsMainPos = param.cashierrole == "1"; //主收银机 必须开启
                if (RuntimeContext.Instance.IsMainPos)
                {
                    FendaTec.Services.HttpListener.WebSocketServerHost.Open();
                }

                //初始化全局缓存
                if (RootFac.Root.GetService<ILinkMaps>() == null)
                {
                    // Registers ConfigLinkMaps only when no ILinkMaps is present, so a repeat
                    // login reuses the existing instance and Init below refreshes it for the
                    // current user.
                    RootFac.Root.Register<ILinkMaps, ConfigLinkMaps>(Lifetime.Root);
                }
                //基础代码内存缓存
                RootFac.Root.GetService<ILinkMaps>().Init(LoginUserManager.Instance.UserEntity);

                //第一次登录获取二屏广告
                string s = RootFac.Root.GetService<ILinkMaps>().GetCommonCodeEnumsValue("subscreen_display");
                LogHelper.Info($"LoadCommodityData subscreen_display:{s}");
                // The subscreen_display code value read from the link maps decides what the second
                // screen shows.
                AppContext.Instance.MainForm.ShowSecondScreen(s);
                // Sets warning 9003 but keeps IsSuccess true, so the caller receives both a
                // successful login and the disk message.
                if (space > 0 && space < 300)
                {
                    res.errorCode = "9003";
                    res.ErrorMessge = "磁盘空间不足请清理磁盘空间！";
                    LogHelper.Error($"LoginAfterProcess 磁盘空间不足请清理磁盘空间");
                    res.IsSuccess = true;
                }

                // AiStatus is reset to false first and set to true only when an activation entity
                // exists with isopen equal to 1. The trigger mode is read from the payment code
                // enums with 5 passed as the fallback.
                Task.Factory.StartNew(() =>
                {
                    AppContext.Instance.AiStatus = false;
                    ActivationCodeEntity entity
                        = new ActivationCodeManager().GetActivationCodeEntity(string.Empty);
                    if (entity != null && entity.isopen == 1)
                    {
                        AppContext.Instance.AiStatus = true;
                        AppContext.Instance.AIType = entity.aichannelcode;
                        string isAuto = RootFac.Root.GetService<ILinkMaps>()
                            .GetPaymentCodeEnumsValue("ai_trigger_mode");
                        AppContext.Instance.AiTriggerMode = StringHelper.ToInt(isAuto, 5);
                        this.Call<OpenAiService>();
                    }
                });

                // Duty update, upgrade check and print error reporting run off the calling thread,
                // so the result is returned without waiting for them.
                Task.Factory.StartNew(() =>
                {
                    new UpdateDutyEntityService().UpdateDutyEntity();
                    new UpgradeService().GetUpgrade();
                    PrintTempletDriveService.PushPrintErrorCount();
                });
                RuntimeContext.Instance.Cacher.ClearAllCache();//清除所有缓存
                // Each shop gets its own folder of logo images under Resources, named by the shop
                // code.
                string fileLogoPath = System.IO.Path.Combine(Application.StartupPath, @"Resources",
                    $"{loginLocalRsult.data.basicmap.shopmap.shopcode}"); //文件夹不存在则新建
                if (!Directory.Exists(fileLogoPath))
                {
                    Directory.CreateDirectory(fileLogoPath);
                }

                DirectoryInfo theFolder = new DirectoryInfo(fileLogoPath);
                foreach (var fileItem in theFolder.GetFiles())
                {
                    string fileContent = string.Empty;
                    // The mapper key is the FileInfo's string with every underscore turned into a
                    // slash.
                    string fileName = fileItem.ToString().Replace("_", "/");
                    string filePath = fileLogoPath + @"\" + fileItem.Name;
                    // If the file cannot be found, the entry is stored with empty content.
                    if (File.Exists(filePath))//判断图片存不存在 ,已存在的路径替换图片
                        fileContent = ImageHelper.LocalUrlByBase64(filePath);
                    // Keys already in LogoMapper keep their first value, so an image loaded
                    // earlier is not replaced.
                    if (!GlobalContext.Instance.LogoMapper.ContainsKey(fileName))
                        GlobalContext.Instance.LogoMapper.TryAdd(fileName, fileContent);
                }

                Task.Factory.StartNew(() =>
                {
                    // Raises the priority of every running CefSharp browser subprocess to High,
                    // off the calling thread.
                    Process[] processs =Process.GetProcessesByName("CefSharp.BrowserSubprocess");

                    if (processs != null && processs.Length != 0)
                    {
                        foreach (var item in processs)
                        {
                            item.PriorityClass = ProcessPriorityClass.High;
                        }
                    }
                });
            }
            catch (Exception e)
            {
                // Any exception clears errorCode and passes on the exception message. When the
                // runtime is flagged as under maintenance (IsMaintain equal to 1), both are
                // replaced with the maintenance code and text.
                res.errorCode = "";
                res.ErrorMessge = e.Message;

                if (RuntimeContext.Instance.IsMaintain == 1)
                {
                    res.ErrorMessge = "当前环境正在维护状态";
                    res.errorCode = "current.env.server.maintenance";
                }

                res.IsSuccess = false;
                LogHelper.Error($"LoginAfterProcess ex", e);
            }

            return res;
        }

    }
}
