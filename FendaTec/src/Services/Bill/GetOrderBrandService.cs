/*
 * Hands out the next tag number from the shared global tag manager for the getorderbrand call. It
 * logs the request as JSON, then calls Next inside a static lock, so requests within this process
 * never run Next at the same time. An exception returns a failed result that carries its message.
 */
using Newtonsoft.Json;
using System;
using System.Runtime.CompilerServices;
using FendaTec.Actions;
using FendaTec.Common;
using FendaTec.Entity;
using FendaTec.Services.InnerService;
using FendaTec.Utils;
using System.Web.Security;
using System.Net.NetworkInformation;
using System.Management;

namespace FendaTec.Services.Bill
{
    [ServiceMapper(Mapper = "getorderbrand")]
    public class GetOrderBrandService
    {
        /// <summary>
        /// Static, so one lock covers every instance of this service.
        /// </summary>
        private static readonly object Lock = new object();

        [ServiceMethodExecuter]
        public ServiceResult Function(dynamic p)
        {
            var rt = new ServiceResult { IsSuccess = false };
            string f = "getorderbrand:{0}";
            LogHelper.Info(string .Format(f, JsonConvert.SerializeObject(p)));
            TagnoManager tbt = GlobalContext.Instance.Tagno;
            try
            {
                lock(Lock)
                {
                    return tbt.Next(p);
                }
            }
            catch (Exception e)
            {
                LogHelper.Error("getorderbrand err", e);
                rt.ErrorMessge = "获取号牌失败：" + e.Message;
                rt.IsSuccess = false;
                return rt;
            }

        }


    }
}
