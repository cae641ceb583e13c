/*
 * Writes a key/value pair taken from a dynamic request object through
 * ConfigInfoEntityManager.SetConfig and reports whether that write succeeded.
 */
using FendaTec.Dao.DbManagers;
using FendaTec.Models;

namespace FendaTec.Services.Common
{    /// <summary>
     /// 切换登录方式
     /// </summary>
    [FendaTec.Actions.ServiceMapper(Mapper = "deviceLoginWay")]
    internal class DeviceLoginWayService : FendaTec.Actions.ServiceSupplyLogic
    {
        [FendaTec.Actions.ServiceMethodExecuter]
        public FendaTec.Entity.ServiceResult DeviceLoginWay(dynamic obj)
        {
            // Both fields are read as strings. The outcome depends only on the boolean that
            // SetConfig returns.
            var key = obj.key.ToString();
            var value = obj.value.ToString();
            if (new ConfigInfoEntityManager().SetConfig(key, value))
            {
                return new FendaTec.Entity.ServiceResult
                {
                    IsSuccess = true
                };
            }
            // No error message is set, so a failed write gives the caller only IsSuccess = false.
            return new FendaTec.Entity.ServiceResult
            {
                IsSuccess = false

            };
        }
    }
}
