/*
 * Exposes a test service call that raises the global bill-change event with -1, then returns a
 * fixed successful result.
 */
namespace FendaTec.Services
{
    [Actions.ServiceMapper(Mapper = "test")]
    public class TestingUnit
    {

        [Actions.ServiceMethodExecuter]
        public Entity.ServiceResult Fun()
        {
            FendaTec.Common.GlobalContext.Instance.OnBillChanageEvent(-1);
            return new Entity.ServiceResult(){Data = "jjjjj", IsSuccess=true};
        }
    }
}
