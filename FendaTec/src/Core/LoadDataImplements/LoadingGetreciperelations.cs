/*
 * Downloads recipe relation records page by page from a server endpoint and bulk saves them into
 * the local RecipesLinksEntity table, keyed on uid. It stops at once when the expected total is
 * zero. Otherwise it builds request headers: access code, shop code, page start, page size and a
 * lastrequesttime taken from the last local commodity row, or left empty when isall is 1. It then
 * requests each computed page. A response whose success is not "1" throws with the server's
 * errorMsg, which ends the loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Dao;
using Newtonsoft.Json;
using FendaTec.Models;
using System.Windows.Forms;

namespace FendaTec.Core.LoadDataImplements
{
    /// <summary>
    /// 获取配方的关联关系
    /// </summary>
    [Obsolete("弃用，做法放在商品里")]
    class LoadingGetreciperelations : ILoadDataFactory
    {
        public override void Action(object state)
        {
            // int.Parse throws if the total string is null or not a number.
            int allReciperelationuidTotal = int.Parse(_LoginUserManager.allReciperelationuidTotal);
            if (allReciperelationuidTotal == 0)
            {
                return;
            }
            if (state == null)
            {

                // With no URL passed in, the default relations endpoint is formatted into the
                // environment's URL head.
                state = String.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.zl.pos.data.getreciperelations.v5/1.0.0/action");
            }
            Dictionary<string, string> header = new Dictionary<string, string>();
            UserEntity user = _LoginUserManager.UserEntity;
            header.Add("access_code", user.access_code);
            header.Add("shopcode", user.shopcode);
            header.Add("start", "1");
            int PAGESIZE = 10000;
            header.Add("pagesize", PAGESIZE.ToString());

            using (var db = SugarDao.Instance)
            {
                string relationtime = "";
                string shopcode = user.shopcode;
                string branchcode = user.branchcode;
                // relationtime comes from the last row returned for this shop and branch; with no
                // rows it stays empty.
                var list = db.Queryable<CommodityInfoVM>().Where(it => it.shopcode == shopcode && it.branchcode == branchcode).ToList();
                if (list!=null && list.Count>0)
                {
                    CommodityInfoVM commodityInfo = list.Last();
                    if (commodityInfo!=null)
                    {
                        relationtime = commodityInfo.requesttime;
                    }
                }
                if (_LoginUserManager.isall==1)//如果是清缓存或者第一次上传那么requesttime是没有的
                {
                    header.Add("lastrequesttime", "");
                }
                else
                {
                    header.Add("lastrequesttime", relationtime);
                }

                
            }

            // Example: a total of 25000 with PAGESIZE 10000 gives 25000/10000+1 = 3, so pages 1 to
            // 3 are requested.
            var index = allReciperelationuidTotal / PAGESIZE + 1;//计算多少页
            for (int i = 1; i <= index; i++)
            {
                // Only start changes between pages; every other header is reused as built above.
                header["start"] = i.ToString();
                dynamic jiekou = JsonConvert.DeserializeObject(RequestData(state as string, header));
                if (jiekou.success.ToString().Equals("1"))
                {
                    List<RecipesLinksEntity> list = jiekou.data.reciperelationList.ToObject< List<RecipesLinksEntity>>();
                    // Saving goes through DBUtils rather than the SugarDao connection used for the
                    // lookup, which is already disposed by now.
                    DBUtils.Instance.DbManager.BulkSaveOrUpdate<RecipesLinksEntity>(list, "uid");
                }
                else
                {
                    // Pages saved before the failing one are not revisited.
                    throw new Exception(jiekou.errorMsg.ToString());
                }
            }
        }
    }
}
