using FendaTec.Actions;
using FendaTec.Comm;
using FendaTec.Dao;
using FendaTec.Dao.DbManagers;
using FendaTec.Dao.Entitys;
using FendaTec.Dao.OrderDbContexts;
using FendaTec.Manager;
using FendaTec.Services.BasicCommodityData;
using FendaTec.Services.MemberData;
using FendaTec.Services.OrderBase;
using FendaTec.ServicesInterface;
using FendaTec.ServicesInterface.MemberData;
using FendaTec.ServicesInterface.OrderBase;
using FendaTec.ServicesInterface.TxbGoodsInterface;
using FendaTec.Services.PosSetting;
using FendaTec.EvderiaBean;
using FendaTec.EvderiaBean.MemberModel.MemberBean;
using FendaTec.EvderiaBean.MemberModel.MemberBean.PaymentMethodSettingBean;
using FendaTec.EvderiaBean.MemberModel.MemberBean.UpSynBean;
using FendaTec.EvderiaBean.PosModels.BasicData.Commodity;
using FendaTec.EvderiaBean.PosModels.BasicData.Commodity.LoadRecipeRelation;
using FendaTec.EvderiaBean.PosModels.Member.Vip;
using FendaTec.EvderiaBean.PosModels.Setting;

namespace FendaTec.Services.Login
{
    [ServiceMapper(Mapper = "loginAfterProcess")]
    public partial class AfterLoginService : ServiceSupplyLogic
    {
        /// <summary>
        /// None of these fields has an initializer, so each holds null until it is assigned. Any
        /// post-login step that uses one before that throws a NullReferenceException, so
        /// assignments must come before the first use.
        /// </summary>
        private EvderiaManager apiManager;
        private ConfigInfoEntityManager configManager;
        private AccountManager accountManager;
        private TagRangeContext tagContext;
        private LoadingRecipeRelations _LoadingRecipe;
        private LoginFreeManager _LoginFreeManager;
    }
}
