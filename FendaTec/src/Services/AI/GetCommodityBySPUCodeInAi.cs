/*
 * Handles an AI label request. The payload is parsed as an AiMarkSkuRequest and given to
 * AiDetectService.AiMarkSku on a background task. The reply is then chosen by the configured AI
 * type.
 */
using AutoMapper.Configuration;
using log4net;
using Newtonsoft.Json;
using System.Reflection;
using FendaTec.Actions;
using FendaTec.Bizlogic;
using FendaTec.Common;
using FendaTec.Entity;
using FendaTec.Services.AI.Request;
using FendaTec.Utils;

namespace FendaTec.Services.AI
{
    /// <summary>
    /// AI标签
    /// </summary>
    [ServiceMapper(Mapper = "getCommodityBySPUCodeInAi")]
    public class GetCommodityBySPUCodeInAi
    {
        private Services.BasicCommodityData.GetCommodityBySPUCodeService payloadService;

        protected static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        [ServiceMethodExecuter]
        public ServiceResult Func(dynamic p)
        {
            logger.Info("getCommodityBySPUCodeInAi " + p.ToString());
            dynamic rect = JsonConvert.DeserializeObject<AiMarkSkuRequest>(p.ToString());
            // Func does not wait for this task, so its reply comes back whether or not marking has
            // finished or failed.
            var task = System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                new AiDetectService().AiMarkSku(rect);
            });
            // AIType is parsed with 0 as the fallback. Only 2002 forwards the original payload to
            // the SPU-code commodity lookup. Any other value gets a bare success.
            if (StringHelper.ToInt(AppContext.Instance.AIType, 0) == 2002)
            {
                return this.payloadService.Action(p);
            }
            else
            {
                return new ServiceResult() { IsSuccess = true };
            }
        }
    }
}
