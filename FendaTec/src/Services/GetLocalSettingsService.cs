using System.Collections.Generic;
using FendaTec.Actions;
using FendaTec.Core;
using FendaTec.Core.Container;
using FendaTec.Core.InterFaces;
using FendaTec.Entity;
using FendaTec.Models;

namespace FendaTec.Services
{
    [ServiceMapper(Mapper = "getLocalSettings")]
    public class GetLocalSettingsService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult GetLocalSettings(object obj)
        {
            // Settings come from the ILinkMaps service resolved from the root container.
            var list = RootFac.Root.GetService<ILinkMaps>().GetSettings();
            // Success is always reported, and the list is wrapped as list for the front end.
            return new ServiceResult { Data = new { list = list }, IsSuccess = true };
        }
    }
}
