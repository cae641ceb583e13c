/*
 * Refreshes the local list of refund reasons from a remote service, only when the product code is
 * 7 or 8. Func fetches the list, stamps each entry with the logged-in user's shop and branch
 * codes, and then replaces the stored reasons. Any exception is caught and logged, not rethrown.
 */
using System;
using System.Collections.Generic;
using FendaTec.Actions;
using FendaTec.Manager;
using Newtonsoft.Json;
using FendaTec.Models.Restaurant;
using FendaTec.Utils;

namespace FendaTec.Services.BasicCommodityData.Restaurant
{
    public class LoadingRefundReason :ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public void Func()
        {

            try
            {
                if (Bizlogic.AppContext.Instance.Productcode != "7" && Bizlogic.AppContext.Instance.Productcode != "8")
                {
                    return;
                }
                // Reading .Result blocks until the request completes, and a faulted task throws
                // into the catch below.
                var jsondata = new EvderiaManager().GetRefundReasonList().Result;
                dynamic json = JsonConvert.DeserializeObject(jsondata);

                // A success flag other than "1" is only logged, so processing continues and any
                // data block is still saved.
                if (!"1".Equals(json.success.ToString()))
                {
                    LogHelper.Error(string.Format("LoadingRefundReason异常： {0} ", json.errorMsg.ToString()), "【查询所有退货原因】", false);

                }

                if (json != null && json.data != null)
                {
                    var model = (List<RefundReasonEntity>)JsonConvert.DeserializeObject<List<RefundReasonEntity>>(json.data.list.ToString());
                    var user = LoginUserManager.Instance.UserEntity;
                    model.ForEach(x => x.shopcode = user.shopcode);
                    model.ForEach(x => x.branchcode = user.branchcode);

                    var reasonManager = new Dao.Restaurant.RefundReasonManager();
                    // Clearing the stored reasons before saving means that reasons missing from
                    // this response do not stay stored.
                    reasonManager.DelAllInfo();
                    reasonManager.SaveOrUpdate(model);
                }

                LogHelper.Info("查询查询所有退货原因成功", "", false);

            }
            catch (Exception ex)
            {
                string format = "查询所有退货原因异常";
                LogHelper.Error(format, ex);
            }
        }
    }
}
