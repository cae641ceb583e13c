/*
 * Decides whether login may go on when the installation package came from an OEM site.
 * CheckOemValid parses the package origin JSON from AppContext, and only for servertype "1" asks
 * EvderiaManager for the site's info by servercode, browser domain and app code. It logs the raw
 * reply and parses it into OemInfoModel. Maintenance mode or status "1" passes. A null origin or
 * any other servertype passes.
 */
using System;
using FendaTec.Entity;
using FendaTec.Manager;
using Newtonsoft.Json;
using FendaTec.Bizlogic;
using FendaTec.Common;
using FendaTec.Dao.LogDbContexts;
           
namespace FendaTec.Services.LoginExpand
{
    /// <summary>
    /// OEM站点接入业务
    /// </summary>
    public class OemLoginService
    {
        EvderiaManager evderiaManager = new EvderiaManager();
        LoginContext loginContext = new LoginContext();

        /// <summary>
        /// 安装包来源为OEM站点时，校验该OEM站点是否处于启用状态
        /// </summary>
        /// <returns>校验通过时IsSuccess为true</returns>
        public ServiceResult CheckOemValid()
        {
            if (AppContext.Instance.PackageOrigin != null)
            {
                dynamic orignJsonObj = JsonConvert.DeserializeObject(AppContext.Instance.PackageOrigin);
                // Only origins of servertype "1" get the remote check. Other origins fall through
                // to the final success result.
                if (orignJsonObj != null && orignJsonObj.servertype == "1")
                {
                    dynamic oemResp = evderiaManager.GetOemInfo(orignJsonObj.servercode.ToString(), AppContext.Instance.BrowserDomain, AppContext.Instance.AppCode);

                    // The log is written before parsing, so the raw reply is kept even if parsing
                    // fails.
                    loginContext.SaveLog("1", string.Format("servercode:{0},GetOemInfo接口响应:{1}", orignJsonObj.servercode, JsonConvert.SerializeObject(oemResp)), "PhoneLogin");

                    // For example, a Result of {"data":{"status":"0"}} gives Status "0", which
                    // fails unless maintenance mode is on.
                    var orgnResult = JsonConvert.DeserializeObject<OemInfoModel>(oemResp.Result);
                    bool isMaintain = RuntimeContext.Instance.IsMaintain == 1;
                    // && binds tighter than ||, so maintenance mode passes whatever the reply
                    // holds.
                    if (isMaintain || orgnResult != null && orgnResult.Data != null && orgnResult.Data.Status == "1")
                    {
                        //此时是OEM站点校验通过时
                        return new ServiceResult { IsSuccess = true };
                    }

                    //此时是非维护状态下OEM站点未启用时
                    return new ServiceResult { IsSuccess = false};
                }
            }

            //平台模式下校验通过
            return new ServiceResult { IsSuccess = true };
        }
    }

    /// <summary>
    /// OEM站点信息接口的响应
    /// </summary>
    public class OemInfoModel
    {
        /// <summary>
        /// OEM站点信息
        /// </summary>
        [JsonProperty("data")]
        public OemInfo Data { get; set; }

    }

    /// <summary>
    /// Only Status is mapped. Other members under "data" are ignored when deserializing.
    /// </summary>
    public class OemInfo
    {
        /// <summary>
        /// OEM站点状态，"1"为启用
        /// </summary>
        [JsonProperty("status")]
        public string Status { get; set; }

    }
}
