using Newtonsoft.Json;
using FendaTec.Dao;
using FendaTec.Models;

namespace FendaTec.Services.Bill
{
    /// <summary>
    /// 保存一张销售单据(单头、商品、支付明细、优惠明细)到本地库
    /// </summary>
    public class SaveOneSaleBillService
    {
        /// <summary>
        /// 保存单据;json为BillEntity,子表按单号重新挂接
        /// </summary>
        public void SaveSaleBill(string json)
        {
            BillEntity bill = JsonConvert.DeserializeObject<BillEntity>(json);
            new BillEntityManager().SaveOrUpdateBillEntity(bill);
            if (bill.commoditys != null && bill.commoditys.Count > 0)
            {
                // 商品行主键为 单号_明细号,单号换了即为新行
                bill.commoditys.ForEach(i => i.uid = i.ticketcode + "_" + i.detailcode);
                new BillCommodityEntityManager().InsertBillCommodityList(bill.commoditys);
            }
            if (bill.paydetails != null && bill.paydetails.Count > 0)
            {
                new PayDetailEntityManager().SaveOrUpdatePayDetail(bill.paydetails);
            }
            if (bill.discountdetails != null && bill.discountdetails.Count > 0)
            {
                // 优惠明细按新行写入,不覆盖原单据的行
                bill.discountdetails.ForEach(i => i.id = 0);
                new DisCountDetailEntityManager().SaveOrUpdateDisCountDetail(bill.discountdetails);
            }
        }
    }
}
