/*
 * Handles the bulkresetsckey call by passing a list of keys to ResetShortcutKeyPart on the
 * ILinkMaps service from the container.
 */
using System.Collections.Generic;
using FendaTec.Actions;
using FendaTec.Core;
using FendaTec.Core.Container;
using FendaTec.Core.InterFaces;
using FendaTec.Entity;

namespace FendaTec.Services
{
    [ServiceMapper(Mapper = "bulkresetsckey")]
    class ResetSckeyService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult ResetSckey(dynamic obj)
        {
            // resetkeys must convert to a list of strings, or the call throws before any reset.
            var resetkeys = obj.resetkeys.ToObject<List<string>>();
            RootFac.Root.GetService<ILinkMaps>().ResetShortcutKeyPart(resetkeys);
            return new ServiceResult() { IsSuccess = true };
        }
    }
}
