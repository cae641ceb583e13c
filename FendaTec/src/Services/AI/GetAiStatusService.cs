/*
 * Handles the "getAiStatus" service call. It loads the locally stored activation record, or builds
 * an unsaved default from the logged-in user and the device code. When the network status is "1",
 * it fetches the server pre-configuration. The record is updated from the server and saved only
 * when the server reports success with Channelconfig 1. The resulting record fills an
 * ActivationResponse and sets AppContext.Instance.AIType, which AiDetectService reads to choose a
 * channel. When isopen is 1, OpenAiService is also called.
 */
using System;
using FendaTec.Actions;
using FendaTec.Bizlogic;
using FendaTec.Common;
using FendaTec.Dao.ConfigDbContexts;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Services.AI.Response;
using FendaTec.Utils;
using Newtonsoft.Json;
using FendaTec.Core;

namespace FendaTec.Services.AI
{
    /// <summary>
    /// 获取AI状态
    /// </summary>
    [ServiceMapper(Mapper = "getAiStatus")]
    class GetAiStatusService : ServiceSupplyLogic
    {
        ActivationCodeManager ActivationCode = new ActivationCodeManager();
        [ServiceMethodExecuter]
        public ServiceResult Func( dynamic p)
        {
           
            var result = new ServiceResult { IsSuccess = false };

            ActivationResponse data = new ActivationResponse { IsOpen = "0", Channelconfig = 0, AiChannelCode = "" };

            var localActivationCode = ActivationCode.GetActivationCodeEntity();
            // A default record built here is kept only in memory. It is persisted only if the
            // server-update path below reaches Save.
            if (localActivationCode == null)
            {
                var user = LoginUserManager.Instance.UserEntity;
                localActivationCode = new ActivationCodeEntity
                {
                    equipmentid = EnvironmentCache.Instance.DeviceUniqueCode,
                    shopcode = user.shopcode,
                    branchcode = user.branchcode,
                    createtime = DateTime.Now,
                    isopen = 0,
                    issync = 0
                };
            }
            // When the network status is not "1", no server call is made, and the response is
            // built from the local record alone.
            if (RuntimeContext.Instance.NetworkStatus == "1")
            {

                var activationResponse = new EvderiaManager().GetPreConguration();
                string rectjson = string.Empty;
                //元芒
                if (activationResponse.Data.AiChannelCode == ((int)AiChannelCode.Yuanmang).ToString()&&string.IsNullOrEmpty(localActivationCode.rectjson))
                {
                    var rect = new RectContext().Query();
                    if (rect != null)
                    {
                        // Only the top-left corner and the total width and height come from the
                        // stored rect. The other three corners are written as 0.
                        rectjson = JsonConvert.SerializeObject(new GetCameraAreaResponse
                        {
                            LeftTopX = rect.x.ToInt(),
                            LeftTopY = rect.y.ToInt(),
                            RightTopX = 0,
                            RightTopY = 0,
                            RightBottomX = 0,
                            RightBottomY = 0,
                            LeftBottomX = 0,
                            LeftBottomY = 0,
                            TotalWidth = rect.w.ToInt(),
                            TotalHeight = rect.h.ToInt()
                        });
                        // The rectangle is set only on the in-memory record, and it is saved only
                        // if the Save call below runs.
                        localActivationCode.rectjson = rectjson;
                    }
                }
                if (activationResponse != null && activationResponse.Success == "1")
                {
                    if (activationResponse.Data.Channelconfig == 1)
                    {
                        // A stored channel code equal to the Error code stops processing with a
                        // failed result. In that case the record is not updated and AIType is not
                        // set.
                        if (localActivationCode.aichannelcode == ((int)AiChannelCode.Error).ToString())
                        {
                            LogHelper.Info("AI通道有误1001由由");
                            result.ErrorMessge = "AI通道有误1001由由";
                            return result;
                        }
                        // The previous POS code is kept so that a change can be detected after the
                        // server values are copied in.
                        var previousPosCode = localActivationCode.poscode;
                        localActivationCode.equipmentid = activationResponse.Data.EquipmentId;
                        localActivationCode.aiactivationcode = activationResponse.Data.AiActivationCode;
                        localActivationCode.aichannelname = activationResponse.Data.AiChannelName;
                        localActivationCode.aichannelcode = activationResponse.Data.AiChannelCode;
                        localActivationCode.servercode = activationResponse.Data.ServerCode;
                        localActivationCode.servertel = activationResponse.Data.ServerTel;
                        localActivationCode.servername = activationResponse.Data.ServerName;
                        localActivationCode.isopen = localActivationCode.isopen;
                        localActivationCode.channelconfig = activationResponse.Data.Channelconfig;
                        localActivationCode.poscode = activationResponse.Data.posCode;

                        // For the Yuanmang channel, a POS code that differs from the stored one
                        // resets issync to 0, the same value a newly built record starts with.
                        if (localActivationCode.aichannelcode == ((int)AiChannelCode.Yuanmang).ToString()&&activationResponse.Data.posCode!=previousPosCode) { 
                        localActivationCode.issync = 0;
                        }
                        ActivationCode.Save(localActivationCode);
                    }
                }
            }
            data.IsOpen = localActivationCode.isopen.ToString();
            data.ServerCode = localActivationCode.servercode;
            data.ServerTel = localActivationCode.servertel;
            data.ServerName = localActivationCode.servername;
            // IsActiveCode is 1 when any activation code is stored and 0 when it is null or empty.
            data.IsActiveCode = string.IsNullOrEmpty(localActivationCode.aiactivationcode) ? 0 : 1;
            data.Channelconfig = localActivationCode.channelconfig;
            data.AiChannelCode = localActivationCode.aichannelcode;
            // AIType is updated even when offline, so later AiDetectService instances follow the
            // channel stored in the record.
            AppContext.Instance.AIType = localActivationCode.aichannelcode;

            result.IsSuccess = true;
            result.Data = data;
            LogHelper.Info("getAiStatus",JsonConvert.SerializeObject(result));
            if (localActivationCode.isopen == 1)
            {
                // The result of OpenAiService is not used. This method returns its own result
                // whether or not that call succeeds.
                Call<OpenAiService>();
            }
            return result;
        }
    }
}
