using System.Collections.Generic;
using FendaTec.Actions;
using FendaTec.Core;
using FendaTec.Core.Container;
using FendaTec.Core.InterFaces;
using FendaTec.Entity;
using FendaTec.Models;

namespace FendaTec.Services
{
    [ServiceMapper(Mapper = "getLocalBarcodeStyle")]
    class GetBarcodeStyleService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult GetBarcodeStyles(object obj)
        {
            // Styles come from the ILinkMaps service resolved from the root container.
            var r = RootFac.Root.GetService<ILinkMaps>().GetBarcodeStyles();
            // Success is always reported, and the list is wrapped as list for the front end.
            return new ServiceResult { Data = new { list = r }, IsSuccess = true };
        }
    }
}
