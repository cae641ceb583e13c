/*
 * Handles the "saveSkuRemark" service call. It turns the dynamic argument into a SkuRemarkEntity,
 * stamps it with the logged-in user's shop and branch codes, saves it through RemarkManager, and
 * then uploads the product remarks config. It returns nothing, and any exception is logged and
 * swallowed, so the caller gets no signal of failure.
 */
using System;
using Newtonsoft.Json;
using FendaTec.Actions;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Dao.ConfigDbManagers;
using FendaTec.Bizlogic;
using FendaTec.Utils;

namespace FendaTec.Services
{
    [ServiceMapper(Mapper = "saveSkuRemark")]
    public class SaveSkuRemarkService
    {
        [ServiceMethodExecuter]
        public void Funtion(object p)
        {
            try
            {


                string guid = ((dynamic)p)?.guid;
                SkuRemarkEntity config = ((dynamic)p)?.ToObject<SkuRemarkEntity>();
                // A missing or empty guid is replaced with a new one, so the saved record always
                // carries a guid.
                if (string.IsNullOrEmpty(guid))
                {
                    guid = Guid.NewGuid().ToString();
                    config.guid = guid;
                }
                config.shopcode = LoginUserManager.Instance.UserEntity.shopcode;
                config.branchcode = LoginUserManager.Instance.UserEntity.branchcode;
                new RemarkManager().SaveChanges(config);
                // 上传到服务器
                new ConfigInfoService().UploadSingleProductRemarksConfig();
            }
            catch (Exception e)
            {
                LogHelper.Error("saveSkuRemark err", e, "", false);
            }


        }
    }

}
