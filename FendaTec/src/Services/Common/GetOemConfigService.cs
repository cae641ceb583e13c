/*
 * Returns the product code and browser domain held in AppContext as result data. It always reports
 * success and takes no request data.
 */
using FendaTec.Actions;
using FendaTec.Manager;
using FendaTec.Utils;
using System;
using FendaTec.Entity;
using FendaTec.Bizlogic;

namespace FendaTec.Services.Common
{
    [ServiceMapper(Mapper = "getOemConfig")]
    class GetOemConfigService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult GetOemConfig()
        {
            return  new ServiceResult()
            {
                Data = new {productcode = AppContext.Instance.Productcode, website = AppContext.Instance.BrowserDomain },
                IsSuccess = true
            };
        }
    }
}
