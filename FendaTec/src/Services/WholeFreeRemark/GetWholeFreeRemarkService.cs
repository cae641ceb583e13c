/*
 * Returns all whole-order remarks for the logged-in user's shop and branch; the request argument
 * is not read.
 */
using System.Collections.Generic;
using FendaTec.Actions;
using FendaTec.Dao.ConfigDbManagers;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Utils;
using FendaTec.Models;

namespace FendaTec.Services.WholeFreeRemark
{
    [ServiceMapper(Mapper = "getWholeFreeRemark")]
    public class GetWholeFreeRemarkService
    {
        [ServiceMethodExecuter]
        public ServiceResult Funtion(dynamic p)
        {
            List<WholeFreeRemarkEntity> list = new WholeFreeRemarkManager().RemarkLoad(LoginUserManager.Instance.UserEntity.shopcode, LoginUserManager.Instance.UserEntity.branchcode);
            
            // There is no try/catch here, so an exception from the manager or a missing logged-in
            // user goes to the caller.
            return new ServiceResult { Data = new { data = list } };
        }
    }
}
