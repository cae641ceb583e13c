using System.Collections.Generic;
using SqlSugar;

namespace FendaTec.Models
{
    /// <summary>
    /// Shop settings downloaded with the goods: cashier grants, member configuration, promotions,
    /// the category tree and the POS pay-type mapping, stored as text per shop and branch. id is
    /// generated on insert and the newest row is the one read. paytypes, suppliers and categoryTree
    /// are filled from their own tables or from categorytrees when read and are not columns.
    /// </summary>
    public class CommodityInfoVM
    {
        [SugarColumn(IsNullable = false, IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }

        [SugarColumn(IsNullable = true)]
        public string shopcode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string branchcode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string requesttime { get; set; }

        [SugarColumn(IsNullable = true)]
        public string cashiergrant { get; set; }

        [SugarColumn(IsNullable = true)]
        public string promotion { get; set; }

        [SugarColumn(IsNullable = true)]
        public string mbconfigmap { get; set; }

        [SugarColumn(IsNullable = true)]
        public string comboactivityBasic { get; set; }

        [SugarColumn(IsNullable = true)]
        public string categorytrees { get; set; }

        [SugarColumn(IsNullable = true)]
        public string payTypePos { get; set; }

        [SugarColumn(IsIgnore = true)]
        public List<PayTypeEntity> paytypes { get; set; }

        [SugarColumn(IsIgnore = true)]
        public List<SupplierEntity> suppliers { get; set; }

        [SugarColumn(IsIgnore = true)]
        public List<CategoryEntity> categoryTree { get; set; }
    }
}
