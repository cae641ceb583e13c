using System.Collections.Generic;

namespace FendaTec.Services.Restaurant.Request
{
    /// <summary>
    /// 选择桌台
    /// </summary>
    public class SaveSuspendMainPosRequest : RestaurantBaseRequest
    {
        /// <summary>
        /// 桌台暂停数据列表
        /// </summary>
        public List<PausesModel> pauseslist { get; set; }

        /// <summary>
        ///暂停终端详情
        /// </summary>
        public List<PausesDetailModel> pausesdetaillist { get; set; }
    }

    /// <summary>
    /// 暂停终端
    /// </summary>
    public class PausesModel
    {
        /// <summary>
        /// 商家编码--范例（200001）
        ///</summary>
        public string shopcode { get; set; }

        /// <summary>分店编码--范例（566665）</summary>
        public string branchcode { get; set; }

        /// <summary>交易单号--范例（888888888）</summary>
        public string ticketcode { get; set; }

        /// <summary>上一次暂停次数--范例（0）</summary>
        public string lastpausesnum { get; set; }

        /// <summary>状态--范例（0=启用 1=禁用）</summary>
        public string status { get; set; }

        /// <summary>累计暂停次数--范例（1）</summary>
        public string pausescount { get; set; }

        /// <summary>累计暂停时间（已结束的时间）--范例（1625887388）</summary>
        public string pausestimes { get; set; }

        /// <summary>创建时间--范例（1625887388）</summary>
        public string createtime { get; set; }
    }

    /// <summary>
    /// 暂停终端详情
    /// </summary>
    public class PausesDetailModel
    {
        /// <summary>
        /// 商家编码--范例（200001）
        ///</summary>
        public string shopcode { get; set; }

        /// <summary>分店编码--范例（566665）</summary>
        public string branchcode { get; set; }

        /// <summary>交易单号--范例（888888888）</summary>
        public string ticketcode { get; set; }

        /// <summary>暂停时间--范例（1703898204）</summary>
        public string pausestime { get; set; }
        /// <summary>
        /// 终端下单用餐开始时间 yyyy-MM-dd HH:mm:ss
        /// </summary>
        public string starttime { get; set; }
        /// <summary>
        /// 用餐开始时间
        /// </summary>
        public string sstarttime { get; set; }

        /// <summary>
        /// 终端下单用餐结束时间
        /// </summary>
        public string eendtime { get; set; }
        /// <summary>
        /// 点餐/抓取来的用餐结束时间 yyyy-MM-dd HH:mm:ss
        /// </summary>
        public string esendtime { get; set; }

        /// <summary>
        /// 终端下单结束时间
        /// 点餐/抓取来的用餐结束时间 yyyy-MM-dd HH:mm:ss
        /// </summary>
        public string endtime { get; set; }
        /// <summary>
        /// 用餐结束时间
        /// </summary>
        public string sendtime { get; set; }

        /// <summary>
        /// 订单序号
        /// </summary>
        public string ordernum { get; set; }

        /// <summary>
        /// 下单终端 
        /// </summary>
        public string orderterminal { get; set; }

        /// <summary>
        /// 结束时消单终端 
        /// </summary>
        public string endorderterminal { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public string createtime { get; set; }
        /// <summary>
        /// 更新时间
        /// </summary>
        public string updatetime { get; set; }
    }
}
