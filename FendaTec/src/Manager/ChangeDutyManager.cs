/*
 * Keeps a shift-handover config token and cached handover data in config storage, and refreshes
 * that data from a remote query when online. Cache-level entries use the plain keys
 * "ChangeDutyConfig" and "ChangeDutyData", while the suffixed variants go through
 * GetConfig/SetConfig under the key plus a caller-given suffix. GetChangedutyData always starts
 * from the cached copy and replaces it only with a strictly newer remote record.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using log4net;
using FendaTec.Entity;
using System;
using FendaTec.Dao.DbManagers;
using FendaTec.Common;
using FendaTec.Utils;

namespace FendaTec.Manager
{
    public class ChangeDutyManager
    {
        public string InitChangeDutyConfig()
        {
            ConfigInfoEntityManager configInfoEntityManager = new ConfigInfoEntityManager();
            string eg = configInfoEntityManager.getDataToCache("ChangeDutyConfig");
            // A new 32-character hex token (a Guid without its four hyphens); it is stored only
            // when no token is cached yet, so repeated calls keep returning the first one.
            string ge = Guid.NewGuid().ToString().Replace("-", "");
            if (string.IsNullOrEmpty(eg))
            {
                configInfoEntityManager.SetDataToCache("ChangeDutyConfig", ge);
                return ge;
            }
            else
            {
                return eg;
            }
        }

        public string GetChangeDutyConfig()
        {
            ConfigInfoEntityManager configInfoEntityManager = new ConfigInfoEntityManager();
            return configInfoEntityManager.getDataToCache("ChangeDutyConfig");
        }

        public string GetChangeDutyConfig(string key)
        {
            ConfigInfoEntityManager configInfoEntityManager = new ConfigInfoEntityManager();
            return configInfoEntityManager.GetConfig("ChangeDutyConfig" + key);
        }

        public void ClearChangeDutyConfig()
        {
            ConfigInfoEntityManager configInfoEntityManager = new ConfigInfoEntityManager();
            // Both the token and the cached data are blanked, so the next InitChangeDutyConfig
            // issues a fresh token and GetChangedutyData has no local fallback.
            configInfoEntityManager.SetDataToCache("ChangeDutyConfig", "");
            configInfoEntityManager.SetDataToCache("ChangeDutyData", "");
        }



        public void ClearChangeDutyConfigError(string suffix)
        {
            ConfigInfoEntityManager configInfoEntityManager = new ConfigInfoEntityManager();

            configInfoEntityManager.SetConfig("ChangeDutyConfig" + suffix, "");
            configInfoEntityManager.SetConfig("ChangeDutyData" + suffix, "");
        }


        public ChangedutyDataEntity GetChangedutyData(string changedutycode, string shopcode, string branchcode, string userid)
        {
            ConfigInfoEntityManager configInfoEntityManager = new ConfigInfoEntityManager();
            ChangedutyDataEntity data = null;
            string json = configInfoEntityManager.getDataToCache("ChangeDutyData");

            if (!string.IsNullOrEmpty(json))
            {
                // The cached copy is the fallback result for offline mode, remote failure or
                // remote data that is not newer.
                data = JsonConvert.DeserializeObject<ChangedutyDataEntity>(json);
            }
            try
            {
                if (RuntimeContext.Instance.NetworkStatus == "1")
                {
                    EvderiaManager evderiaManager = new EvderiaManager();
                    CommonHttpResponse res = evderiaManager.QueryChangeDutyData(changedutycode, shopcode, branchcode, userid);
                    if (!res.IsSuccess)
                    {
                        throw new Exception(res.ErrorMessge.ToString());
                    }

                    dynamic result = JsonConvert.DeserializeObject(res.Result);

                    // The remote answer must carry success "1"; anything else is raised and ends
                    // up logged below.
                    if (!"1".Equals(result.success.ToString()))
                    {
                        throw new Exception(result.errorMsg.ToString());
                    }
                    else
                    {
                        string currentdate = result.data.currentdate;
                        // currentdate is compared as a number: remote 1050 against cached 1000
                        // replaces the cache, while an equal 1000 keeps the cached copy.
                        if (data == null || string.IsNullOrEmpty(data.currentdate) || (long.Parse(currentdate) > long.Parse(data.currentdate)))
                        {
                            configInfoEntityManager.SetDataToCache("ChangeDutyData", JsonConvert.SerializeObject(result.data));
                            // Round-trips the dynamic payload through JSON to get a typed entity
                            // matching what was just cached.
                            return JsonConvert.DeserializeObject<ChangedutyDataEntity>(JsonConvert.SerializeObject(result.data));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // HTTP, success-flag and parse failures are only logged, so the caller still gets
                // the cached data, which may be null.
                LogHelper.Error("GetChangedutyData", ex, "", false);
            }
            return data;
        }
    }
}
