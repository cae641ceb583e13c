/*
 * Handles the "uploadAiStudyData" service call by returning the study data that the selected AI
 * channel reports through AiDetectService.GetStudyData.
 */
using FendaTec.Actions;
using FendaTec.Entity;

namespace FendaTec.Services.AI
{
    /// <summary>
    /// 上传ai学习数据
    /// </summary>
    [ServiceMapper(Mapper = "uploadAiStudyData")]
    public class UploadAiStudyDataService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult Fun()
        {
            return new AiDetectService().GetStudyData();
        }
    }
}
