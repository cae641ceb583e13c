/*
 * Serves the getSkuRemark call by loading SKU remarks for the logged-in user's shop and branch and
 * returning them in Data under the name listdata.
 */
using System.Collections.Generic;
using FendaTec.Actions;
using FendaTec.Dao;
using FendaTec.Dao.ConfigDbManagers;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;

namespace FendaTec.Services.branch20210726
{
    [ServiceMapper(Mapper = "getSkuRemark")]
    public class GetSkuRemarkService
    { 
        
        [ServiceMethodExecuter]
        public ServiceResult Funtion(object p)
        {
            var _ServiceResult = new ServiceResult();
            List<SkuRemarkEntity> listdata = new List<SkuRemarkEntity>();
            // This needs a logged-in user, and it replaces the empty list created above.
            listdata= new RemarkManager().RemarkLoad(LoginUserManager.Instance.UserEntity.shopcode,LoginUserManager.Instance.UserEntity.branchcode);

            return new ServiceResult { Data = new { listdata } };

        }

    }

    
}
