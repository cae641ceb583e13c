/*
 * Returns this machine's name together with the IP held by AppContext, always as a successful
 * result and without any error handling.
 */
using Newtonsoft.Json;
using System;
using FendaTec.Actions;
using FendaTec.Bizlogic;
using FendaTec.Common;
using FendaTec.Core;
using FendaTec.Dao.Restaurant;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Models.Restaurant;
using FendaTec.Utils;

namespace FendaTec.Services.Restaurant
{
    /// <summary>  
    /// 获取服务器本地基本信息(在线用
    /// </summary>  
    [ServiceMapper(Mapper = "getLocalInfo")]
    public class GetLocalInfoService : ServiceSupplyLogic
    {
        /// <summary>
        /// 执行方法
        /// </summary>
        /// <returns></returns>
        [ServiceMethodExecuter]
        public Entity.ServiceResult Fun()
        {
            return new Entity.ServiceResult { Data = new { machinename = Environment.MachineName, ip = AppContext.Instance.Ip}, IsSuccess = true };
        }
    }

}
