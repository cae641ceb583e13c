/*
 * Exposes the "AutoConnectDevice" service, which asks the link map to initialize the physical
 * device services and reports whether that worked.
 */
using FendaTec.Actions;
using FendaTec.Utils;
using FendaTec.Common;
using FendaTec.Bizlogic;
using FendaTec.Core.InterFaces;
using FendaTec.Models;
using FendaTec.Device;
using FendaTec.Entity;

namespace FendaTec.Services
{
    [ServiceMapper(Mapper = "AutoConnectDevice")]
    public class AutoConnectDevice
    {
        private ILinkMaps LinkMaps;

        [ServiceMethodExecuter]
        public ServiceResult Function()
        {
            // Blocks the caller until initialization finishes; Data is only a placeholder object.
            var result = LinkMaps.InitPhyicsServices().Result;
            return new ServiceResult { Data = new object(), IsSuccess = result };
        }

     
    }
}
