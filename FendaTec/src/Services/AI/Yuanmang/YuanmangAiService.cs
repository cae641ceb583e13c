using Newtonsoft.Json;
using FendaTec.Core.InterFaces;
using FendaTec.Entity;
using FendaTec.Services.AI.Request;
using FendaTec.Services.AI.Response;
using FendaTec.Utils;

namespace FendaTec.Services.AI.Yuanmang
{
    /// <summary>
    /// 元芒AI:本版本没有元芒AI组件,每个操作都返回失败,AI状态保持未开启
    /// </summary>
    public class YuanmangAiService : IAiServie
    {
        private const string NotAvailable = "元芒AI组件不可用";

        public ServiceResult Download()
        {
            return Fail();
        }

        public ServiceResult Init(string ativateCode, params object[] keyParams)
        {
            return Fail();
        }

        public ServiceResult OpenCamara()
        {
            return Fail();
        }

        public ServiceResult SyncPluInfo()
        {
            return Fail();
        }

        public ServiceResult GetCameraAreaInfo()
        {
            return Fail();
        }

        public ServiceResult SetCameraArea(GetCameraAreaResponse request)
        {
            return Fail();
        }

        public ServiceResult GetCameraImageInfo()
        {
            return Fail();
        }

        public void AiAutoDetect(int weight, bool isCashierOrPrepackaged, params object[] keyParams)
        {
            LogHelper.Info("into AiAutoDetect " + NotAvailable);
            AICommonUtils.PushDetectMsg(JsonConvert.SerializeObject(new { method = "aistatuspush", status = 0 }));
        }

        public ServiceResult AiMarkSku(AiMarkSkuRequest request)
        {
            return Fail();
        }

        public ServiceResult AiRelease(bool isAppClose = false)
        {
            //没有可释放的资源
            return new ServiceResult { IsSuccess = true };
        }

        public ServiceResult AiExport(string destPath)
        {
            return Fail();
        }

        public ServiceResult AiImport(string resourcePath)
        {
            return Fail();
        }

        public ServiceResult DelAiDetectData(string spuCode, params object[] keyParams)
        {
            return Fail();
        }

        public ServiceResult GetStudyData(int mode, string lastTimestamp)
        {
            return Fail();
        }

        public ServiceResult SetStudyData(int mode, string studyData, string studyDataMd5)
        {
            return Fail();
        }

        private static ServiceResult Fail()
        {
            return new ServiceResult { IsSuccess = false, ErrorMessge = NotAvailable };
        }
    }
}
