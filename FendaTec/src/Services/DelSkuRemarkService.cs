/*
 * Handles the delSkuRemark service call: deletes the SKU remark whose id arrives in p.guid, then
 * uploads the product remark configuration.
 */
using System;
using FendaTec.Actions;
using FendaTec.Bizlogic;
using FendaTec.Dao.ConfigDbManagers;
using FendaTec.Utils;

namespace FendaTec.Services
{
    [ServiceMapper(Mapper = "delSkuRemark")]
    public class DelSkuRemarkService
    {
        [ServiceMethodExecuter]
        public void Funtion(dynamic p)
        {
            try
            {
                // A null p gives a null id, which, like an empty guid, skips both steps silently.
                string id = p?.guid;
                if (!string.IsNullOrEmpty(id))
                {
                    new RemarkManager().DelSkuRemarkEntity(id);
                    // The upload runs only after the delete returns; an exception from either is
                    // logged below and not passed on.
                    new ConfigInfoService().UploadSingleProductRemarksConfig();
                }
            }
            catch (Exception e)
            {
                LogHelper.Error("delSkuRemark err", e);
            }
        }
    }
}
