/*
 * Pushes every local bill whose status is cached or failed to the server one at a time through
 * BillBizlogic.PostBill, stopping at the first bill that fails. AppContext.isUpdateData is set
 * while this runs and cleared on both normal and error exit. Progress is reported through
 * GlobalContext.OnBillChanageEvent as the number of bills still left, at randomly sized intervals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Actions;
using FendaTec.Bizlogic;
using FendaTec.Config;
using FendaTec.Dao;
using FendaTec.Entity;
using FendaTec.Models;
using FendaTec.Utils;
using FendaTec.Manager;
using FendaTec.Common;
using Newtonsoft.Json;
using System.Windows.Forms;
namespace FendaTec.Services.Bill
{
    [ServiceMapper(Mapper = "uploadData")]
    public class UploadData : ServiceSupplyLogic
    {
        [ServiceMethodExecuter(Report = true, Multiple = false, LongRun = false)]
        public ServiceResult Acts()
        {

            try
            {

                AppContext.Instance.isUpdateData = true;
                BillEntityManager billdao = new BillEntityManager(LoginUserManager.Instance.UserEntity);
                List<BillEntity> postData = billdao.GetBillEntityByStatue2(new List<string>() { "cached", "failed" }, true, false);
                if (postData != null && postData.Count > 0)
                {
                    int amount = postData.Count;
                    int refAmount = 0;
                    // Next excludes its upper bound, so an interval is 1 to 10 bills while more
                    // than 100 remain and 1 to 5 otherwise. Seeding from a new Guid gives each
                    // Random its own seed.
                    int reMinAmount = new Random(Guid.NewGuid().GetHashCode()).Next(1, amount > 100 ? 11 : 6);

                    if (postData.Count > 0) LogHelper.Info(string.Format("本地订单上传数量：{0}", postData.Count), "uploadData");
                    foreach (BillEntity po in postData)
                    {
                        if (!new BillBizlogic().PostBill(po, true))
                        {
                            break;
                        }
                        amount--;
                        refAmount++;
                        // Example: with 120 bills and an interval of 7, the event fires with 113
                        // left, then a new interval is drawn from 1 to 10 because 113 is still
                        // above 100.
                        if (refAmount == reMinAmount)
                        {
                            GlobalContext.Instance.OnBillChanageEvent(amount);
                            refAmount = 0;
                            reMinAmount = new Random(Guid.NewGuid().GetHashCode()).Next(1, amount > 100 ? 11 : 6);
                        }
                    }

                    // Reports the count left after a last partial interval; after a break this is
                    // the number of bills not posted.
                    if (refAmount > 0) GlobalContext.Instance.OnBillChanageEvent(amount);
                }
                else
                {
                    // An empty or null result reports zero remaining.
                    GlobalContext.Instance.OnBillChanageEvent(0);
                }
                AppContext.Instance.isUpdateData = false;
            }
            catch (Exception ex)
            {
                AppContext.Instance.isUpdateData = false;
                LogHelper.Error("uploadData err", ex);
                return new ServiceResult()
                {
                    IsSuccess = false
                };
            }
            return new ServiceResult()
            {
                IsSuccess = true
            };
        }
    }
}
