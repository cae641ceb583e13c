/*
 * Fetches combo activity data and payment type data through two backend requests and checks each
 * response's success flag. It then packs parts of both responses into a result and its view data.
 * The payment response also fills two cache entries and saves the pay type list to the database
 * before returning. A failure in either request throws before any cache or database write.
 */
using System;
using System.Collections.Generic;
using FendaTec.Actions;
using FendaTec.Manager;
using FendaTec.Entity;
using Newtonsoft.Json;
using FendaTec.Dao;
using FendaTec.Dao.DbManagers;
using FendaTec.Models;

namespace FendaTec.Services.BasicCommodityData
{
    /// <summary>
    /// 载入扫码付 // 营销活动 支付方式数据
    /// </summary>
    internal class LoadingMbPayStmsSalemsData : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public LoadingMbPayStmsSalemsDataResult Action()
        {
            var vmData = new LoadingMbPayStmsSalemsDataVmData();
            var loginUser = LoginUserManager.Instance;

            var requstresult1 = GetInstance<EvderiaManager>().Getmbstmssalemsdatas().Result;
            dynamic jsondata = JsonConvert.DeserializeObject(requstresult1);

            // The flag is compared as text, so a numeric 1 and a string "1" both pass, and any
            // other value throws with the response's errorMsg.
            if (!"1".Equals(jsondata.success.ToString()))
            {
                throw new Exception(jsondata.errorMsg.ToString());
            }
            string acivitybasicdata = JsonConvert.SerializeObject(jsondata.data.comboactivitybasic);
            vmData.comboactivityBasic = acivitybasicdata;

            var requstresult5 = new EvderiaManager().Getpaysdatas(LoginUserManager.Instance.requesttime);
            if (!requstresult5.IsSuccess || string.IsNullOrEmpty(requstresult5.Result))
            {
                throw new Exception(requstresult5.ErrorMessge.ToString());
            }
            dynamic manualJsonData = JsonConvert.DeserializeObject(requstresult5.Result);
            // Only an explicit "0" throws here, and any other flag value goes on.
            if (manualJsonData.success == "0")
            {
                throw new Exception("后台接口异常");
            }
            vmData.payTypePos = JsonConvert.SerializeObject(manualJsonData.data.paytypepos);

            // The cache is written before the pay types are converted and saved, so a failure at
            // 49 or 51 leaves these entries already updated.
            new ConfigInfoEntityManager().SetDataToCache("paytypemapping", JsonConvert.SerializeObject(manualJsonData.data.paytypecodemaplist));
            new ConfigInfoEntityManager().SetDataToCache("paytypeuserset", JsonConvert.SerializeObject(manualJsonData.data.paytypeuserset));
            List<PayTypeEntity> paytypes = manualJsonData.data.paytypesbasic.paytypes.ToObject<List<PayTypeEntity>>();
            vmData.paytypes = paytypes;
            // "id" is passed as the key column for the bulk save-or-update.
            DBUtils.Instance.DbManager.BulkSaveOrUpdate(paytypes, "id");

            LoadingMbPayStmsSalemsDataResult result = new LoadingMbPayStmsSalemsDataResult();
            result.comboActivity = jsondata.data.comboactivitybasic;
            result.payTypePos = manualJsonData.data.paytypepos;
            result.VmData = vmData;
            return result;
        }
    }
}
