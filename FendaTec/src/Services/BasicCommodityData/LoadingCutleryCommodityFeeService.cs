/*
 * Refreshes the stored cutlery-fee commodity record, but only when the product code is "7" or "8".
 * It fetches JSON from EvderiaManager. If success is not "1", it logs the errorMsg, but it still
 * goes on to store data whenever the data field is present. Storing means clearing the existing
 * records and saving one new entity with the shop code, the branch code and the raw data JSON. All
 * exceptions are logged and swallowed, so callers get no result.
 */
using System;
using FendaTec.Actions;
using FendaTec.Bizlogic;
using FendaTec.Dao;
using FendaTec.Dao.DbManagers;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Utils;
using Newtonsoft.Json;
namespace FendaTec.Services.BasicCommodityData
{
      /// <summary>
    /// 加载餐具费商品信息
    /// </summary>
    public class LoadingCutleryCommodityFeeService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public void Func()
        {
            try
            {
                if (AppContext.Instance.Productcode != "7" && AppContext.Instance.Productcode != "8")
                {
                    return;
                }
                var Zlbsm = new FendaTec.Manager.EvderiaManager();
                dynamic jsonMsg = JsonConvert.DeserializeObject(Zlbsm.CutleryCommodityFee().Result);
                if (!"1".Equals(jsonMsg.success.ToString()))
                {
                    LogHelper.Error(string.Format("CutleryCommodityFeeService异常： {0} ", jsonMsg.errorMsg.ToString()), "【查询餐具费商品信息】");
                }
                if (jsonMsg!=null && jsonMsg.data!=null)
                {
                    //删除
                    var cutleryCommodityFeeManager = new CutleryCommodityFeeManager();
                    // Runs before Save, so the newly saved entry replaces whatever was stored
                    // before.
                    cutleryCommodityFeeManager.DelAllInfo();
                    CutleryCommodityFeeEntity cutleryCommodityFeeEntity = new CutleryCommodityFeeEntity()
                    {
                        shopcode = LoginUserManager.Instance.UserEntity.shopcode,
                        branchcode = LoginUserManager.Instance.UserEntity.branchcode,
                        cutlerycommodityfeejson = (string)jsonMsg.data.ToString()
                    };
                    // Both timestamps are given the same instant because the record is new.
                    cutleryCommodityFeeEntity.createtime = cutleryCommodityFeeEntity.updatetime = DateTime.Now;
                    cutleryCommodityFeeManager.Save(cutleryCommodityFeeEntity);
 
                }
                // Logged on every path that does not throw, including a failed success flag or
                // missing data.
                LogHelper.Info("查询餐具费商品信息成功");
            }
            catch (Exception ex)
            {
                LogHelper.Error("查询餐具费商品信息异常",ex);
            }
        }
    }
}
