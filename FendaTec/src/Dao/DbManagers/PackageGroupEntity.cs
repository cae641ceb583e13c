/*
 * One package group row, stored by PackageGroupContext. The detail rows it lists are kept in their
 * own table through PackageGroupDetailContext.
 */
using System.Collections.Generic;

namespace FendaTec.Dao.DbManagers
{
    public class PackageGroupEntity
    {
        /// <summary>
        /// String primary key that Saveable uses to choose between insert and update.
        /// </summary>
        [SqlSugar.SugarColumn(IsPrimaryKey = true)]
        public string id { get; set; }

        /// <summary>
        /// 套餐商品组合信息表编码
        /// </summary>
        public string packagegroupspuuid { get; set; }

        /// <summary>
        /// 门店编码
        /// </summary>
        public string shopocode { get; set; }

        /// <summary>
        /// Not set by PackageGroupContext.Save, yet filtered on when deleting by shop and branch.
        /// </summary>
        public string branchcode { get; set; }

        /// <summary>
        /// 商品编码
        /// </summary>

        public string packagegroupspucode { get; set; }

        /// <summary>
        /// 分组id
        /// </summary>
        public string packagegroupid { get; set; }

        /// <summary>
        /// 分组名称
        /// </summary>
        public string packagename { get; set; }

        /// <summary>
        /// 数量类型
        /// </summary>
        public string packagerole { get; set; }

        /// <summary>
        /// 数量角色明细
        /// </summary>
        public string roledetail { get; set; }

        public string createtime { get; set; }

        public string updatetime { get; set; }

        /// <summary>
        /// Not a column: SqlSugar ignores this list, so it is neither stored on save nor filled by
        /// queries.
        /// </summary>
        [SqlSugar.SugarColumn(IsIgnore = true)]
        public List<PackageGroupDetailEntity> packagegroupdetails { get; set; }
    }
}
