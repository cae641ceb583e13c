using System;
using System.Configuration;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using FendaTec.Dao.LogDbContexts;
using FendaTec.Utils;

namespace FendaTec.Services.Loggers
{
    /// <summary>
    /// 阿里云日志:把本地保存的业务埋点日志(BusinessPointLogContext)每次200条上传到日志库,上传成功的从本地删除。
    /// 日志库地址取配置ALiYunLogUrl,没有配置时不上传,日志留在本地
    /// </summary>
    public class ALiYunLogService
    {
        public void SetALiYunLog(string topic)
        {
            var url = ConfigurationManager.AppSettings["ALiYunLogUrl"];
            if (string.IsNullOrEmpty(url))
            {
                return;
            }
            try
            {
                var context = new BusinessPointLogContext();
                var logs = context.GetBusinessPointLogs(1);
                while (logs != null && logs.Count > 0)
                {
                    using (var client = new WebClient())
                    {
                        client.Encoding = Encoding.UTF8;
                        client.Headers[HttpRequestHeader.ContentType] = "application/json";
                        client.UploadString(url, JsonConvert.SerializeObject(new { __topic__ = topic, __logs__ = logs }));
                    }
                    //删除不了时停止,避免重复上传同一页
                    if (context.UpdateBusinessPointLog(logs) <= 0)
                    {
                        break;
                    }
                    logs = context.GetBusinessPointLogs(1);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("SetALiYunLog err", ex);
            }
        }
    }
}
