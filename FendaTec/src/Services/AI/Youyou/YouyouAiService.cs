using Newtonsoft.Json;
using FendaTec.Bean;
using FendaTec.Common;
using FendaTec.Config;
using FendaTec.Core.InterFaces;
using FendaTec.Entity;
using FendaTec.Services.AI.Request;
using FendaTec.Services.AI.Response;

namespace FendaTec.Services.AI.Youyou
{
    /// <summary>
    /// 优优AI:由AIService.YouyouAiService(本地SDK YouyouAiUtils)完成,这里转成ServiceResult
    /// </summary>
    public class YouyouAiService : IAiServie
    {
        private readonly AIService.YouyouAiService sdk = new AIService.YouyouAiService();

        public ServiceResult Download()
        {
            return ToResult(sdk.Download());
        }

        public ServiceResult Init(string ativateCode, params object[] keyParams)
        {
            return ToResult(sdk.Init(ativateCode, keyParams));
        }

        public ServiceResult OpenCamara()
        {
            //SDK初始化时已经打开相机
            return new ServiceResult { IsSuccess = true };
        }

        public ServiceResult SyncPluInfo()
        {
            return ToResult(sdk.SyncPluInfo());
        }

        public ServiceResult GetCameraAreaInfo()
        {
            return ToResult(sdk.GetCameraAreaInfo());
        }

        public ServiceResult SetCameraArea(GetCameraAreaResponse request)
        {
            return ToResult(sdk.SetCameraArea(Convert<AIService.Response.GetCameraAreaResponse>(request)));
        }

        public ServiceResult GetCameraImageInfo()
        {
            return ToResult(sdk.GetCameraImageInfo());
        }

        public void AiAutoDetect(int weight, bool isCashierOrPrepackaged, params object[] keyParams)
        {
            sdk.AiAutoDetect(weight, keyParams);
        }

        public ServiceResult AiMarkSku(AiMarkSkuRequest request)
        {
            return ToResult(sdk.AiMarkSku(Convert<AIService.Request.AiMarkSkuRequest>(request)));
        }

        public ServiceResult AiRelease(bool isAppClose = false)
        {
            return ToResult(sdk.AiRelease(isAppClose));
        }

        //以下功能优优SDK没有
        public ServiceResult AiExport(string destPath)
        {
            return NotSupport();
        }

        public ServiceResult AiImport(string resourcePath)
        {
            return NotSupport();
        }

        public ServiceResult DelAiDetectData(string spuCode, params object[] keyParams)
        {
            return NotSupport();
        }

        public ServiceResult GetStudyData(int mode, string lastTimestamp)
        {
            return NotSupport();
        }

        public ServiceResult SetStudyData(int mode, string studyData, string studyDataMd5)
        {
            return NotSupport();
        }

        private static ServiceResult NotSupport()
        {
            return new ServiceResult { IsSuccess = false, ErrorMessge = EnumOperate.GetEnumDesc(AIResponseCodeEnums.ErrNotSupport) };
        }

        private static ServiceResult ToResult(ResponseEntity response)
        {
            if (response.code != ResponseCode.SUCCESS)
            {
                return new ServiceResult { IsSuccess = false, ErrorMessge = response.msg };
            }
            return new ServiceResult { Data = response.data };
        }

        private static T Convert<T>(object request)
        {
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(request));
        }
    }
}
