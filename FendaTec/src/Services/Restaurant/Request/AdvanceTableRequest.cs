namespace FendaTec.Services.Restaurant.Request
{
    /// <summary>
    /// 桌台预约请求体
    /// </summary>
    public class AdvanceTableRequest : RestaurantBaseRequest
    {
        /// <summary>
        /// 预约主单号
        /// </summary>
        public string reservecode { get; set; }

        /// <summary>
        /// Login and shop fields come from RestaurantBaseRequest and are filled at construction;
        /// only booking details are set on this class. Table code and display name are both sent as
        /// plain strings.
        /// </summary>
        public string tableno { get; set; }
        public string tablename { get; set; }

        /// <summary>
        /// 预约保留时间 24小时制 yyyy-mm-dd hh:mi:ss
        /// </summary>
        public string advanceStarttime { get; set; }

        /// <summary>
        /// 预约保留结束时间 24小时制 yyyy-mm-dd hh:mi:ss
        /// </summary>
        public string advanceEndtime { get; set; }

        /// <summary>
        /// 预约状态 预约中 取消预约 已到店 已超时
        /// </summary>
        public string status { get; set; }

        /// <summary>
        /// 客户名称
        /// </summary>
        public string guest { get; set; }

        /// <summary>
        /// 客户电话
        /// </summary>
        public string guestTel { get; set; }

        /// <summary>
        /// 联系人
        /// </summary>
        public string guestNum { get; set; }

        /// <summary>
        /// 预约人数
        /// </summary>
        public string eatnum { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string remark { get; set; }

        /// <summary>
        /// 最低消费
        /// </summary>
        public string minPay { get; set; }

        /// <summary>
        /// 性别男 女
        /// </summary>
        public string guestSex { get; set; }

        /// <summary>
        /// 预约平台 POS 外卖
        /// </summary>
        public string advanceposplatform { get; set; }
        /// <summary>
        /// 预约的操作人
        /// </summary>
        public string usercode { get; set; }

        /// <summary>
        /// 到期时间
        /// </summary>
        public string expiredtime { get; set; }

        /// <summary>
        /// 预留时间
        /// </summary>
        public string advancetime { get; set; }


        /// <summary>
        /// Sent as a plain string; this class never assigns it a value.
        /// </summary>
        public string issmddadvance { get; set; }

    }
}
