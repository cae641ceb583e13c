using FendaTec.Models;

namespace FendaTec.Aggregation
{
    /// <summary>
    /// 订单聚合:上传前的扩展处理
    /// </summary>
    public class OrderAggregation
    {
        private readonly BillEntity bill;

        public OrderAggregation(BillEntity bill)
        {
            this.bill = bill;
        }

        /// <summary>
        /// 上传前的扩展功能,可替换要上传的订单;目前没有扩展
        /// </summary>
        public void UploadExtraEffect(ref BillEntity bill)
        {
        }
    }
}
