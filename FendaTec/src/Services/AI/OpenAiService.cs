/*
 * Starts the AI detection pipeline from the stored activation-code record. After a null check and
 * a channel-code check, it runs AiDetectService steps in a fixed order: download, registration
 * with the activation code, POS code and sync flag, opening the camera, and a one-time PLU sync.
 * Each step's result replaces the returned result, and the first failure returns at once without
 * saving the record. The record is saved only after a full run. An exception instead pushes an
 * AI-status-off message to the front end.
 */
using AutoMapper;
using System;
using System.Text;
using FendaTec.Actions;
using FendaTec.Bizlogic;
using FendaTec.Dao.ConfigDbContexts;
using FendaTec.Entity;
using FendaTec.Utils;
using FendaTec.Config;
using FendaTec.Dao;
using Newtonsoft.Json;

namespace FendaTec.Services.AI
{
    [ServiceMapper(Mapper = "openai")]
    class OpenAiService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult Func()
        {
            ServiceResult result = new ServiceResult() { IsSuccess = false };
            try
            {
                StringBuilder strSend = new StringBuilder();

                ActivationCodeEntity entity = ActivationCode.GetActivationCodeEntity("");
                LogHelper.Info("获取AI账号配置信息", JsonConvert.SerializeObject(entity == null ? null : new { entity.poscode, entity.isopen, entity.issync, entity.aichannelcode }));
                if (entity == null)
                {
                    LogHelper.Error("openai err 未获取到AI信息");
                    return result;
                }
                // isopen is forced to 1 here, so AiStatus is always set true and the branch below
                // is always entered.
                entity.isopen = 1;
                AppContext.Instance.AiStatus = entity.isopen == 1;
                if (AppContext.Instance.AiStatus)
                {
                    // Channel code "1001" is refused with an error message before any AI step
                    // runs.
                    if (entity.aichannelcode == 1001.ToString())
                    {
                        LogHelper.Info("AI通道有误1001由由");
                        result.ErrorMessge = "AI通道有误1001由由";
                        return result;
                    }

                    AiDetectService aiSevice = new AiDetectService();
                    // With no activation code the method falls through and returns the initial
                    // result, whose IsSuccess is false.
                    if (entity.isopen == 1 && !string.IsNullOrEmpty(entity.aiactivationcode))
                    {
                        result = aiSevice.Download();
                        LogHelper.Info("下载dll", JsonConvert.SerializeObject(result.IsSuccess));
                        if (!result.IsSuccess)
                        {
                            return result;
                        }
                        result = aiSevice.Init(entity.aiactivationcode, new object[] { entity.poscode, entity.issync});
                        LogHelper.Info("注册AI", JsonConvert.SerializeObject(result.IsSuccess));
                        if (!result.IsSuccess)
                        {
                            return result;
                        }
                        result = aiSevice.OpenCamara();
                        LogHelper.Info("打开摄像头", JsonConvert.SerializeObject(result.IsSuccess));
                        if (!result.IsSuccess)
                        {
                            return result;
                        }

                        // PLU data syncs only while issync is 0; setting it to 1 and saving below
                        // stops later runs from syncing again.
                        if (entity.issync == 0)
                        {
                            result = aiSevice.SyncPluInfo();

                            if (!result.IsSuccess)
                            {
                                return result;
                            }
                            LogHelper.Info("同步数据", JsonConvert.SerializeObject(result.IsSuccess));

                            entity.issync = 1;
                        }

                        // Saving stores both the forced isopen value and any updated issync.
                        ActivationCode.Save(entity);
                        return result;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("openai err", ex);
                result.ErrorMessge = ex.Message;
                PushDetectMsg(JsonConvert.SerializeObject(new { data = "aistatuspush", aiStatus = 0 }));
            }
            return result;
        }
        void PushDetectMsg(string msg)
        {
            // Skipped when no front-end notifier is registered; the second argument is a new
            // random number.
            WebSocketHost.Instance.NoticeFrontFunc?.Invoke(msg, new Random().Next());
        }

        private ActivationCodeManager ActivationCode = new ActivationCodeManager();


    }
}
