using SqlSugar;

namespace FendaTec.Models.Restaurant
{
    /// <summary>
    /// One dining table together with its booking, billing and merge state. Every column is a
    /// nullable string, so counts, amounts and times are stored as text and have to be parsed
    /// before use.
    /// </summary>
    public class RestaurantTableConfigEntity
    {
        /// <summary>
        /// guid
        /// </summary>
        [SugarColumn(IsNullable = true, IsPrimaryKey = true)]
        public string id { get; set; }
        /// <summary>
        /// 门店号
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string shopcode { get; set; }
        /// <summary>
        /// 门店号
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string branchcode { get; set; }
        /// <summary>
        /// 台位编号
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string tableno { get; set; }
        /// <summary>
        /// 预约状态
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string appointmentStatus { get; set; }
        /// <summary>
        /// 台位小票号
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string tableTicketcode { get; set; }
        /// <summary>
        /// 并台后台位GUID
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string joincode { get; set; }
        /// <summary>
        /// 并台后台位编号
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string joinno { get; set; }
        /// <summary>
        /// 分类号
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string categorycode { get; set; }
        /// <summary>
        /// 计费设置号
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string chargeSetCode { get; set; }
        /// <summary>
        /// 台位名称
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string tablename { get; set; }
        /// <summary>
        /// 台位区域
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string tablearea { get; set; }
        /// <summary>
        /// Nullable text column. Nothing in this class ties it to tablearea.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string areaname { get; set; }
        /// <summary>
        /// 台位容量
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string tablepopulation { get; set; }
        /// <summary>
        /// 台位分类
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string categoryname { get; set; }
        /// <summary>
        /// 专属二维码图片基于OSS图片路径
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string qrcodepic { get; set; }
        /// <summary>
        /// 台位中吃饭总人数
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string eatnum { get; set; }
        /// <summary>
        /// 台位中整单总排重次数
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string categoryordernum { get; set; }
        /// <summary>
        /// 台位中菜品数据
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string ordernum { get; set; }
        /// <summary>
        /// 台位中最小消费
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string minPay { get; set; }
        /// <summary>
        /// 台位中可预约开始时间
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string advanceStarttime { get; set; }
        /// <summary>
        /// 台位中可预约结束时间
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string advanceEndtime { get; set; }
        /// <summary>
        /// Stored as free text. No time format is enforced here.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string diningTime { get; set; }
        /// <summary>
        /// 台位中标签
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string tabletags { get; set; }
        /// <summary>
        /// 台位中开台创建时间
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string createTime { get; set; }
        /// <summary>
        /// 台位中更新时间
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string updateTime { get; set; }
        /// <summary>
        /// Amount kept as a string. Parse it before doing any arithmetic, and expect null on rows
        /// that have never been billed.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string money { get; set; }
        /// <summary>
        /// Same rule as money: nullable text that must be parsed before calculations.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string orderPrice { get; set; }
        /// <summary>
        /// 并台情况标识
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string isjoin { get; set; }
        /// <summary>
        /// 最低收费
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string minbill { get; set; }
        /// <summary>
        /// 预结时时间
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string presettletime { get; set; }
        /// <summary>
        /// 是否含餐
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string ismeal { get; set; }
        /// <summary>
        /// 是否付费
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string ispaying { get; set; }
        /// <summary>
        /// 是否预约
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string isadvance { get; set; }
        /// <summary>
        /// POS端预约可用
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string ifposreservation { get; set; }
        /// <summary>
        /// 台位图片
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string tablepics { get; set; }
        /// <summary>
        /// 扫码点单可用
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string ifsmddreservation { get; set; }
        /// <summary>
        /// 自定义计费code
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string chargesCode { get; set; }
        /// <summary>
        /// 计费设置名称
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string chargeSetName { get; set; }
        /// <summary>
        /// 暂停/恢复计费次数
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string pausescount { get; set; }
        /// <summary>
        /// 暂停/恢复计费时长
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string pausestimes { get; set; }
        /// <summary>
        /// 台位中是否正在暂停计费
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string pausestatus { get; set; }
        /// <summary>
        /// 扫码点单预约点单标识
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string issmddadvance { get; set; }
        /// <summary>
        /// 本台位当前计费CODE
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string chargesCodes { get; set; }
        /// <summary>
        /// 开台时间
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string starttime { get; set; }
        /// <summary>
        /// 结束诺台时间
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string endtime { get; set; }
        /// <summary>
        /// 计费暂停时长秒
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string pausestime { get; set; }
        /// <summary>
        /// 是否转台
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string isturntable { get; set; }
        /// <summary>
        /// 是否并台
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string ismerge { get; set; }
        /// <summary>
        /// Differs from tableTicketcode only in letter case. It is marked ignored, so the ORM never
        /// reads or writes it, and it exists only in memory. The appointmentstatus property below
        /// follows the same pattern beside appointmentStatus.
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public string tableticketcode { get; set; }
        /// <summary>
        /// 退台时间
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string canceltime { get; set; }
        /// <summary>
        /// 台位预约状态：正常、临时、固定
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public string appointmentstatus { get; set; }

        /// <summary>
        /// Keep a public parameterless constructor, because the ORM creates instances when it reads
        /// rows.
        /// </summary>
        public RestaurantTableConfigEntity() { }
    }
}
