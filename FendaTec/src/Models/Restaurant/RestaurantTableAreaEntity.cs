/*
 * Describes a dining area of a shop and branch, with its code, name, required flag, status and
 * sort number.
 */
using SqlSugar;
using FendaTec.Models.Restaurant;

namespace FendaTec.Models.Restaurant
{
    /// <summary>
    /// 区域表
    /// </summary>
    public class RestaurantTableAreaEntity
    {
        /// <summary>
        /// The key is a string supplied by the caller, not generated by the database; areacode is a
        /// separate code that identifies the area within a store.
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, IsNullable = true)]
        public string id { get; set; }

        /// <summary>
        /// shopcode and branchcode scope each area to one branch.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string shopcode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string branchcode { get; set; }

        /// <summary>
        /// 区域编码-门店内唯一
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string areacode { get; set; }

        /// <summary>
        /// 区域名称
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string areaname { get; set; }

        /// <summary>
        /// 必选属性
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string ifmust { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string areastatus { get; set; }

        /// <summary>
        /// 序号
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string ordernum { get; set; }
    }
}
