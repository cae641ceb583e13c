/*
 * Uploads a sale bill to a remote service and stores the result on the bill. PostBill lets an
 * OrderAggregation apply extra effects first, then PostBillCore uploads only bills in status "10"
 * or "20". It keeps one pay detail per apiordercode, sets ticketstatue to "updated" or "failed"
 * from the response, and saves the bill. Unless the call is local, it then raises a bill-changed
 * event with -1.
 */
using log4net;
using Newtonsoft.Json;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using FendaTec.Aggregation;
using FendaTec.Dao;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Utils;
using FendaTec.Common;
using System.Collections.Concurrent;

namespace FendaTec.Bizlogic
{
    public class BillBizlogic
    {
        /// <summary>
        /// 上传单据及流水
        /// </summary>
        /// <param name="bill"></param>
        /// <param name="isLocal"></param>
        /// <returns></returns>
        public bool PostBill(BillEntity bill,bool isLocal=false)
        {
            var order = new OrderAggregation(bill);
            // The bill is passed by ref, so the upload uses whatever bill the extension leaves.
            order.UploadExtraEffect(ref bill); //扩展功能
            return PostBillCore(bill,isLocal);
        }

        private bool PostBillCore(BillEntity bill,bool isLocal=false)
        {
            var user = LoginUserManager.Instance.UserEntity;
            // Any other status returns true with no upload, save or event.
            if(bill.orderstatus != "10" && bill.orderstatus != "20")  //等于支付成功或支付失败状态才上传
            {
                return true;
            }
            try
            {
                if(bill.paydetails.Count > 1)
                {
                    var groups = bill.paydetails.GroupBy(i=> i.apiordercode).ToList();
                    // For example, codes A, A, B give two groups, so the list becomes the first A
                    // and then B.
                    if(groups.Count != bill.paydetails.Count) //有重复的付款方式
                    {
                        bill.paydetails = new List<PayDetailEntity>();
                        groups.ForEach(i => {
                            bill.paydetails.Add(i.ToList()[0]);
                        });
                    }
                }// end if
                var response = new EvderiaManager().SalebillUpload(new List<BillEntity>() { bill });

                // A failed call is only logged and parsing still runs; any exception while parsing
                // falls into the catch and marks the bill failed.
                if (!response.IsSuccess)
                {
                    LogHelper.Error("UploadBills :系统异常");
                }
                var content = response.Result;
                dynamic json = JsonConvert.DeserializeObject(content);
                // Only a success value whose text is "1" counts as uploaded.
                if ("1".Equals(json.success.ToString()))
                {
                    bill.ticketstatue = "updated";
                }
                else
                {
                    bill.ticketstatue = "failed";
                }
                LogHelper.Info(bill.ticketcode + " saveSaleBills json:" + content); //存储已上传的信息
            }
            catch (Exception ex)
            {
                LogHelper.Error("订单上传失败",ex);
                bill.ticketstatue = "failed";
            }
            // Runs after both outcomes, so the status is saved either way.
            using (var db = SugarDao.Instance)
            {
                db.Updateable(bill).ExecuteCommand();
            }
            if(!isLocal)
            {
                FendaTec.Common.GlobalContext.Instance.OnBillChanageEvent(-1);
            }
            if (!bill.ticketstatue.Equals("updated"))
                return false;
            return true;
        }
    }
}
