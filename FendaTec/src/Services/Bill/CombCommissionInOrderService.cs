/*
 * Fills a bill with dine-in table data and with the saved commission, service and extension fields
 * of each line before it is returned. For a bill with a table number, it copies the table fields,
 * marks the stock type as dine-in and sums the room fee. When that bill also has no join code, it
 * looks up the table's area and category. It then loads the saved rows for the first line's ticket
 * code and copies them onto the lines that match on ticket and detail code. Every exit, including
 * an exception, returns the same bill object, possibly only partly filled.
 */
using System.Linq;
using FendaTec.Actions;
using FendaTec.Common;
using FendaTec.Dao.DbManagers;
using FendaTec.Dao.Restaurant;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Services.Bill
{
    public class CombCommissionInOrderService : ServiceSupplyLogic
    {
        /// <summary>
        /// Reads the rows that SaveCommissionEntityService writes, keyed by ticket code and detail
        /// code.
        /// </summary>
        CommissionEntityManager billCommodityExpand = new CommissionEntityManager();
        /// <summary>
        ///     查询单据商品扩展信息
        /// </summary>
        /// <param name="_bill"></param>
        /// <returns></returns>
        [ServiceMethodExecuter]
        public BillEntity GetBillCommodityExpand(BillEntity _bill)
        {
            try
            {
                // Only bills with a table number get the dine-in fields; other bills go straight
                // to the extension lookup.
                if (!string.IsNullOrEmpty(_bill.tableno))
                {
                    _bill.tablenum = _bill.tableno;
                    _bill.mealnums = _bill.eatnum;
                    _bill.orderstarttime = _bill.orderStartTime;
                    _bill.stocktype = "2"; //堂食
                    // The room fee is the sum of paysaleprice over lines with the fixed room-fee
                    // spucode, formatted to two decimals: lines at 10 and 5.5 give "15.50". If
                    // commoditys is null this throws, and the catch returns the bill with only the
                    // fields above set.
                    _bill.roomfee = _bill.commoditys.Where(t => t.spucode == "bjf00000001").Sum(t => t.paysaleprice.ToDecimal()).ToString("f2");

                    // Area and category are looked up only when there is no join code; an unknown
                    // table leaves all four fields null through the null-conditional reads.
                    if (string.IsNullOrEmpty(_bill.joincode))
                    {
                        var cgManager = new RestaurantTableConfigManager();
                        var cgEntity = cgManager.GetTableConfigInfo(_bill.tableno);
                        _bill.areacode = cgEntity?.tablearea;
                        _bill.areaname = cgEntity?.areaname;
                        _bill.tablecategorycode = cgEntity?.categorycode;
                        _bill.tablecategoryname = cgEntity?.categoryname;
                    }
                }

                if (_bill.commoditys != null)
                {
                    //先查询
                    var ticketcode = _bill.commoditys.Select(spu => spu.ticketcode).FirstOrDefault();
                    // Only the first line's ticket code is queried, so a line from another ticket
                    // finds no saved row below.
                    if (string.IsNullOrEmpty(ticketcode))
                        return _bill;
                    var searchData = billCommodityExpand.GetBillCommodityExpand(ticketcode);
                    if (searchData.Count <= 0)
                        return _bill;
                    foreach (var item in _bill.commoditys)
                    {
                        // A match needs both ticket code and detail code; if several rows match,
                        // the first one wins.
                        var exist = searchData.Where(p => p.ticketcode == item.ticketcode && p.detailcode == item.detailcode).FirstOrDefault();
                        // A line without a saved row keeps its incoming extension fields.
                        if (exist == null) continue;

                        if (exist != null)
                        {
                            item.membercommissionratio = exist.membercommissionratio;
                            item.membercommissionmoney = exist.membercommissionmoney;
                            item.isneedservice = exist.isneedservice;
                            item.servicetype = exist.servicetype;
                            item.memberservicerate = exist.memberservicerate;
                            item.guestservicerate = exist.guestservicerate;
                            item.memberservicemoney = exist.memberservicemoney;
                            item.guestservicemoney = exist.guestservicemoney;
                            item.assistantcodelist = exist.assistantcodelist;
                            item.originalprice = exist.originalprice;
                            item.servicecommission = exist.servicecommission;
                            item.servicecommissionrate = exist.servicecommissionrate;
                            item.seasoncode = exist.seasoncode;
                            item.seasonname = exist.seasonname;
                            item.increaseprice = exist.increaseprice;
                            item.validtime = exist.validtime;
                            item.subgood = exist.subgood;
                            item.storagemanage = exist.storagemanage;
                            item.statisticsflag = exist.statisticsflag;
                            item.activitygoods = exist.activitygoods;
                            item.combineexptype = exist.combineexptype;
                        }
                    }
                }
                return _bill;
            }
            catch (System.Exception ex)
            {
                LogHelper.Error("GetBillCommodityExpand:异常", ex);
                return _bill;
            }
        }
    }
}
