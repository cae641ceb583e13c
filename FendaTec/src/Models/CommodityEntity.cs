using SqlSugar;

namespace FendaTec.Models
{
    /// <summary>
    /// A goods record of the older commodity tables, joined to BarCodeEntity2 on commoditycode. id
    /// is generated on insert; commoditystatus "0" means not deleted and updownstatus "1" on sale.
    /// </summary>
    public class CommodityEntity
    {
        [SugarColumn(IsNullable = false, IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }

        [SugarColumn(IsNullable = true)]
        public string shopcode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string branchcode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string commoditycode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string spucode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string commodityname { get; set; }

        [SugarColumn(IsNullable = true)]
        public string mnemonic { get; set; }

        [SugarColumn(IsNullable = true)]
        public string commoditylevel { get; set; }

        [SugarColumn(IsNullable = true)]
        public string commoditystatus { get; set; }

        [SugarColumn(IsNullable = true)]
        public string updownstatus { get; set; }
    }
}
