/*
 * Adds one cancellation remark by parsing the request JSON straight into the entity that the
 * manager stores. Any exception, from a null or malformed request to a failed insert, is logged
 * and returned as a failed result with a fixed message instead of the exception text.
 */
using Newtonsoft.Json;
using System;
using FendaTec.Actions;
using FendaTec.Dao.Restaurant;
using FendaTec.Manager;
using FendaTec.Models.Restaurant;
using FendaTec.Utils;

namespace FendaTec.Services.Restaurant
{
    /// <summary>  
    /// 保存作废备注
    /// </summary>  
    [ServiceMapper(Mapper = "saveCancelTableRemark")]
    public class SaveCancelTableRemarkService : ServiceSupplyLogic
    {
        /// <summary>
        /// 执行方法
        /// </summary>
        /// <returns></returns>
        [ServiceMethodExecuter]
        public Entity.ServiceResult Fun(object obj)
        {
            try
            {
                var userEntity = LoginUserManager.Instance.UserEntity;
                CancelTableRemarkEntity req = JsonConvert.DeserializeObject<CancelTableRemarkEntity>(obj.ToString());
                CancelTableRemarkManager cancelTableRemarkManager = new CancelTableRemarkManager();
                // The parsed entity is passed on unchanged, so its id and all other fields are
                // whatever the caller sent.
                cancelTableRemarkManager.Add(req);
                return new Entity.ServiceResult { IsSuccess = true };
            }
            catch (Exception ex)
            {
                LogHelper.Error("saveCancelTableRemark err", ex);
                return new Entity.ServiceResult { IsSuccess = false, ErrorMessge = "系统异常" };
            }
        }
    }

}
