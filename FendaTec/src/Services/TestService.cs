/*
 * Echo services: each of the three classes returns its dynamic input unchanged as Data with
 * IsSuccess true, differing only in mapper name and in the CallTarget given to
 * ServiceMethodExecuter.
 */
using FendaTec.Actions;
using FendaTec.Entity;


namespace FendaTec.Services
{
    [ServiceMapper(Mapper = "message4second")]
    public class MessageService2
    {
        /// <summary>
        /// CallbackSecond here, against CallbackMain below, is the only difference between the two
        /// message services.
        /// </summary>
        [ServiceMethodExecuter(CallTarget = CallbackTargetOptions.CallbackSecond)]
        public ServiceResult Dojob(dynamic obj)
        {
            return new ServiceResult() { Data = obj, IsSuccess = true };
        }
    }

    [ServiceMapper(Mapper = "message4first")]
    public class MessageService1
    {
        [ServiceMethodExecuter(CallTarget = CallbackTargetOptions.CallbackMain)]
        public ServiceResult Dojob(dynamic obj)
        {
            return new ServiceResult() { Data = obj, IsSuccess = true };
        }
    }

    [ServiceMapper(Mapper = "mask")]
    public class Func1
    {
        [ServiceMethodExecuter]
        public ServiceResult Todo(dynamic obj)
        {
            return new ServiceResult() { Data = obj, IsSuccess = true };
        }
    }
}
