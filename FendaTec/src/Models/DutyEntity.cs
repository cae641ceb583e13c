using SqlSugar;

namespace FendaTec.Models
{
    /// <summary>
    /// A shift hand-over waiting to be uploaded: dutyjson is the hand-over as JSON and status is
    /// "cached" or "failed" until it is sent. id is generated on insert.
    /// </summary>
    public class DutyEntity
    {
        [SugarColumn(IsNullable = false, IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }

        [SugarColumn(IsNullable = true)]
        public string changedutyshopcode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string dutyjson { get; set; }

        [SugarColumn(IsNullable = true)]
        public string status { get; set; }
    }
}
