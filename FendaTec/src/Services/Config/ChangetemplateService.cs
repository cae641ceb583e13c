/*
 * Replaces one template inside the cached "InitConfig" configuration and returns that template's
 * logo as base64. GetData reads the cached configuration, fills the incoming value's logo64 from
 * its logo URL, puts the value in the slot named by the key, then writes the whole configuration
 * back as JSON.
 */
using FendaTec.Actions;
using FendaTec.Entity;
using Newtonsoft.Json;
using FendaTec.Dao.DbManagers;
using log4net;
using FendaTec.Utils;

namespace FendaTec.Services.Config
{
    /// <summary>
    /// 切换模板。
    /// </summary>
    [ServiceMapper(Mapper = "changetemplate")]
    public class ChangetemplateService : ServiceSupplyLogic
    {

        [ServiceMethodExecuter()]
        public ServiceResult GetData(dynamic param)
        {
            ServiceResult result = new ServiceResult();
            string selectKey = param.key;
            var selectValue = param.value;
            string LogoStr = selectValue.logo;
            ConfigInfoEntityManager entityManager = new ConfigInfoEntityManager();
            var orginalValue = entityManager.getDataToCacheForFront("InitConfig");
            if (!string.IsNullOrEmpty(LogoStr))
            {
                // logo64 is set on the incoming value before it is stored, so the cached template
                // keeps the base64 logo next to the URL.
                selectValue.logo64 = ImageHelper.GetUrlBase64(LogoStr, 0);
            }
            else
            {
                // With no logo URL, logo64 is cleared rather than left as the caller sent it.
                selectValue.logo64 = string.Empty;
            }
            switch (selectKey)
            {
                case "ticketemplate58":
                    orginalValue.branchTemplate.ticketemplate58 = selectValue;
                    break;
                case "ticketemplate80":
                    orginalValue.branchTemplate.ticketemplate80 = selectValue;
                    break;
                // Any other key leaves the configuration unchanged, but it is still written back
                // and success is still returned.
                default:
                    break;
            }

            entityManager.SetDataToCache("InitConfig", JsonConvert.SerializeObject(orginalValue));
            result.IsSuccess = true;
            result.Data = new { logo64 = selectValue.logo64 };
            return result;
        }

    }
} 
