/*
 * Fetches the logged-in user's data from the remote manager, checks the reply's success flag,
 * saves the user info and caches the shop's industry id. A private helper fetches the application
 * expiry time and falls back to a default entity.
 */
using FendaTec.Actions;
using Newtonsoft.Json;
using FendaTec.Entity;
using FendaTec.Manager;
using log4net;
using Newtonsoft.Json.Linq;
using FendaTec.Dao.DbManagers;

namespace FendaTec.Services.Login
{
    public partial class AfterLoginService : ServiceSupplyLogic
    {
        /// <summary>
        /// 加载登录后的数据信息
        /// </summary>
        /// <returns></returns>
        public bool LoadUserData()
        {
            var response = new EvderiaManager().GetUserDataInfo();
            // A failed request returns false before any parsing or saving happens.
            if (!response.IsSuccess)
            {
                return false;
            }
            dynamic resultJson = JsonConvert.DeserializeObject(response.Result);
            // The flag is compared with the string "1"; any other value aborts before anything is
            // stored.
            if (resultJson.success != "1")
            {
                return false;
            }
            this.SaveUserInfo(resultJson.data);
            var dbConfigInfoManager = new ConfigInfoEntityManager();
            // Under the key "shop" the cache holds a JSON object with only the industryid field.
            dbConfigInfoManager.SetDataToCache("shop", JsonConvert.SerializeObject(new
            {
                industryid = resultJson.data.basicmap.shopmap.industryid
            }));
            return true;
        }
        /// <summary>
        /// 查询客户端应用截至时间
        /// </summary>
        /// <returns></returns>
        private ApplicationexpirestimeEntity getexpirestime()
        {
            var response = new EvderiaManager().Queryapplicationexpirestime();
            // A failed or empty reply yields a new default entity rather than null.
            if (!response.IsSuccess || string.IsNullOrEmpty(response.Result))
            {
                return new ApplicationexpirestimeEntity();
            }

            return JsonConvert.DeserializeObject<ApplicationexpirestimeEntity>(response.Result);
        }
    }
}
