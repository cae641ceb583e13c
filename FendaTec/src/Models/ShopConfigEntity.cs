using SqlSugar;

namespace FendaTec.Models
{
    /// <summary>
    /// Per-shop configuration saved at sign-in. id is the shop code plus the branch code added as
    /// numbers (int.Parse(shopcode) + int.Parse(branchcode)), so there is one row per shop and
    /// branch.
    /// </summary>
    public class ShopConfigEntity
    {
        [SugarColumn(IsNullable = false, IsPrimaryKey = true)]
        public int id { get; set; }

        [SugarColumn(IsNullable = true)]
        public string menulist { get; set; }

        [SugarColumn(IsNullable = true)]
        public string servertime { get; set; }

        [SugarColumn(IsNullable = true)]
        public string regchannel { get; set; }
    }
}
