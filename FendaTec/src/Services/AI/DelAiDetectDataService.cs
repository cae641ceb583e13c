/*
 * Handles the "delAiDetectData" service call. It logs the raw payload, deserializes it into a
 * DelAiDetectDataRequest, and deletes that SPU's AI model through AiDetectService, returning the
 * channel's result.
 */
using Newtonsoft.Json;
using FendaTec.Actions;
using FendaTec.Entity;
using FendaTec.Services.AI.Response;
using FendaTec.Utils;

namespace FendaTec.Services.AI
{
    /// <summary>
    ///删除指定单品的ai模型
    /// </summary>
    [ServiceMapper(Mapper = "delAiDetectData")]
    public class DelAiDetectDataService
    {
        [ServiceMethodExecuter]
        public ServiceResult Func(dynamic p)
        {
            LogHelper.Info($"delAiDetectData：{p.ToString()}");
            DelAiDetectDataRequest req = JsonConvert.DeserializeObject<DelAiDetectDataRequest>(p.ToString());
            // No keyParams are passed, so the channel receives an empty params array.
            var c = new AiDetectService().DelAiDetectData(req.SpuCode);
            return c;
        }
    }
}
