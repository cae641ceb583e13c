/*
 * Holds, as private fields, the managers, tag range context and recipe relations that this partial
 * service class keeps as shared state, exposed to the service mapper under the key
 * "loginAfterProcess".
 */
using FendaTec.Actions;
using FendaTec.Dao;
using FendaTec.Dao.DbManagers;
using FendaTec.Dao.OrderDbContexts;
using FendaTec.Manager;
using FendaTec.Services.BasicCommodityData;

namespace FendaTec.Services.Login
{
    [ServiceMapper(Mapper = "loginAfterProcess")]
    public partial class AfterLoginService : ServiceSupplyLogic
    {
        private EvderiaManager apiManager;
        private ConfigInfoEntityManager configManager;
        private AccountManager accountManager;
        private TagRangeContext tagContext;
        private LoadingRecipeRelations _LoadingRecipe;
        private LoginFreeManager _LoginFreeManager;
    }
}
