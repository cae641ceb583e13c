/*
 * Saves the commission, service-charge and extension fields of each bill line as one row per
 * ticket code and detail code. The existing rows for the first line's ticket code are loaded once.
 * Each line then either builds a new row or overwrites its matching row, and the two groups are
 * written in bulk. The result is true when the writes succeed, and also when the bill has no line
 * list at all. A missing ticket code or any exception gives false. CombCommissionInOrderService
 * reads these rows back onto bill lines.
 */
using System.Linq;
using FendaTec.Actions;
using FendaTec.Dao.DbManagers;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Services.Bill
{
    public class SaveCommissionEntityService : ServiceSupplyLogic
    {
        /// <summary>
        /// Data access for the extension rows; every call on this instance uses the same manager.
        /// </summary>
        CommissionEntityManager billCommodityExpand = new CommissionEntityManager();
        /// <summary>
        ///     保存单据商品扩展信息
        /// </summary>
        /// <param name="_bill"></param>
        /// <returns></returns>
        [ServiceMethodExecuter]
        public bool SaveBillCommodityExpand(BillEntity _bill)
        {
            bool isResult = false;
            try
            {
                // A null line list counts as success with nothing written. An empty list falls
                // through to a null ticket code below and returns false.
                if (_bill.commoditys != null)
                {
                    //先查询
                    var ticketcode = _bill.commoditys.Select(spu => spu.ticketcode).FirstOrDefault();
                    // Only the first line's ticket code is used for the lookup, so a line from a
                    // different ticket never matches and is always inserted as new.
                    if (string.IsNullOrEmpty(ticketcode))
                        return isResult;
                    var searchData = billCommodityExpand.GetBillCommodityExpand(ticketcode);
                    var adddata = new System.Collections.Generic.List<CommissionEntity>();
                    var updatedata = new System.Collections.Generic.List<CommissionEntity>();
                    foreach (var item in _bill.commoditys)
                    {
                        // A line matches on both ticket code and detail code, and the first
                        // matching row wins. Two lines with the same keys update that one row
                        // object, which is then listed twice for the update.
                        var exist = searchData.Where(p => p.ticketcode == item.ticketcode && p.detailcode == item.detailcode).FirstOrDefault();

                        if (exist == null)
                        {
                            // New rows take their creation and update times from the local clock;
                            // createtime is set only here.
                            var entity = new CommissionEntity();
                            entity.ticketcode = item.ticketcode;
                            entity.detailcode = item.detailcode;
                            entity.membercommissionratio = item.membercommissionratio;
                            entity.membercommissionmoney = item.membercommissionmoney;
                            entity.isneedservice = item.isneedservice;
                            entity.servicetype = item.servicetype;
                            entity.memberservicerate = item.memberservicerate;
                            entity.guestservicerate = item.guestservicerate;
                            entity.memberservicemoney = item.memberservicemoney;
                            entity.guestservicemoney = item.guestservicemoney;
                            entity.assistantcodelist = item.assistantcodelist;
                            entity.originalprice = item.originalprice;
                            entity.servicecommission = item.servicecommission;
                            entity.servicecommissionrate = item.servicecommissionrate;
                            entity.seasoncode = item.seasoncode;
                            entity.seasonname = item.seasonname;
                            entity.createtime = System.DateTime.Now;
                            entity.updatetime = System.DateTime.Now;
                            entity.increaseprice = item.increaseprice;
                            entity.validtime = item.validtime;
                            entity.subgood = item.subgood;
                            entity.storagemanage = item.storagemanage;
                            entity.statisticsflag = item.statisticsflag;
                            entity.activitygoods = item.activitygoods;
                            entity.combineexptype = item.combineexptype;
                            adddata.Add(entity);
                        }
                        else
                        {
                            // The key fields are reassigned the values they were matched on.
                            // createtime keeps its stored value and only updatetime moves to now.
                            exist.ticketcode = item.ticketcode;
                            exist.detailcode = item.detailcode;
                            exist.membercommissionratio = item.membercommissionratio;
                            exist.membercommissionmoney = item.membercommissionmoney;
                            exist.isneedservice = item.isneedservice;
                            exist.servicetype = item.servicetype;
                            exist.memberservicerate = item.memberservicerate;
                            exist.guestservicerate = item.guestservicerate;
                            exist.memberservicemoney = item.memberservicemoney;
                            exist.guestservicemoney = item.guestservicemoney;
                            exist.assistantcodelist = item.assistantcodelist;
                            exist.originalprice = item.originalprice;
                            exist.servicecommission = item.servicecommission;
                            exist.servicecommissionrate = item.servicecommissionrate;
                            exist.seasoncode = item.seasoncode;
                            exist.seasonname = item.seasonname;
                            exist.updatetime = System.DateTime.Now;
                            exist.increaseprice = item.increaseprice;
                            exist.validtime = item.validtime;
                            exist.subgood = item.subgood;
                            exist.storagemanage = item.storagemanage;
                            exist.statisticsflag = item.statisticsflag;
                            exist.activitygoods = item.activitygoods;
                            exist.combineexptype = item.combineexptype;
                            updatedata.Add(exist);
                        }
                    }

                    // Inserts run before updates. When both lists are non-empty, the return value
                    // is true only if both the insert and the update succeed.
                    if (adddata != null && adddata.Count > 0)
                    {
                        // Example: two new lines and one changed line. If the insert reports 2
                        // rows and the update 1, the result is true; if the update reports 0, it
                        // is false whatever the insert returned.
                        isResult = billCommodityExpand.SaveBillCommodityExpand(adddata) > 0;
                    }
                    if (updatedata != null && updatedata.Count > 0)
                    {
                        // With no new lines adddata.Count is 0, so the result is just whether the
                        // update reported any row.
                        isResult = billCommodityExpand.UpdateBillCommodityExpand(updatedata) > 0 && (adddata.Count == 0 || isResult);
                    }
                }
                else
                    isResult = true;
                return isResult;

            }
            catch (System.Exception ex)
            {
                // Any exception makes the save count as failed.
                LogHelper.Error("SaveBillCommodityExpand:异常", ex);
                return false;
            }
        }
    }
}
