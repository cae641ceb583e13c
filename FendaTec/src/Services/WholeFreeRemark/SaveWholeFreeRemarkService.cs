/*
 * Saves one whole-order remark from the request. It creates a guid when none is given and stamps
 * the remark with the logged-in user's shop and branch before calling
 * WholeFreeRemarkManager.SaveChanges. Errors are logged, not returned.
 */
using System;
using FendaTec.Actions;
using FendaTec.Dao.ConfigDbManagers;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Services.WholeFreeRemark
{
    [ServiceMapper(Mapper = "saveWholeFreeRemark")]
    public class SaveWholeFreeRemarkService
    {
        /// <summary>
        /// 支持批量方法修改
        /// </summary>
        /// <param name="p"></param>
        [ServiceMethodExecuter]
        public void Funtion(dynamic p)
        {
            try
            {
                dynamic remarkDt = p;
                string sku_guid = remarkDt?.guid;

                WholeFreeRemarkEntity remark = remarkDt?.ToObject<WholeFreeRemarkEntity>();
                // An empty guid gets a fresh Guid. A null request leaves remark null, so the
                // assignment throws and ends in the catch block.
                if (string.IsNullOrEmpty(sku_guid))
                {
                    sku_guid = Guid.NewGuid().ToString();
                    remark.guid = sku_guid;
                }

                // Shop and branch always come from the logged-in user, replacing any values sent
                // in the request.
                remark.shopcode = LoginUserManager.Instance.UserEntity.shopcode;
                remark.branchcode = LoginUserManager.Instance.UserEntity.branchcode;

                new WholeFreeRemarkManager().SaveChanges(remark);
            }
            catch (Exception e)
            {
                LogHelper.Error("saveWholeFreeRemark err", e);
            }
        }
    }
}
