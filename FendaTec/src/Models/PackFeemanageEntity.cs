/*
 * Maps a SqlSugar row for a rule per shop and branch. The key is an identity integer uid, and id
 * is a separate string column. The row holds the rule name, channel, status, config type and item,
 * with creation and update times kept as strings.
 */
using SqlSugar;

namespace FendaTec.Models
{
    public class PackFeemanageEntity
    {
        [SugarColumn(IsNullable = false, IsPrimaryKey = true, IsIdentity = true)]
        public int uid { get; set; }
        
        /// <summary>
        /// id is an ordinary nullable column, not the key, so this mapping does not stop duplicate
        /// id values.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string id { get; set; }
        
        [SugarColumn(IsNullable = true)]
        public string shopcode { get; set; }
        
        [SugarColumn(IsNullable = true)]
        public string branchcode { get; set; }
        
        [SugarColumn(IsNullable = true)]
        public string rulename { get; set; }
        
        [SugarColumn(IsNullable = true)]
        public string effectivechannel { get; set; }
        
        [SugarColumn(IsNullable = true)]
        public string status { get; set; }
        
        [SugarColumn(IsNullable = true)]
        public string configtype { get; set; }
        
        [SugarColumn(IsNullable = true)]
        public string configitem { get; set; }
        
        /// <summary>
        /// Both timestamps are strings, so their format is set by whoever writes them.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string createtime { get; set; }

        [SugarColumn(IsNullable = true)]
        public string updatetime { get; set; }
    }
}
