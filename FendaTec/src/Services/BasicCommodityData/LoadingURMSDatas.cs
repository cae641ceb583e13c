/*
 * Fetches the logged-in shop's cashier grant ids and config map from a remote endpoint and packs
 * them, with the user's shop and branch codes, into a view-model wrapper. Action builds the URL,
 * sends a GET with the current user's credentials as parameters, and reads the reply as dynamic
 * JSON. It throws when the success flag is not "1", otherwise it flattens the grant ids into one
 * comma-separated string. A plain holder for commodity uid loading results is also defined.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using FendaTec.Actions;
using FendaTec.Core;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Utils;


namespace FendaTec.Services.BasicCommodityData
{
    public class LoadingURMSDatas { 
        [MicroMethod]
        public Result4CommodityInfoVM Action()
        {
            // The endpoint path is placed wherever EnvUrlHead puts its first format item, so that
            // string must contain one.
            string url = string.Format(EnvironmentCache.Instance.EnvUrlHead, "/newestData/getLoadingURMSDatas.v5.action");


            Dictionary<string, string> uploadParam = new Dictionary<string, string>();
            var currentUserEntity = LoginUserManager.Instance.UserEntity;


            uploadParam.Add("access_code",currentUserEntity.access_code);
            uploadParam.Add("account_id",LoginUserManager.Instance.UserEntity.account_id);
            uploadParam.Add("appcode","stableposv5_h5-1");
            uploadParam.Add("mt_shop_id",LoginUserManager.Instance.UserEntity.access_code);
            // Result blocks until the request completes, and because the reply is dynamic, a
            // missing field fails only at runtime.
            dynamic result = JsonConvert.DeserializeObject(HttpHelper.Get(url,uploadParam).Result);
            // Comparing as text lets both a numeric 1 and the string "1" count as success.
            if(!"1".Equals(result.success.ToString()))
            {
                throw new Exception(result.errorMsg.ToString());
            }

            StringBuilder cashiergrant = new StringBuilder();
            // Each id gets a trailing comma, so ids 3 and 7 build "3,7,", which the Trim below
            // turns into "3,7"; an empty array yields "".
            foreach(var temp in result.data.cashiergrant)
            {
                cashiergrant.Append(temp.id + ",");
            }

            Result4CommodityInfoVM resultEntity = new Result4CommodityInfoVM();
                resultEntity.vm.cashiergrant = cashiergrant.ToString().Trim(',');
            // The config map is kept as JSON text rather than as an object.
            resultEntity.vm.mbconfigmap = Newtonsoft.Json.JsonConvert.SerializeObject(result.data.mbconfigmap);
            resultEntity.vm.shopcode = currentUserEntity.shopcode;
            resultEntity.vm.branchcode = currentUserEntity.branchcode;

            return resultEntity;

        }
    }
    


    public class Result4CommodityInfoVM
    {
        /// <summary>
        /// Created up front so Action can assign fields without a null check.
        /// </summary>
        public CommodityInfoVM vm { get; set; } = new CommodityInfoVM();
    }

    public class ResultLoadingCommodityUIDS : IResultLoadingCommodityUIDS
    {
        public int operatetype { get; set; }
        public string fileurl { get; set; }
        public string allSpuuids { get; set; }
        public string allSkuuids { get; set; }
        public List<string> inCreaseSpuuids { get; set; }
        public List<string> inCreaseSkuuids { get; set; }
        public string requesttime { get; set; }
        public int isall { get; set; }
        public List<Dictionary<string, string>> spuuidsArray { get; set; }
        public List<Dictionary<string, string>> skuuidsArray { get; set; }
        public string allReciperelationuid { get; set; }
        public string allReciperelationuidTotal { get; set; }
        public string allRecipeuids { get; set; }
        /// <summary>
        /// 制作方法
        /// </summary>
        public string allRecipecontentuids { get; set; }
        /// <summary>
        /// 最新请求数据的时间
        /// </summary>
        public string lastrequesttime { get; set; }
        public string filetype { get; set; }
    }

}
