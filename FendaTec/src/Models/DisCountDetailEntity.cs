using SqlSugar;

namespace FendaTec.Models
{
    /// <summary>
    /// One discount applied to a sale ticket, found by ticketcode and removed by shop, branch and
    /// ticket. id is generated on insert; every other column is nullable text.
    /// </summary>
    public class DisCountDetailEntity
    {
        [SugarColumn(IsNullable = false, IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }

        /// <summary>
        /// 单号
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string ticketcode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string branchcode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string shopcode { get; set; }
    }
}
