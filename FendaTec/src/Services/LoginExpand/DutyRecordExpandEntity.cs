using Newtonsoft.Json;

namespace FendaTec.Services.LoginExpand
{
    /// <summary>
    /// 每天交班记录实体类扩展
    /// </summary>
    public class DutyRecordExpandEntity
    {
        /// <summary>
        /// ID
        /// </summary>
        public int id { set; get; }
        /// <summary>
        /// 门店Code
        /// </summary>
        public string shopcode { set; get; }
        /// <summary>
        /// 机构Code
        /// </summary>
        public string branchcode { set; get; }
        /// <summary>
        /// 操作用户ID
        /// </summary>
        public string userid { set; get; }
        /// <summary>
        /// 交班时间
        /// </summary>
        public string creattime { set; get; }
        /// <summary>
        /// 接班时间
        /// </summary>
        public string endtime { set; get; }
        /// <summary>
        /// 用户姓名
        /// </summary>
        public string fullname { set; get; }
        /// <summary>
        /// 机构名称
        /// </summary>
        public string branchname { set; get; }
        /// <summary>
        /// 是否交班
        /// </summary>
        public string ischangeduty { set; get; } = "0";



    }
}
