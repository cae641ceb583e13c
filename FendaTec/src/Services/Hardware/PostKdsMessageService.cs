/*
 * Turns a loosely typed request into a guid and message, finds the linked device by that guid
 * through the root container's link map, and asks it to print. Only a true result from
 * PrintContent yields success; exceptions are logged with the guid rather than propagated.
 */
using System;
using FendaTec.Actions;
using FendaTec.Core.Container;
using FendaTec.Device.Controller;
using FendaTec.Entity;
using FendaTec.Core;
using FendaTec.Core.InterFaces;
using Newtonsoft.Json;
using FendaTec.Utils;

namespace FendaTec.Services.Hardware
{
    /// <summary>
    /// kds设备服务
    /// </summary>
    [ServiceMapper(Mapper = "postkdsmessage")]
    public class PostKdsMessageService : ServiceSupplyLogic
    {
        /// <summary>
        /// 从指定 kds设备中打印服务 逻辑
        /// </summary>
        [ServiceMethodExecuter]
        public ServiceResult Func(object obj)
        {
            // Serializing and reparsing maps any object shape onto KdsMessageEntity by property
            // name; this runs outside the try.
            var message = JsonConvert.DeserializeObject<KdsMessageEntity>(JsonConvert.SerializeObject(obj));
            try
            {
                //根据guid获取设备信息
                var kdsDevice = RootFac.Root.GetService<ILinkMaps>().SearchByGuid(message.guid);
                if (kdsDevice!=null)
                {
                    // A matched device that is not a KdsController casts to null, so the call
                    // throws and falls to the catch.
                    if ((kdsDevice as KdsController).PrintContent(message.message))
                    {
                        return new ServiceResult() { Data = new object(), IsSuccess = true };
                    }
                }
            }
            catch(Exception e)
            {
                //异常则记录本地日志
                LogHelper.Error("kds error :"+message.guid, e);
            }
            // Reports failure when no device matched, the display took nothing or printing threw.
            return new ServiceResult() { Data = new object(), IsSuccess = false };
        }
    }
}
