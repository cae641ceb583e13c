/*
 * Fetches recipe-relation UIDs for the logged-in shop from a remote endpoint and stores the
 * returned UID string and total count on the login user manager. Action builds request parameters
 * from the current user, reads a request time from the last locally stored commodity row for the
 * same shop and branch, sends the request, checks the success flag, then writes the results.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Core;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Dao;
using SqlSugar;

namespace FendaTec.Core.LoadDataImplements
{
    [Obsolete("弃用，做法放在商品里")]
    class LoadingGetallreciperelationUID : ILoadDataFactory
    {
        public override void Action(Object state)
        {
            // With no URL supplied, the default endpoint is formatted into the environment's URL
            // head.
            if (state == null){
                state = string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.zl.pos.data.getallreciperelationuid.v5/1.0.0/action");
            }

            UserEntity user = _LoginUserManager.UserEntity;

            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add("access_code", user.access_code);
            dict.Add("shopcode", user.shopcode);
            dict.Add("mt_shop_id", LoginUserManager.Instance.UserEntity.access_code);
            dict.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dict.Add("appcode", "stableposv5_h5-1");
            string requesttime = "";
            string shopcode = user.shopcode;
            string branchcode = user.branchcode;

            // requesttime stays empty when no commodity row matches the shop and branch.
            using (var x = SugarDao.Instance)
            {
                List<CommodityInfoVM> cilist = x.Queryable<CommodityInfoVM>().Where(it => it.shopcode == shopcode && it.branchcode == branchcode).ToList();
                if (cilist != null && cilist.Count > 0)
                {
                    // The last row in the returned list supplies the timestamp.
                    CommodityInfoVM ci = cilist[cilist.Count - 1];
                    if (ci != null)
                    {
                        requesttime = ci.requesttime;
                    }
                }
                // When isall is 1, an empty lastrequesttime is sent in place of the stored one.
                if (_LoginUserManager.isall == 1)
                {
                    dict.Add("lastrequesttime", "");
                }
                else
                {
                    dict.Add("lastrequesttime", requesttime);
                }
            }
            dynamic json = JsonConvert.DeserializeObject(RequestData(state as string, dict));

            // success is compared as text, so anything other than "1" throws with the server's
            // errorMsg.
            if (!"1".Equals(json.success.ToString()))
            {
                throw new Exception(json.errorMsg.ToString());
            }

            string total = (string)json.data.totalcount;
            string uid = (string)json.data.uids;
            _LoginUserManager.allReciperelationuid = uid;
            _LoginUserManager.allReciperelationuidTotal = total;
        }
    }
}
