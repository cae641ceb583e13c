using SqlSugar;

namespace FendaTec.Models
{
    /// <summary>
    /// A remark offered for single goods, keyed by guid. uploadstate "1" marks it as sent to the
    /// cloud and version is the cloud version it was saved with.
    /// </summary>
    public class SkuRemarkEntity
    {
        [SugarColumn(IsNullable = false, IsPrimaryKey = true)]
        public string guid { get; set; }

        [SugarColumn(IsNullable = true)]
        public string shopcode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string branchcode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string skuremark { get; set; }

        [SugarColumn(IsNullable = true)]
        public string version { get; set; }

        [SugarColumn(IsNullable = true)]
        public string uploadstate { get; set; }
    }
}
