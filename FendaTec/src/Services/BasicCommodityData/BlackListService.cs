using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Newtonsoft.Json;
using FendaTec.Dao.DbManagers;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Services.BasicCommodityData
{
    /// <summary>
    /// 软件黑名单:从平台下载进程黑名单存本地;防插件开关打开时结束名单中的进程
    /// </summary>
    public class BlackListService
    {
        /// <summary>
        /// 本地黑名单缓存,各实例共用;为null时从库里重读
        /// </summary>
        private static List<BlackListEntity> cache;

        /// <summary>
        /// 下载黑名单(querySoftwareBlackList的data.list)并替换本地的
        /// </summary>
        public void GetBlackListByApi()
        {
            try
            {
                dynamic result = JsonConvert.DeserializeObject(new EvderiaManager().GetBlackList().Result);
                if (!"1".Equals(result.success.ToString()))
                {
                    throw new Exception(result.errorMsg.ToString());
                }
                List<BlackListEntity> list = result.data == null || result.data.list == null ? new List<BlackListEntity>() : result.data.list.ToObject<List<BlackListEntity>>();
                new BlackListManger().BatchAdd(list);
                ClearCache();
                LogHelper.Info("加载软件黑名单成功:" + list.Count);
            }
            catch (Exception ex)
            {
                LogHelper.Error("加载软件黑名单异常", ex);
            }
        }

        public void ClearCache()
        {
            cache = null;
        }

        /// <summary>
        /// 结束进程名(不带.exe)在黑名单中的进程
        /// </summary>
        public void KillProcess()
        {
            if (cache == null)
            {
                cache = new BlackListManger().GetBlackList();
            }
            foreach (var item in cache.Where(i => !string.IsNullOrEmpty(i.appProcessName)))
            {
                foreach (var process in Process.GetProcessesByName(item.appProcessName))
                {
                    LogHelper.Info("结束黑名单进程:" + item.appProcessName);
                    process.Kill();
                }
            }
        }
    }
}
