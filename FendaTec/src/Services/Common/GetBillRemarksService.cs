/*
 * Returns all bill remarks from the ILinkMaps service wrapped as {data: list}.
 */
using System.Collections.Generic;
using FendaTec.Actions;
using FendaTec.Bizlogic;
using FendaTec.Core.Container;
using FendaTec.Core.InterFaces;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;

namespace FendaTec.Services.Common
{
    [ServiceMapper(Mapper = "getBillRemarks")]
    class GetBillRemarksService: ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult GetBillRemarks(dynamic obj)
        {
             var list = Core.RootFac.Root.GetService<ILinkMaps>().GetBillRemarks();
            // A null list is replaced by an empty one so the caller always receives an array.
            if (list == null)
            {
                list = new List<BillRemarkEntity>();
            }
            return new ServiceResult()
            {
                Data = new {data=list},
                IsSuccess = true
            };
        
        }
    }
}
