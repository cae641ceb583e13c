/*
 * Turns AI recognition off. With no AI type configured, it returns a failure and changes nothing.
 * Otherwise it releases the detector only if AiStatus shows it is running. It then marks the
 * activation record for that AI type closed with the current time, and clears AiStatus.
 */
using System;
using FendaTec.Actions;
using FendaTec.Bizlogic;
using FendaTec.Dao.ConfigDbContexts;
using FendaTec.Entity;
using FendaTec.Utils;

namespace FendaTec.Services.AI
{
    /// <summary>
    /// 关闭AI
    /// </summary>
    [ServiceMapper(Mapper = "closeai")]
    class CloseAiService
    {
        [ServiceMethodExecuter]
        public ServiceResult Func()
        {
            LogHelper.Info("关闭AI", "", false);
            if (string.IsNullOrEmpty(AppContext.Instance.AIType))
            {
                return new ServiceResult
                {
                    IsSuccess = false,
                    ErrorMessge = "未获取到配置信息"
                };
            }
            if (AppContext.Instance.AiStatus)
            {
                new AiDetectService().AiRelease(false);
            }

            var aiForm = new ActivationCodeManager().GetActivationCodeEntity(AppContext.Instance.AIType);
            if (aiForm != null)
            {
                aiForm.isopen = 0;
                aiForm.updatetime = DateTime.Now;
                new ActivationCodeManager().Save(aiForm);
            }
            // This is cleared even when no activation record was found, so a configured call
            // always ends with the flag false.
            AppContext.Instance.AiStatus = false;
            return new ServiceResult { IsSuccess = true };
        }
    }
}
