/*
 * Returns every cancellation remark from the manager, wrapped in an anonymous object under the key
 * datalist. It takes no input, and an exception is logged and reported as a failed result with a
 * fixed message.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.Generic;
using FendaTec.Actions;
using FendaTec.Dao.Restaurant;
using FendaTec.Manager;
using FendaTec.Models.Restaurant;
using FendaTec.Utils;

namespace FendaTec.Services.Restaurant
{
    /// <summary>  
    /// 获取作废备注
    /// </summary>  
    [ServiceMapper(Mapper = "getCancelTableRemarkList")]
    public class GetCancelTableRemarkListService : ServiceSupplyLogic
    {
        /// <summary>
        /// 执行方法
        /// </summary>
        /// <returns></returns>
        [ServiceMethodExecuter]
        public Entity.ServiceResult Fun()
        {
            try
            {
                CancelTableRemarkManager cancelTableRemarkManager = new CancelTableRemarkManager();
                List<CancelTableRemarkEntity> cancelTableRemarkEntities = cancelTableRemarkManager.GetDataList();
                // The list is nested under datalist rather than set as Data directly, so callers
                // read Data.datalist.
                return new Entity.ServiceResult { Data = new { datalist = cancelTableRemarkEntities },IsSuccess = true };
            }
            catch (Exception ex)
            {
                LogHelper.Error("getCancelTableRemarkList err", ex);
                return new Entity.ServiceResult { IsSuccess = false, ErrorMessge = "系统异常" };
            }
        }
    }

}
