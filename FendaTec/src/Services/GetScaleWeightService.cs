/*
 * Serves "getWeight" by subscribing a callback to the scale found for the given guid and returning
 * at once, so readings arrive later through the callback. Each changed reading is pushed to the
 * caller through Report. A positive weight can start a background AI detection, but only while the
 * shared IsAiCompleted flag is true. A zero or negative weight sets that flag back to true and
 * tells the front end to cancel AI.
 */
using System;
using FendaTec.Actions;
using FendaTec.Entity;
using FendaTec.Device;
using FendaTec.Models;
using FendaTec.Utils;
using FendaTec.Bizlogic;
using System.Threading.Tasks;
using FendaTec.Services.AI;
using Newtonsoft.Json;
using FendaTec.Common;
using System.Diagnostics;
using FendaTec.Core;
using FendaTec.Core.Container;
using FendaTec.Core.InterFaces;

namespace FendaTec.Services
{
    [ServiceMapper(Mapper = "getWeight")]
    class GetScaleWeightService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter(Report = true)]
        public ServiceResult GetWeight(dynamic obj)
        {
            try
            {

                System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
                sw.Restart();

                string guid = obj.guid;
                // Holds the last reported reading; Equals lets repeated identical readings be
                // skipped.
                EScaleReceiveEntity cache = new EScaleReceiveEntity();
                var device =RootFac.Root.GetService<ILinkMaps>().SearchByGuid(guid);
                AiDetectService aiServie = new AiDetectService();//商品识别
                if (device!=null)
                {                    
                    // If the device is not an ElectronicScaleController, the null cast throws and
                    // the catch returns the not-connected result. A false return from GetWeight is
                    // treated as a lost connection.
                    if (!(device as FendaTec.Device.Controller.ElectronicScaleController).GetWeight(i => {
                        if (!cache.Equals(i)) { 
                        LogHelper.Info(JsonConvert.SerializeObject(i), "", false);
                        cache = i;
                        ServiceResult currentResult = new ServiceResult {Data=i,IsSuccess=true};
                        this.Report(currentResult);
                        int weight = Convert.ToInt32(i.weight);  
                      
                        if (weight > 0)
                        {
                            // With AiTriggerMode 50, a weight of 51 triggers detection whether or
                            // not it is stable. With mode 0, only a reading whose stable field is
                            // "1" triggers, and a negative mode never does. AI must also be
                            // enabled, with no earlier run pending.
                            if (((AppContext.Instance.AiTriggerMode > 0 &&  weight > AppContext.Instance.AiTriggerMode)
                             || (AppContext.Instance.AiTriggerMode == 0 &&   i.stable.Equals("1")))
                             && AppContext.Instance.AiStatus && AppContext.Instance.IsAiCompleted)
                            {
                                Task.Factory.StartNew(() =>
                                {

                                    // Cleared inside the task, so later readings skip detection
                                    // until the flag is set true again.
                                    AppContext.Instance.IsAiCompleted = false;
                                    aiServie.AiAutoDetect(Convert.ToInt32(i.weight), RuntimeContext.Instance.IsCashierOrPrepackaged == "1");

                                });
                            }
                        }
                        else
                        {
                            AppContext.Instance.IsAiCompleted = true;
                            string responseJson = JsonConvert.SerializeObject(new { func = "cancelai", data = new  {} });
                            WebSocketHost.Instance.NoticeFrontFunc?.Invoke(responseJson, new Random().Next());
                        }
                        }

                    }))
                    {
                        return new ServiceResult { IsSuccess = false, ErrorMessge = "电子秤连接已断开！" };

                    };
                    return new ServiceResult { IsSuccess = true };//推送数据，(反复调用无异常)
                    }
                // Reached only when no device matches the guid, so the logged time covers just the
                // lookup.
                sw.Stop();
                LogHelper.Info(String.Format("AI商品识别总耗时:{0}", sw.ElapsedMilliseconds), "", false);//打印AI总耗时
                return new ServiceResult { IsSuccess = false, ErrorMessge = "未连接电子秤" };
            }
            catch (Exception)
            {
                // Any exception re-enables AI triggering before the error is returned.
                AppContext.Instance.IsAiCompleted = true;
                return new ServiceResult { IsSuccess = false, ErrorMessge = "未连接电子秤" };
            }
        }
    }
}
