using FendaTec.Entity;
using FendaTec.Services.AI.Request;
using FendaTec.Services.AI.Response;

namespace FendaTec.Core.InterFaces
{
    /// <summary>
    /// AI识别厂家服务(由AiDetectService按AI通道选择)
    /// </summary>
    public interface IAiServie
    {
        ServiceResult Download();

        ServiceResult Init(string ativateCode, params object[] keyParams);

        ServiceResult OpenCamara();

        ServiceResult SyncPluInfo();

        ServiceResult GetCameraAreaInfo();

        ServiceResult SetCameraArea(GetCameraAreaResponse request);

        ServiceResult GetCameraImageInfo();

        void AiAutoDetect(int weight, bool isCashierOrPrepackaged, params object[] keyParams);

        ServiceResult AiMarkSku(AiMarkSkuRequest request);

        ServiceResult AiRelease(bool isAppClose = false);

        ServiceResult AiExport(string destPath);

        ServiceResult AiImport(string resourcePath);

        ServiceResult DelAiDetectData(string spuCode, params object[] keyParams);

        ServiceResult GetStudyData(int mode, string lastTimestamp);

        ServiceResult SetStudyData(int mode, string studyData, string studyDataMd5);
    }
}
