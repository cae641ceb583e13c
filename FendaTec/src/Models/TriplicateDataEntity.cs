using System.Collections.Generic;

namespace FendaTec.Models
{
    /// <summary>
    /// 三联单打印数据。模板项按type取同名属性(区分大小写),取到的属性须为字符串;
    /// 下列字段名即内置模板所用的type
    /// </summary>
    public class TriplicateDataEntity
    {
        public string memberid { get; set; }

        /// <summary>
        /// 会员余额
        /// </summary>
        public string memberaccount { get; set; }

        /// <summary>
        /// 门店名称(标题)
        /// </summary>
        public string branchname { get; set; }

        public string saletime { get; set; }

        public string membername { get; set; }

        public string tradename { get; set; }

        public string cashiername { get; set; }

        public string assistantname { get; set; }

        public string ticketcode { get; set; }

        /// <summary>
        /// 合计金额大写
        /// </summary>
        public string totalpricestr { get; set; }

        public string totalnum { get; set; }

        public string totalprice { get; set; }

        public string remark { get; set; }

        /// <summary>
        /// 应收
        /// </summary>
        public string total { get; set; }

        /// <summary>
        /// 实收
        /// </summary>
        public string paytotal { get; set; }

        public List<TriplicateCommoditys> commoditys { get; set; }

        public List<PaydetailsEntity> paydetails { get; set; }
    }
}
