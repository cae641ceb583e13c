/*
 * Uploads one stored sale bill, looked up by ticketcode, to the remote sale-bill save endpoint and
 * writes the outcome back to the local database. Action maps three outcomes to messages: an empty
 * code, a failed upload, or any exception, which is reported as an argument parse error.
 * SyncUploadBill filters by order status and normalizes each commodity's promotion and coupon
 * JSON. It then posts the bill Base64-encoded with the logged-in user's access code and records
 * "updated" or "failed" in ticketstatue.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FendaTec.Actions;
using FendaTec.Utils;
using FendaTec.Entity;
using FendaTec.Config;
using FendaTec.Dao;
using Newtonsoft.Json;
using System.Windows.Forms;
using FendaTec.Core;
using FendaTec.Manager;
using FendaTec.Models;
using SqlSugar;

namespace FendaTec.Services.Bill
{
    [ServiceMapper(Mapper = "UploadSaleBill")]
    [Obsolete]
    public class UploadSaleBillService
    {
        [ServiceMethodExecuter]
        public ServiceResult Action(dynamic queryBillEntity)
        {
            ServiceResult serviceResult = new ServiceResult();
            try
            {
                string ticketcode = queryBillEntity.ticketcode;
                BillEntityManager context = new BillEntityManager(LoginUserManager.Instance.UserEntity);
                if (!string.IsNullOrEmpty(ticketcode))
                { 
                    // SyncUploadBill returns false both for a rejected order status and for a
                    // failed post, so the caller gets the same message for either.
                    if (SyncUploadBill(context.GetBillByTicketCode(ticketcode)))
                    {
                        serviceResult.ErrorMessge = "上传成功";
                        serviceResult.IsSuccess = true;
                    }
                    else
                    {
                        serviceResult.ErrorMessge = "上传订单失败";
                        serviceResult.errorCode = ErrorCode.SysError.GetHashCode().ToString();
                    }
                }
                else
                {
                    serviceResult.ErrorMessge = "订单号不能为空";
                    serviceResult.errorCode = ErrorCode.SysError.GetHashCode().ToString();
                }
            }
            catch (Exception ex)
            {
                serviceResult.errorCode = ErrorCode.SysError.GetHashCode().ToString();
                serviceResult.ErrorMessge = "参数解析报错";
                LogHelper.Error("UploadSaleBill err", ex);
            }
            return serviceResult;
            
        }

        /// <summary>
        /// T must be a BillEntity at run time, since every access casts with as. The method returns
        /// true only when the status check passes and the server reports success.
        /// </summary>
        private bool SyncUploadBill<T>(T bill) where T : class,new()
        {
            bool uploaded = true;
            UserEntity userEntity = LoginUserManager.Instance.UserEntity;
            try
            {
                // Only statuses "10" and "20" are uploaded. Returning here skips the database
                // update at the end, so a rejected bill keeps its stored ticketstatue.
                if (((bill as BillEntity).orderstatus != "10" && (bill as BillEntity).orderstatus != "20"))
                {
                    LogHelper.Info("订单号："+(bill as BillEntity).ticketcode+"订单状态不符合上传要求");
                    return false;
                }
                Dictionary<string, string> maps = new Dictionary<string, string>();
                maps.Add("access_code", userEntity.access_code);
                
                List<BillCommodityEntity> commoditys = (bill as BillEntity).commoditys;
                if (commoditys != null)
                {
                    commoditys.ForEach(x =>
                    {
                        string promotioninfo = x.promotioninfo;
                        // Empty values and the literal text "null" are left as they are. Other
                        // values are parsed into the temp types and re-serialized, so the uploaded
                        // JSON takes the shape those types define.
                        if (!string.IsNullOrEmpty(promotioninfo) && promotioninfo != "null")
                        {
                            var promotionInfo = JsonConvert.DeserializeObject<TempPromotionInfoEntity>(promotioninfo);
                            x.promotioninfo = JsonConvert.SerializeObject(promotionInfo);
                        }
                        string couponinfo = x.couponinfo;
                        if (!string.IsNullOrEmpty(couponinfo) && couponinfo != "null")
                        {
                            var promotionInfo = JsonConvert.DeserializeObject<TempCouponInfoEntity>(couponinfo);
                            x.couponinfo = JsonConvert.SerializeObject(promotionInfo);
                        }
                    });

                }
                List<T> bills = new List<T>();
                bills.Add(bill);
                // The server receives a one-element JSON array of bills in the salebills field,
                // encoded as UTF-8 and then Base64.
                maps.Add("salebills", Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(bills))));

                string content = new Responser().RequestDataPost(
                    string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.zl.pos.salebill.save.v5/1.0.0/action")
                    , maps
                );

                // A success value whose text is "1" marks the bill updated and any other value
                // marks it failed. A response without success throws into the catch, which also
                // marks the bill failed.
                dynamic value = JsonConvert.DeserializeObject(content);
                (bill as BillEntity).ticketstatue = "1".Equals(value.success.ToString()) ? "updated" : "failed";
                if((bill as BillEntity).ticketstatue.Equals("failed"))
                    uploaded = false;
                LogHelper.Info((bill as BillEntity).ticketcode + " saveSaleBills json:" + content);
            }
            catch (Exception ex)
            {
                LogHelper.Error("订单上传失败", ex);
                (bill as BillEntity).ticketstatue = "failed";
                uploaded = false;
            }
            // This runs after both the success path and the failure path, so the new ticketstatue
            // is always written back for bills that passed the status check.
            using (SqlSugarClient db = SugarDao.Instance)
            {
                db.Updateable(bill).ExecuteCommand();
            }
            return uploaded;
        }
    }
}
