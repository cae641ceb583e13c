/*
 * Fetches private-room fee data from a remote call and, when the response carries data, replaces
 * all stored private-room records with one record holding that data as JSON text, tagged with the
 * logged-in user's shop and branch codes. Exceptions are caught and logged, so callers see no
 * failure.
 */
using System;
using FendaTec.Actions;
using FendaTec.Bizlogic;
using FendaTec.Dao.DbManagers;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Utils;
using Newtonsoft;
using Newtonsoft.Json;

namespace FendaTec.Services.BasicCommodityData
{
    /// <summary>
    /// 加载包间费商品信息
    /// </summary>
    public class LoadingPrivateRoomManage : ServiceSupplyLogic
    {

        /// <summary>
        /// 主服务方法
        /// </summary>
        [ServiceMethodExecuter()]
        public void Func()
        {

            try
            {
                // Only product codes "7" and "8" load this data; any other code returns before the
                // remote call.
                if (AppContext.Instance.Productcode != "7" && AppContext.Instance.Productcode != "8")
                {
                    return;
                }

                EvderiaManager manager = new EvderiaManager();
                // .Result blocks until the remote call finishes.
                var json = manager.PrivateRoom().Result;

                dynamic jsonObj = JsonConvert.DeserializeObject(json);
                // A success value other than "1" is only logged; data present in the response is
                // still stored.
                if (!"1".Equals(jsonObj.success.ToString()))
                {
                    LogHelper.Error(string.Format("LoadingPrivateRoomManage异常： {0} ", jsonObj.errorMsg.ToString()), "【包间费商品信息】", false);
                }

                if (jsonObj != null && jsonObj.data != null)
                {
                    PrivateRoomManager mrgr = new PrivateRoomManager();
                    // Deleting first leaves exactly one record after the save.
                    mrgr.DelAllPrivateRoom();
                    PrivateRoomEntity mee = new PrivateRoomEntity();

                    mee.shopcode = LoginUserManager.Instance.UserEntity.shopcode;
                    mee.branchcode = LoginUserManager.Instance.UserEntity.branchcode;
                    mee.privateroomjson = (string)jsonObj.data.ToString();
                    mee.createtime = System.DateTime.Now;
                    mee.updatetime = System.DateTime.Now;

                    mrgr.Save(mee);
                }

                // Also reached after the error log above.
                LogHelper.Info("加载包间费商品信息成功", "", false);
            }
            catch (Exception ex)
            {
                LogHelper.Error("加载包间费商品信息异常", ex, "", false);
            }
        }
    }
}
