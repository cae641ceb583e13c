/*
 * Handles the "setAiStudyData" service call. It deserializes the payload into
 * SetAiStudyDataRequest, logs the mode, and passes mode, studyData and studyDataMd5 unchanged to
 * AiDetectService.SetStudyData. It returns that call's result.
 */
using Newtonsoft.Json;
using FendaTec.Actions;
using FendaTec.Entity;
using FendaTec.Services.AI.Response;
using FendaTec.Utils;

namespace FendaTec.Services.AI
{
    /// <summary>
    /// 设置ai学习数据
    /// </summary>
    [ServiceMapper(Mapper = "setAiStudyData")]
    public class SetAiStudyDataService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult Fun(dynamic obj)
        {
            // Only the mode is logged, not the study data itself.
            var req = JsonConvert.DeserializeObject<SetAiStudyDataRequest>(obj.ToString());
            LogHelper.Info("setAiStudyData-mode:" + req.mode);
            return new AiDetectService().SetStudyData(req.mode, req.studyData, req.studyDataMd5);
        }
    }

    public class SetAiStudyDataRequest
    {
        /// <summary>
        /// 0：整包数据，1：一个单品数据
        /// </summary>
        public int mode { get; set; }
        public string studyData { get; set; }
        /// <summary>
        /// The checksum is forwarded as received. No comparison against studyData is made in this
        /// class.
        /// </summary>
        public string studyDataMd5 { get; set; }
    }
}
