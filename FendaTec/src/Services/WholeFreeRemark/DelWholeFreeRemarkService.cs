/*
 * Deletes a whole-order remark by its guid through WholeFreeRemarkManager. A missing request or an
 * empty guid does nothing, and errors are only logged, since the method returns nothing.
 */
using System;
using FendaTec.Utils;
using FendaTec.Dao.ConfigDbManagers;
using FendaTec.Manager;
using FendaTec.Entity;
using FendaTec.Actions;

namespace FendaTec.Services.WholeFreeRemark
{
    [ServiceMapper(Mapper = "delWholeFreeRemark")]
    class DelWholeFreeRemarkService
    {
        [ServiceMethodExecuter]
        public void Funtion(dynamic p)
        {
            try
            {
                string guid = p?.guid;
                if(!string.IsNullOrEmpty(guid))
                {
                    new WholeFreeRemarkManager().DelWholeFreeRemarkEntity(guid);
                }
            }
            catch (Exception e)
            {
                LogHelper.Error("delSkuRemark err", e);
            }
        }
    }
}
