/*
 * Handles the "barrierGateControl" service request: it logs the raw argument, parses its string
 * form as JSON into a BarrierControlRequest, and returns the ServiceResult from
 * HikvisionService.BarrierGateCtrl unchanged.
 */
using Newtonsoft.Json;
using System;
using FendaTec.Actions;
using FendaTec.Entity;
using FendaTec.Utils;

namespace FendaTec.Services.Hikvision
{
    /// <summary>
    /// 道闸控制
    /// </summary>
    [ServiceMapper(Mapper = "barrierGateControl")]
    public class BarrierGateControlService
    {
        [ServiceMethodExecuter]
        public ServiceResult Func(object obj)
        {
            // A null obj throws here because ToString is called on it, and nothing in this method
            // catches that.
            LogHelper.Info("barrierGateControl 请求参数 :"+obj.ToString());
            BarrierControlRequest qrcode = JsonConvert.DeserializeObject<BarrierControlRequest>(obj.ToString());
          return   HikvisionService.BarrierGateCtrl(qrcode);

        }

    }

    public class BarrierControlRequest
    {
        public string deviceIp { get; set; }    //道闸主机ip
			
        public string barrierGateCtrl {get;set;}             // "barrierGateCtrl": "open"  //控制信息,支持open（开闸）, close（关闸）,stayOpen（保持开闸）,stayClose（保持关闸）
    }
}
