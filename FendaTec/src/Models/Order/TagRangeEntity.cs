using System;
using SqlSugar;

namespace FendaTec.Models.Order
{
    /// <summary>
    /// Nothing in this class ties start to end or to expiration. expiration is non-nullable, so an
    /// unset value is DateTime.MinValue.
    /// </summary>
    public class TagRangeEntity
    {
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int uid { get; set; }
        /// <summary>
        /// 网点编号
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string shopcode { get; set; }

        /// <summary>
        /// 门店编号
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string branchcode { get; set; }
        /// <summary>
        /// 开始
        /// </summary>

        public int start { get; set; }

        /// <summary>
        /// 结束
        /// </summary>
        public int end { get; set; }



        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime createtime { get; set; }

        /// <summary>
        /// 失效日期
        /// </summary>
        public DateTime expiration { get; set; }
    }
}
