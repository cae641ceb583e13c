/*
 * Rebuilds the shared tag pool and reports success every time, because InitTagPool catches and
 * logs its own exceptions.
 */
using FendaTec.Actions;
using FendaTec.Common;
using FendaTec.Dao.OrderDbContexts;
using FendaTec.Entity;
using FendaTec.Models;

namespace FendaTec.Services.InnerService
{
    [ServiceMapper(Mapper = "InitTagPool")]
    public class InitTagPoolService
    {
        [ServiceMethodExecuter]
        public ServiceResult Function(object p)
        {
            GlobalContext.Instance.Tagno.InitTagPool();
            return new ServiceResult { IsSuccess = true };
        }
    }
}
