using SqlSugar;

namespace FendaTec.Dao.DbManagers
{
    /// <summary>
    /// 特定功能
    /// </summary>
    public class PracticeEntity
    {
        /// <summary>
        /// Auto-increment local key. The id property below holds a separate identifier and is not
        /// the key.
        /// </summary>
        [SugarColumn(IsNullable = false, IsPrimaryKey = true, IsIdentity = true)]
        public int uid { get; set; }

        /// <summary>
        /// 方剂名称
        /// </summary>
        public string recipename { get; set; }

        /// <summary>
        /// 口服规则
        /// </summary>
        public string reciperule { get; set; }

        /// <summary>
        /// 价格
        /// </summary>
        public string price { get; set; }

        /// <summary>
        /// id
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// 处方内容
        /// </summary>
        public string contentname { get; set; }

        /// <summary>
        /// 处方创建时间
        /// </summary>
        public string createtime { get; set; }

        /// <summary>
        /// 处方内容id
        /// </summary>
        public string contentid { get; set; }

        /// <summary>
        /// Nullable, so rows saved without shop or branch still insert, but GetPracticeList never
        /// returns such rows.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        /// <summary>
        /// 门店code
        /// </summary>
        public string shopcode { get; set; }

        [SugarColumn(IsNullable = true)]
        /// <summary>
        /// 机构code
        /// </summary>
        public string branchcode { get; set; }

        [SugarColumn(IsNullable = true)]
        /// <summary>
        /// 是否可以重复校验
        /// </summary>
        public string repeatcheckflag { get; set; }

    }
}
