namespace FendaTec.Services.Login
{
    using AutoMapper;
    using Newtonsoft.Json.Linq;
    using System.Windows.Forms;
    using TF.Api;
    using TF.Api.Info;
    using TF.Api.PosModule;
    using TF.Api.TfDAL;
    using TF.Api.TfDef;
    using TF.Api.TfDef.BaseInfoCodes;
    using ZlCache;
    using FendaTec.Actions;
    using FendaTec.Constant.Consts;
    using FendaTec.Constant.Extend;
    using FendaTec.Constant.Server;
    using FendaTec.Models;
    using FendaTec.Services.BaseInfoScan;
    using FendaTec.Utilitys;

    public partial class AfterLoginService : ServiceSupplyLogic
    {
    }
}
