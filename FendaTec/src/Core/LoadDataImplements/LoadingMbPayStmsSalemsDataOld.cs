/*
 * Downloads a branch's pay types, suppliers and promotion data from the server and keeps them
 * locally. Action requests the endpoint with the logged-in user's credentials and last request
 * time, then checks the response's success flag. Pay types and suppliers become typed lists. The
 * sale and combo activity sections are re-serialized into JSON strings. All four are placed in the
 * in-memory cache, and the two lists are also saved to the database.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using FendaTec.Dao;
using FendaTec.ModelsOld;

namespace FendaTec.Core.LoadDataImplements
{
    class LoadingMbPayStmsSalemsDataOld : ILoadDataFactory
    {
        public override void Action(object state)
        {
            // When no URL is passed in, the default endpoint is built by inserting this path into
            // the environment's URL head format.
            if (state == null) 
            {
                state = string.Format(EnvironmentCache.Instance.EnvUrlHead, "newestData/getLoadingMbPayStmsSalemsData.action");//最新api
            }
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("access_code", _LoginUserManager.UserEntityOld.access_code);
            param.Add("lastrequesttime", _LoginUserManager.requesttime);
            param.Add("branchcode", _LoginUserManager.UserEntityOld.branchcode);
            param.Add("billsource", "1");
            

            dynamic json = Newtonsoft.Json.JsonConvert.DeserializeObject(RequestData(state as string, param));
            // Any success value other than "1" throws with the server's errorMsg, before the cache
            // or the database is touched.
            if (!"1".Equals(json.success.ToString()))
            {
                throw new Exception(json.errorMsg.ToString());
            }


            List<PayTypeEntity> payMode = json.data.paytypesBasic.paytypes.ToObject<List<PayTypeEntity>>();

            List<SupplierEntity> supplierList = json.data.suppliersBasic.suppliers.ToObject<List<SupplierEntity>>();

            // The sale and combo activity sections are kept as raw JSON text rather than typed
            // lists.
            string promoation = Newtonsoft.Json.JsonConvert.SerializeObject(json.data.saleactivityBasic);
            string comboactivityBasic = Newtonsoft.Json.JsonConvert.SerializeObject(json.data.comboactivityBasic);

            Manager.MemoryCache.Instance.vmold.promotion = promoation;
            Manager.MemoryCache.Instance.vmold.comboactivityBasic = comboactivityBasic;
            Manager.MemoryCache.Instance.vmold.paytypes = payMode;
            Manager.MemoryCache.Instance.vmold.suppliers = supplierList;
            // The pay types and suppliers are saved with "id" as the key column, after the cache
            // has already been updated.
            DBUtils.Instance.DbManager.BulkSaveOrUpdate(payMode, "id");
            DBUtils.Instance.DbManager.BulkSaveOrUpdate(supplierList, "id");
        }
    }
}
