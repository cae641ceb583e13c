using FendaTec.Actions;

namespace FendaTec.Services.Login
{
    public partial class AfterLoginService : ServiceSupplyLogic
    {
    }
}
