namespace FendaTec.Models
{
    /// <summary>
    /// 商品热度
    /// </summary>
    public class SPUClickNewEntity
    {
        /// <summary>
        /// 自增ID
        /// </summary>
        [SqlSugar.SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }
        /// <summary>
        /// 门店编号
        /// </summary>
        [SqlSugar.SugarColumn(IsNullable = true)]
        public string shopcode { get; set; }
        /// <summary>
        /// 门店内收银机唯一值
        /// </summary>
        [SqlSugar.SugarColumn(IsNullable = true)]
        public string branchcode { get; set; }
        /// <summary>
        /// spucode
        /// </summary>
        [SqlSugar.SugarColumn(IsNullable = true)]
        public string spucode { get; set; }
        /// <summary>
        /// 商品点击次数
        /// </summary>
        [SqlSugar.SugarColumn(IsNullable = true)]
        public int clickcount { get; set; }
        /// <summary>
        /// 同步时间
        /// </summary>
        [SqlSugar.SugarColumn(IsNullable = true)]
        public string updatetime { get; set; }
    }
}
