/*
 * Handles a restart request by logging it, running the application context's exit routine and then
 * returning a successful result.
 */
using FendaTec.Actions;
using FendaTec.Bizlogic;
using FendaTec.Entity;
using FendaTec.Utils;

namespace FendaTec.Services.Common
{
    [ServiceMapper(Mapper = "restart")]
    class RestartService
    {
        [ServiceMethodExecuter]
        public ServiceResult Func()
        {
            // The entry is logged before OnExit runs, so it is recorded even if the exit routine
            // throws.
            LogHelper.Error("restart");
            var result = new ServiceResult() { IsSuccess = false };

            // IsSuccess turns true only if OnExit returns without throwing.
            Bizlogic.AppContext.Instance.OnExit();
            result.IsSuccess = true;
           

            return result;


        }

    }

}
