/*
 * Pulls each table's required opening menu from a remote call and, when the reply reports success,
 * replaces the locally stored rows with new entities stamped with the logged-in user's shop and
 * branch codes. It runs only for product codes "7" and "8", and any exception is logged rather
 * than thrown.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using FendaTec.Actions;
using FendaTec.Bizlogic;
using FendaTec.Dao.DbManagers;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Services.BasicCommodityData
{
    /// <summary>
    /// 加载桌台开台必选菜单服务
    /// </summary>
    public class LoadingTableRequiredMenuService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public void Func()
        {
            try
            {
                // Any other product code exits without logging anything.
                if (AppContext.Instance.Productcode != "7" && AppContext.Instance.Productcode != "8")
                {
                    return;
                }

                FendaTec.Manager.EvderiaManager evderia = new Manager.EvderiaManager();

                // The reply is read as dynamic, so a missing field throws at runtime and lands in
                // the catch.
                dynamic resTable = JsonConvert.DeserializeObject(evderia.GetTableRequiredMenu().Result);
                // Success is compared as the string "1"; on failure, errorMsg is logged and the
                // stored rows stay as they were.
                if (!"1".Equals(resTable.success.ToString()))
                {
                    string msg = "LoadingTableRequiredMenuService异常： {0} ";
                    LogHelper.Error(string.Format(msg, resTable.errorMsg.ToString()), "【桌台开台必选菜单】", false);
                    return;
                }
                if (resTable != null && resTable.data != null)
                {
                    TableRequiredMenuManager trm = new TableRequiredMenuManager();
                    // All existing rows are cleared first, so the saved list fully replaces them
                    // rather than merging.
                    trm.DelAllInfo();

                    List<TableRequiredMenuResponse> dataList = resTable.data.list.ToObject<List<TableRequiredMenuResponse>>();
                    List<TableRequiredMenuEntity> modellist = new List<TableRequiredMenuEntity>();
                    dataList.ForEach(i =>
                    {
                        modellist.Add(new TableRequiredMenuEntity()
                        {
                            shopcode = LoginUserManager.Instance.UserEntity.shopcode,
                            branchcode = LoginUserManager.Instance.UserEntity.branchcode,
                            tableno = i.tableno,
                            tablename = i.tablename,
                            requiredmenulistjson = JsonConvert.SerializeObject(i.requiredmenulist),
                            createtime = DateTime.Now
                        });
                    });
                    trm.Save(modellist);
                }


                // This is also logged when data is null and nothing was saved.
                LogHelper.Info("查询桌台开台必选菜单成功", "", false);
            }
            catch (Exception ex)
            {
                LogHelper.Error("查询桌台开台必选菜单异常", ex, "", false);
            }
        }
    }

    /// <summary>
    /// Holds one item of data.list; requiredmenulist stays an object because it is only
    /// re-serialized.
    /// </summary>
    public class TableRequiredMenuResponse
    {
        public string tableno { get; set; }
        public string tablename { get; set; }
        public object requiredmenulist { get; set; }
    }
}
