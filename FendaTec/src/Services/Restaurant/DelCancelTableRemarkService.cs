/*
 * Deletes one cancellation remark by the id field of a request parsed as a remark entity. Any
 * exception, including malformed JSON or a null obj, is logged and turned into a failed result
 * with a fixed message that leaves out the exception text.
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
    /// 删除作废备注
    /// </summary>  
    [ServiceMapper(Mapper = "delCancelTableRemark")]
    public class DelCancelTableRemarkService : ServiceSupplyLogic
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
                LogHelper.Info("delCancelTableRemark：" + obj.ToString());
                var userEntity = LoginUserManager.Instance.UserEntity;
                CancelTableRemarkEntity req = JsonConvert.DeserializeObject<CancelTableRemarkEntity>(obj.ToString());
                CancelTableRemarkManager cancelTableRemarkManager = new CancelTableRemarkManager();
                // Only id is read from the parsed entity; its other fields play no part in the
                // delete.
                cancelTableRemarkManager.Delete(req.id);
                return new Entity.ServiceResult { IsSuccess = true };
            }
            catch (Exception ex)
            {
                LogHelper.Error("delCancelTableRemark err", ex);
                return new Entity.ServiceResult { IsSuccess = false, ErrorMessge = "系统异常" };
            }
        }
    }

}
