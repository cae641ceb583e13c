/*
 * Fetches the store's setup data from the server with the logged-in user's access code, checks the
 * reply's success flag, and then copies branch, ticket template and member-credit settings into
 * the shared MemoryCache.Instance.vmold. The cashier list is both cached there and written to the
 * local database. A login user must already be loaded before Action runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FendaTec.ModelsOld;
using FendaTec.Manager;
using Newtonsoft.Json;
using FendaTec.Dao;
using FendaTec;
using System.Reflection;
using log4net;
namespace FendaTec.Core.LoadDataImplements
{
    class LoadingURMSDatasOld :ILoadDataFactory
    {
        private static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// The state argument is the request URL; when it is null, a default path is formatted into
        /// EnvUrlHead.
        /// </summary>
        public override void Action(object state)
        {
            if (state == null)
            {
                state = string.Format(EnvironmentCache.Instance.EnvUrlHead, "newestData/getLoadingURMSDatas.action");
            }
            Dictionary<string, string> p = new Dictionary<string, string>();
            // Only the access code is sent as a request parameter.
            UserEntity loginUser = ILoadDataFactory._LoginUserManager.UserEntityOld;
            p.Add("access_code", loginUser.access_code);

            string retJSON = this.RequestData(state as string, p);
            dynamic dt = Newtonsoft.Json.JsonConvert.DeserializeObject(retJSON);
            // Success is compared as the string "1". Any other value throws with the server's
            // errorMsg before vmold is changed.
            if (!"1".Equals(dt.success.ToString()))
            {
                throw new Exception(dt.errorMsg.ToString());
            }
            MemoryCache.Instance.vmold.isbranchpay = dt.data.branchMap.isbranchpay;
            MemoryCache.Instance.vmold.type = dt.data.branchMap.type;
            MemoryCache.Instance.vmold.roundamount = dt.data.branchMap.roundamount;
            MemoryCache.Instance.vmold.applypaytype = dt.data.branchMap.applypaytype;
            MemoryCache.Instance.vmold.isdiscount = dt.data.branchMap.isdiscount;
            // The same list is cached and then bulk-saved keyed on "id", so rows whose id already
            // exists are updated.
            List<CashierEntity> users = dt.data.users.ToObject<List<CashierEntity>>();
            MemoryCache.Instance.vmold.users = users;
            //出单员
            StringBuilder _sbGrant = new StringBuilder();
            // Grant ids are joined with trailing commas, then trimmed. For example, ids 3 and 7
            // give "3,7,", which becomes "3,7". An empty array gives an empty string.
            foreach (var u in dt.data.cashiergrant)
            {
                _sbGrant.Append(u.id + ",");
            }
            MemoryCache.Instance.vmold.cashiergrant = _sbGrant.ToString().Trim(',');
            MemoryCache.Instance.vmold.servertel = dt.data.servertel;
            // Each template goes through TickeTemplateEntity before re-serialising, so only the
            // fields that type maps are kept.
            MemoryCache.Instance.vmold.templete58 = JsonConvert.SerializeObject(dt.data.ticketemplate.ticketemplate58.ToObject<TickeTemplateEntity>());
            MemoryCache.Instance.vmold.templete80 = JsonConvert.SerializeObject(dt.data.ticketemplate.ticketemplate80.ToObject<TickeTemplateEntity>());
            MemoryCache.Instance.vmold.mbcreditrule = dt.data.config.mbcreditrule;
            MemoryCache.Instance.vmold.mbcreditpay = dt.data.config.mbcreditpay;
            MemoryCache.Instance.vmold.mbcreditrange = dt.data.config.mbcreditrange;
            MemoryCache.Instance.vmold.mbcreditrate = dt.data.config.mbcreditrate;
            MemoryCache.Instance.vmold.mbisrecharge = dt.data.config.mbisrecharge;
            MemoryCache.Instance.vmold.posoversell = dt.data.config.posoversell;
            MemoryCache.Instance.vmold.forcedsuccession = dt.data.config.forcedsuccession;
            MemoryCache.Instance.vmold.mbconfigmap = JsonConvert.SerializeObject(dt.data.mbconfigmap);

            // The shop and branch codes come from the login user, not from the response.
            MemoryCache.Instance.vmold.shopcode = ILoadDataFactory._LoginUserManager.UserEntityOld.shopcode;
            MemoryCache.Instance.vmold.branchcode = ILoadDataFactory._LoginUserManager.UserEntityOld.branchcode;
            // 新增出单员数据
            DBUtils.Instance.DbManager.BulkSaveOrUpdate<CashierEntity>(users,"id");
        }
    }
}
