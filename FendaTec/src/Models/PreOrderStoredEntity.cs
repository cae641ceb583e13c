using SqlSugar;

namespace FendaTec.Models
{
    /// <summary>
    /// A held (pre-stored) order. uid is the key, so an order is deleted by its uid alone.
    /// createtime is text in the form yyyyMMddHHmmss.
    /// </summary>
    public class PreOrderStoredEntity
    {
        [SugarColumn(IsNullable = false, IsPrimaryKey = true)]
        public string uid { get; set; }

        [SugarColumn(IsNullable = true)]
        public string shopcode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string branchcode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string orderstatus { get; set; }

        [SugarColumn(IsNullable = true)]
        public string orderbrand { get; set; }

        [SugarColumn(IsNullable = true)]
        public string createtime { get; set; }
    }
}
