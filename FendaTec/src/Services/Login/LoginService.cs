/*
 * Checks a login payload against a user record and an account record. On success it sets up the
 * session-wide state that the rest of the application reads. The payload becomes a LoginEntity,
 * gets an account type, and is checked for account expiry. The user is then stored on
 * LoginUserManager.Instance before the shop config, link maps, logo cache, group tree and
 * commodity indexes load from it. AI settings and commodity data load on background tasks, so the
 * result returns before they finish. All failures are reported through ErrorMessge on the returned
 * ServiceResult.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using FendaTec.Models;
using FendaTec.ModelsOld;
using FendaTec.Entity;
using FendaTec.Dao;
using FendaTec.Manager;
using FendaTec.Actions;
using FendaTec.Utils;
using FendaTec.Common;
using FendaTec.Core;
using FendaTec.Core.Container;
using FendaTec.Core.InterFaces;
using FendaTec.Bizlogic;
using FendaTec.Algorithm;

namespace FendaTec.Services.Login
{
    [ServiceMapper(Mapper = "login")]
    public class LoginService : ServiceSupplyLogic
    {
        #region Property
        /// <summary>
        /// Looks up the account record that holds the expiry data; Login queries it only after the
        /// account type is set on the payload.
        /// </summary>
        FendaTec.Dao.AccountManager accountManager;
        #endregion Property

        #region MethodExecuter
        /// <summary>
        /// 验证用户登录信息
        /// </summary>
        /// <param name="loginInfo"></param>
        /// <returns></returns>
        [ServiceMethodExecuter]
        public ServiceResult Login(dynamic loginInfo)
        {
            // Casting to object makes the null test a plain reference check rather than a dynamic
            // operation. A null payload leaves user_info null, which throws at the account type
            // assignment below and ends in the catch.
            LoginEntity user_info = ((object)loginInfo) == null ? null : loginInfo.ToObject<LoginEntity>();
            ServiceResult result = new ServiceResult();
            try
            {
                UserEntity userentity = new UserEntityManager().GetUserEntities_stable(user_info);
            
                // A non-empty account marks the login as type "1"; an empty or missing account
                // falls to type "2".
                if (!string.IsNullOrEmpty(user_info?.account?.ToString() ?? ""))
                {
                    user_info.accounttype = "1";
                }
                else
                {                   
                    user_info.accounttype = "2"; 
                }
                AccountEntity accountEntity = accountManager.GetUserEntities(user_info);
                if(accountEntity != null)
                {
                    // An exceedtime of 0 skips the expiry check. Otherwise it is a limit in days
                    // counted from createtime: an account created 40 days ago with exceedtime 30
                    // gives 40 > 30, so the login is refused as expired.
                    if(accountEntity.exceedtime != 0)
                    {
                        double days = (DateTime.Now - accountEntity.createtime).TotalDays;
                        if(days > accountEntity.exceedtime)
                        {
                            result.ErrorMessge = "登陆过期";
                            return result;
                        }
                    }
                
                    // Both records must be found, and a missing user or a missing account gives
                    // the same message, so the caller cannot tell which lookup failed.
                    if (userentity != null)
                  
                    { 
                        // The user must be stored here first, because the shop config, link maps
                        // and logo directory below all read it back from
                        // LoginUserManager.Instance.
                        LoginUserManager.Instance.Login = true;
                        LoginUserManager.Instance.UserEntity = userentity;
                    UserVM uservm = new UserVM();
             
                        uservm.user_info = userentity;

                        uservm.config = new ShopConfigEntityManager(LoginUserManager.Instance.UserEntity).GetShopConfigEntity();

                        // 初始化交接班班次号
                        var changedutycode = new FendaTec.Manager.ChangeDutyManager().InitChangeDutyConfig();
                        RuntimeContext.Instance.ChangeDutyCode = changedutycode;
                        LogHelper.Info("changedutycode：" + changedutycode, "班次号login初始化交接班数据");

                        //  login  IOC RootFac.Root
                        if (RootFac.Root.GetService<ILinkMaps>() == null)
                        {
                            // The link maps are registered on the root container only once; later
                            // logins reuse that instance, and the Init call below re-initialises
                            // it for the new user.
                            RootFac.Root.Register<ILinkMaps, ConfigLinkMaps>(Lifetime.Root);
                        }
                 
                        RootFac.Root.GetService<ILinkMaps>().Init(LoginUserManager.Instance.UserEntity);
                        var subscreen_display_value = RootFac.Root.GetService<ILinkMaps>().GetCommonCodeEnumsValue("subscreen_display");
                     
                        LogHelper.Info("LoadCommodityData subscreen_display:" + subscreen_display_value, "");
                        Bizlogic.AppContext.Instance.MainForm.ShowSecondScreen(subscreen_display_value);

                        //初始化AI服务相关数据
                        Task.Factory.StartNew(() =>
                        {
                            // This is reset first so an earlier login cannot leave AI enabled when
                            // the activation code is absent or closed; OpenAiService is called
                            // only for an open code.
                            Bizlogic.AppContext.Instance.AiStatus = false;
                            var codeEntity = new Dao.ConfigDbContexts.ActivationCodeManager().GetActivationCodeEntity("");
                            if (codeEntity != null && codeEntity.isopen == 1)
                            {
                                Bizlogic.AppContext.Instance.AiStatus = true;
                                Bizlogic.AppContext.Instance.AIType = codeEntity.aichannelcode;

                                // 系统参数选值
                                var triggerMode = RootFac.Root.GetService<ILinkMaps>().GetPaymentCodeEnumsValue("ai_trigger_mode");

                                Bizlogic.AppContext.Instance.AiTriggerMode = triggerMode.ToInt(5);
                            }
                            if (Bizlogic.AppContext.Instance.AiStatus == true)
                            {
                                Call<Services.AI.OpenAiService>();
                            }
                        });

                        GlobalContext.Instance.Tagno.InitTagPoolDuringLoginAfter();

                        //登陆初始化
                        Services.Bill.OrderNoService.GetCurrentOrderNo();

                        //门店标识图片
                        var directory = Path.Combine(System.Windows.Forms.Application.StartupPath, "Resources", LoginUserManager.Instance.UserEntity.shopcode ?? "");
                        if (!Directory.Exists(directory))
                        {
                            Directory.CreateDirectory(directory);
                        }
                        //根据路径创建一个DirectoryInfo对象 
                        DirectoryInfo folder = new DirectoryInfo(directory);

                        //遍历文件夹里面的所有文件 
                        foreach (FileInfo nextFolder in folder.GetFiles())
                        {
                            string logo = string.Empty;

                            // The cache key is the file's string form with every underscore turned
                            // into a slash, so a name like a_b.png maps to a/b.png.
                            string filepath = nextFolder.ToString().Replace("_", "/");
                            string localUrl = directory + "\\" + nextFolder.Name;
                          
                            if(File.Exists(localUrl))
                            {
                                // If the file is gone by the time it is read, logo stays empty,
                                // and that empty string is still cached.
                                logo = ImageHelper.LocalUrlByBase64(localUrl);
                            }
                           
                            // Existing keys are kept, so a logo cached by an earlier login is not
                            // replaced.
                            if (!GlobalContext.Instance.LogoMapper.ContainsKey(filepath))
                            {
                                GlobalContext.Instance.LogoMapper.TryAdd(filepath, logo);
                            }
                        }
                     
                        //获取门店分组信息
                        GroupEntity groupEntity = new GroupManager().GetGroupEntity();
                        if (groupEntity != null && !string.IsNullOrEmpty(groupEntity.value))
                        {
                            // The group tree is created on first use and then reused, and each
                            // login loads the latest group JSON into it.
                            if (RuntimeContext.Instance.Group == null)
                            {
                                RuntimeContext.Instance.Group = new GroupTree();
                            }
                            RuntimeContext.Instance.Group.SetGroupJson(groupEntity.value);
                            LogHelper.Info("分组数据更新成功", "【获取分组信息】");
                        }

                        //LoadCommodityData 清除NU的操作 
                        if(new FendaTec.Dao.DbManagers.SPUClickManager().DelAllInfo()){
                            BasicCommodityDataService.BuildSPUIndexData();
                        }
                        //加载数据
                        Task.Factory.StartNew(() =>
                        {
                            // Commodity data builds in the background, so callers may get the
                            // success result before it has loaded.
                            BasicCommodityDataService.BuildCommodityData();
                        });

                        result.IsSuccess = true;
                        result.Data = new { Key = uservm };
                    }
                    else
                    {
                        result.ErrorMessge = "账号或密码输入不正确";
                    }
                }
                else {
                    result.ErrorMessge = "账号或密码输入不正确";
                }
            }
            catch (Exception)
            {
                // Any exception from the synchronous steps is reported as a parameter format
                // error; exceptions inside the background tasks are not caught here.
                result.ErrorMessge = "参数格式错误";
            }

            return result;
        }
        #endregion MethodExecuter

    }
  
}
