/*
 * Returns the access_code of the logged-in user. If no user entity is set, the property access
 * throws and the exception goes to the caller.
 */
using FendaTec.Actions;
using FendaTec.Entity;
using FendaTec.Manager;

namespace FendaTec.Services.Common
{
    [ServiceMapper(Mapper ="getAccesscode")]
    public class GetAccesscodeService: ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult GetAccesscode(dynamic obj)
        {
            return new ServiceResult()
            {
                Data = new { access_code = LoginUserManager.Instance.UserEntity.access_code },
                IsSuccess = true
            };
        }
    }
}
